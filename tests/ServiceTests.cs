/*
 * Tests the game's supporting services: translation lookup and its error strings, the JSON save
 * file written by a separate game process, the tutorial's completion flag, rewarded-video
 * callbacks, HTTP helpers against a local listener, the logger's bounded history, and small menu
 * and level effects. Most tests start a scene through the Game helpers and advance frames through
 * Host. SaveFileTests instead launches Example.dll as a child process and feeds it commands on
 * standard input. Some tests use reflection on private fields to inspect or force state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using AppodealAds.Unity.Api;
using Assets.Scripts.Base.Network;
using UnityEngine;
using Xunit;

public class TranslationTests
{
    /// <summary>
    /// Each call builds a new TranslationManager on its own GameObject from an inline XML table,
    /// initializes it and looks up one key.
    /// </summary>
    static string Translate(string xml, string key)
    {
        var manager = new GameObject("Table").AddComponent<TranslationManager>();
        manager.XmlFile = new TextAsset(xml);
        manager.Initialize();
        return manager.GetTranslation(key);
    }

    [Fact]
    public void TextsFollowTheSystemLanguageWithEnglishAndErrorsAsFallbacks()
    {
        MenuTests.Menu("Russian");
        Assert.Equal("Играть", Game.Label("PlayLabel"));
        const string table = "<T><I K='hello'><t L='English'>Hello</t></I><I K='empty'/></T>";
        Assert.Equal("Hello", Translate(table, "hello"));
        // An unknown key and an item with no English text both yield the same not-found marker.
        Assert.Equal("Err:NoTranslationFound", Translate(table, "bye"));
        Assert.Equal("Err:NoTranslationFound", Translate(table, "empty"));

        // Forces the private static flag off to reach the not-initialized branch, then restores it
        // so later tests still see an initialized manager.
        var initialized = typeof(TranslationManager).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static);
        initialized.SetValue(null, false);
        Assert.Equal("Err:NotInitialized", TranslationManager.Instance.GetTranslation("hello"));
        initialized.SetValue(null, true);
    }
}

public class SaveFileTests
{
    static string Run(string folder)
    {
        // Runs the game with its data folder set through UNITY_DATA_PATH, sends a 0.2 s wait and
        // quit, and returns everything it printed; output is read to the end before WaitForExit so
        // a full pipe cannot stall the child.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["UNITY_DATA_PATH"] = folder;
        using var process = Process.Start(start);
        process.StandardInput.WriteLine("wait 0.2");
        process.StandardInput.WriteLine("quit");
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    [Fact]
    public void TheGameStartsFromDefaultsWhenTheSaveIsMissingOrSpoiled()
    {
        var folder = Path.Combine(Game.DataPath, "fresh");
        Directory.CreateDirectory(folder);
        var save = Path.Combine(folder, "save.dat");
        const string defaults = "{\"CollectedItems\":{},\"VolumeSfx\":1,\"VolumeMusic\":0.5,\"Sensitivity\":0.8,\"TutorialCompleted\":false,\"Rated\":false}";
        // A missing file and an unparsable one must each leave exactly the defaults in save.dat; a
        // valid file with Rated set to true must load without the run printing Saved.
        File.Delete(save);
        Assert.Contains("File doesn't exist", Run(folder));
        Assert.Equal(defaults, File.ReadAllText(save));
        File.WriteAllText(save, "{ spoiled");
        Assert.Contains("Failed to load", Run(folder));
        Assert.Equal(defaults, File.ReadAllText(save));
        File.WriteAllText(save, defaults.Replace("\"Rated\":false", "\"Rated\":true"));
        Assert.DoesNotContain("Saved", Run(folder));
    }
}

public class TutorialTests
{
    [Fact]
    public void ItsNarrationPlayedThroughMarksTheTutorialCompleted()
    {
        // With the tutorial not yet completed its narration plays, and the save flag turns true
        // only after it has run through, by about 3.5 s; the next level, started with defaults,
        // plays no narration.
        Game.Level(tutorialCompleted: false);
        var narration = Game.Find<TutorialController>().AS;
        Game.Do("wait 1");
        Assert.True(narration.isPlaying);
        Assert.Contains("\"TutorialCompleted\":false", Game.SaveFile);
        Game.Do("wait 2.5");
        Assert.Equal(TutorialController.TutorialState.ShowComleted, Game.Find<TutorialController>().State);
        Assert.Contains("\"TutorialCompleted\":true", Game.SaveFile);

        Game.Level();
        Game.Do("wait 1.5");
        Assert.False(Game.Find<TutorialController>().AS.isPlaying);
    }
}

public class AdsTests
{
    [Fact]
    public void AVideoCountsAsWatchedOnlyWhenOneWasLoaded()
    {
        MenuTests.Menu();
        var watched = new List<bool>();
        // A show with nothing loaded reports false. Only the show after LoadVideoForTest that ends
        // in onVideoFinished reports true. The later show and the two failed loads add only false
        // results.
        AppodealManager.instance.show_video(watched.Add);
        Appodeal.LoadVideoForTest();
        AppodealManager.instance.show_video(watched.Add);
        AppodealManager.instance.onVideoFinished();
        AppodealManager.instance.show_video(watched.Add);
        AppodealManager.instance.onVideoFailedToLoad();
        AppodealManager.instance.onVideoFailedToLoad();
        Assert.Equal(new[] { false, true, false, false }, watched);
    }
}

public class NetworkTests
{
    [Fact]
    public void RequestsReachTheirCallbacksWithTheBodyOrTheError()
    {
        Game.Start(Scenes.First);
        // Binding port 0 lets the system pick a free loopback port; it is released at once so
        // HttpListener can take it.
        var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        port.Start();
        var baseUri = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add(baseUri);
        listener.Start();
        // Echoes each request as a BOM followed by method, raw URL and body; the expected results
        // start at the method, so the helpers must hand over the text without the BOM. Stopping
        // the listener makes GetContext throw, which ends the loop.
        ThreadPool.QueueUserWorkItem(_ =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var reply = Encoding.UTF8.GetBytes("\uFEFF" + context.Request.HttpMethod + " " + context.Request.RawUrl + " " + body);
                context.Response.OutputStream.Write(reply);
                context.Response.Close();
            }
        });

        var results = new List<string>();
        // Pumps up to 2000 frames with 2 ms sleeps until the given number of callbacks has
        // arrived, giving callbacks that run during frames a chance to fire.
        void Wait(int count) { for (int i = 0; i < 2000 && results.Count < count; i++) { Host.Frame(); Thread.Sleep(2); } }
        // Parameters are joined in insertion order, so a=1 and b=2 give items?a=1&b=2; without a
        // base the path is appended to BaseUri.
        var url = PathGenerator.Path(baseUri, "items", new Dictionary<string, string> { { "a", "1" }, { "b", "2" } });
        Assert.Equal(baseUri + "items?a=1&b=2", url);
        Assert.Equal(PathGenerator.BaseUri + "scores", PathGenerator.Path("scores"));
        NetworkRequestHelper.Get(url, (Action<string>)results.Add);
        Wait(1);
        NetworkRequestHelper.Post(baseUri + "save", new Dictionary<string, string> { { "item", "locket" } }, (ok, text) => results.Add(ok + " " + text));
        Wait(2);
        // A request to loopback port 1 must fail, reporting False plus a space and some error
        // text, hence a length above 7.
        NetworkRequestHelper.Get("http://127.0.0.1:1/", (ok, text) => results.Add(ok + " " + text));
        Wait(3);
        Assert.Equal("GET /items?a=1&b=2 ", results[0]);
        Assert.Equal("True POST /save item=locket", results[1]);
        Assert.StartsWith("False ", results[2]);
        Assert.True(results[2].Length > 7);
        listener.Stop();
    }
}

public class LogTests
{
    [Fact]
    public void TheLoggerKeepsTheNewest25Lines()
    {
        Game.Start(Scenes.First);
        for (int i = 1; i <= 26; i++) Logger.Instance.Log("line " + i);
        var lines = (List<string>)typeof(Logger).GetField("_messages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Logger.Instance);
        Assert.Equal(25, lines.Count);
        Assert.Equal("line 2", lines[0]);
        Assert.Equal("line 26", lines[24]);
    }
}

public class SmallBehaviourTests
{
    [Fact]
    public void TheMenusLittleEffectsRun()
    {
        Game.Start(Scenes.First);
        // One frame after the first scene starts, the game has already moved on to Comics.
        Host.Frame();
        Assert.Equal("Comics", Application.loadedLevelName);

        MenuTests.Menu();
        Assert.False(Game.Active("AdBanner"));
        Assert.True(Game.Active("PaidBadge"));
        var glow = Game.Named("PlayGlow").GetComponent<UISprite>();
        // Samples the glow's green channel over 200 frames; it must swing from below 0.1 to above
        // 0.9.
        var colours = Enumerable.Range(0, 200).Select(_ => { Host.Frame(); return glow.color.g; }).ToList();
        Assert.True(colours.Min() < 0.1f && colours.Max() > 0.9f);
        Assert.Equal(1f, Game.Named("TitlePanel").GetComponent<UIPanel>().alpha);
        Assert.Equal(0.8f, Game.Named("TitleSprite").GetComponent<UISprite>().color.r, 3);
        var sound = Game.Named("TitlePanel").GetComponent<AudioSource>();
        Assert.Equal("TitleAppear", sound.clip.name);
        Game.Do("wait 3");
        Assert.False(sound.isPlaying);
    }

    [Fact]
    public void ParticlesFollowThePlayersNearnessAndTheDebugSaveButtonShowsInDebugBuilds()
    {
        // Set before loading so this level runs as a debug build, and cleared afterwards; the
        // second level, loaded without it, must not show DebugSave.
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
        Game.Level();
        var particles = Game.Named("Particles").GetComponent<ParticleSystem>();
        Assert.False(particles.enableEmission);
        // Moving the player within 1 unit on x and z of the particles turns emission on within one
        // frame.
        Game.Find<PlayerScript>().transform.position = particles.transform.position + new Vector3(1, 0, 1);
        Host.Frame();
        Assert.True(particles.enableEmission);

        Game.Find<PlayerScript>().transform.position = new Vector3(3, 1, 1);
        // With hp at 0 and 7 s waited, the DebugSave button must be active, clicking it must log
        // save, and no errors may appear.
        Game.Find<PlayerScript>().Hp = 0;
        Game.Do("wait 7", "click DebugSave");
        Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
        Assert.True(Game.Active("DebugSave"));
        Assert.Contains("save", Host.Lines);
        Assert.Empty(Host.Errors);
        Game.Level();
        Game.Find<PlayerScript>().Hp = 0;
        Game.Do("wait 7");
        Assert.False(Game.Active("DebugSave"));
    }
}
