/*
 * Exercises the singleton save store against a unique temporary file. Each test initializes the
 * store with that path and two fixed strings. Dispose deinitializes it and deletes the file and
 * its .bak copy, so the shared instance starts clean for every test. The tests cover a round trip
 * through save, reset and load, recovery from a spoiled main file via the backup, and the
 * exceptions for missing values and for an uninitialized store.
 */
using System;
using System.IO;
using Store = VeldeVia.SaveManager;
using Xunit;

public class SaveStoreTests : IDisposable
{
    readonly string _file = Path.Combine(Path.GetTempPath(), "veldevia-" + Guid.NewGuid() + ".sav");
    readonly Store _store = Store.Instance;

    public SaveStoreTests() => _store.Initialize(_file, "0123456789abcdef", "fedcba9876543210");

    public void Dispose()
    {
        _store.Deinitialize();
        File.Delete(_file);
        File.Delete(_file + ".bak");
    }

    [Fact]
    public void ValuesSurviveSaveResetAndLoad()
    {
        _store.AddValue("name", "Maya");
        // The indexer and AddValue write the same entry, so the later AddValue of 4 replaces 3.
        _store["level"] = 3;
        _store.AddValue("volume", 0.5f);
        _store.AddValue("level", 4);
        _store.Save();
        // Save leaves a .bak byte-for-byte equal to the main file, which is what lets the
        // spoiled-file test recover.
        Assert.Equal(File.ReadAllBytes(_file), File.ReadAllBytes(_file + ".bak"));

        _store.Reset();
        Assert.False(_store.HasKey("name"));
        _store.Load();
        Assert.Equal("Maya", _store.GetValue<string>("name"));
        Assert.Equal(4, _store["level"]);
        Assert.Equal(0.5f, _store.GetValue<float>("volume"));
        // The stored name must not appear as plain text in the file.
        Assert.DoesNotContain("Maya", File.ReadAllText(_file));
    }

    [Fact]
    public void SpoiledFileFallsBackToTheBackup()
    {
        _store.AddValue("keys", 7);
        _store.Save();
        File.WriteAllBytes(_file, new byte[] { 1, 2, 3 });
        _store.Reset();
        _store.Load();
        Assert.Equal(7, _store.GetValue<int>("keys"));
    }

    [Fact]
    public void MissingValuesAndAnUninitializedStoreThrow()
    {
        var missing = Assert.Throws<Store.ValueNotFoundException>(() => _store.GetValue<int>("nothing"));
        Assert.Contains("nothing", missing.Message);
        _store.Deinitialize();
        Assert.Throws<Store.NotInitializedException>(() => _store.AddValue("a", 1));
        Assert.Throws<Store.NotInitializedException>(() => _store.HasKey("a"));
        Assert.Throws<Store.NotInitializedException>(() => _store.Save());
        Assert.Throws<Store.NotInitializedException>(() => _store.Load());
    }
}
