/*
 * Keeps the settings and collected items in one static record that is loaded from a JSON file in
 * the persistent data folder on first use. The static constructor registers float converters and
 * then loads the file. If the file is missing or can't be parsed, it creates defaults and saves
 * them. The properties change only the in-memory record, which Save writes back whole; AddItem
 * calls Save itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public static class SaveManager
{

    static SaveManager()
    {
        _filename = Application.persistentDataPath + "/save.dat";
        // LitJson gets a float exporter that writes doubles and an importer that narrows doubles
        // back, so the float fields can be written and read.
        JsonMapper.RegisterExporter<float>((float v, JsonWriter f) => { f.Write((double)v); });
        JsonMapper.RegisterImporter<double, float>((double value) =>
        {
            return (float)value;
        });
        if (File.Exists(_filename))
        {
            using (FileStream fs = new FileStream(_filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader reader = new StreamReader(fs))
                {
                    try
                    {

                        var json = reader.ReadToEnd();
                        _data = JsonMapper.ToObject<Data>(json);
                        // Returning here skips creating defaults; a read or parse error falls
                        // through to CreateNewSave, which overwrites the unreadable file.
                        return;
                    }
                    catch
                    {
                        Debug.LogError("Failed to load");
                    }
                }
            }

        }
        Debug.Log("File doesn't exist");
        CreateNewSave();
    }

    private static Data _data;
    private static string _filename;

    private class Data
    {
        public Dictionary<string, bool> CollectedItems;
        public float VolumeSfx;
        public float VolumeMusic;
        public float Sensitivity;
        public bool TutorialCompleted;
        public bool Rated;
    }

    public static event Action<bool> OnCollectionItemSaved;

    private static void CreateNewSave()
    {
        // Defaults: effects volume 1, music 0.5, sensitivity 0.8, tutorial not completed and not
        // rated.
        _data = new Data()
        {
            CollectedItems = new Dictionary<string, bool>(),
            VolumeSfx = 1,
            VolumeMusic = 0.5f,
            Sensitivity = 0.8f
        };
        Save();
    }

    public static Dictionary<string, bool> CollectedItems
    {
        get { return _data.CollectedItems; }
        set { _data.CollectedItems = value; }
    }

    public static float VolumeSfx
    {
        get { return _data.VolumeSfx; }
        set { _data.VolumeSfx = value; }
    }

    public static float VolumeMusic
    {
        get { return _data.VolumeMusic; }
        set { _data.VolumeMusic = value; }
    }

    public static float Sensitivity
    {
        get { return _data.Sensitivity; }
        set { _data.Sensitivity = value; }
    }

    public static bool TutorialCompleted
    {
        get { return _data.TutorialCompleted; }
        set { _data.TutorialCompleted = value; }
    }

    public static bool Rated
    {
        get { return _data.Rated; }
        set { _data.Rated = value; }
    }

    public static void Save()
    {
        // FileMode.Create truncates the file, so each save replaces all previous content.
        using (FileStream fs = new FileStream(_filename, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (StreamWriter writer = new StreamWriter(fs))
            {
                var json = JsonMapper.ToJson(_data);

                writer.Write(json);
                Debug.Log("Saved");
            }
        }
    }

    /// <summary>
    /// Raises OnCollectionItemSaved, when it has a subscriber, with false for a null or already
    /// collected item.
    /// </summary>
    public static void AddItem(CollectItemScript item)
    {
        if (item == null)
        {
            if (OnCollectionItemSaved != null)
                OnCollectionItemSaved(false);
            return;
        }

        // Items are keyed by ItemId; a new item is stored with the value false and saved at once,
        // and then subscribers get true.
        if (CollectedItems.Any(pair => pair.Key == item.ItemId))
        {
            if (OnCollectionItemSaved != null)
                OnCollectionItemSaved(false);
        }
        else
        {
            CollectedItems.Add(item.ItemId, false);
            Save();
            if (OnCollectionItemSaved != null)
                OnCollectionItemSaved(true);
        }
    }
}
