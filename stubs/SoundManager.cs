// Replacement for the sound-manager plug-in, written from the game's calls: named clips (blank
// placeholders of a fixed length, as there are no audio files), SFX on given sources or the
// manager's own 2D source, looping music per connection, volumes and mutes.
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager
{
    /// <summary>The length of every placeholder clip, in seconds.</summary>
    public const float ClipLength = 2f;
    static readonly Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();
    static readonly Dictionary<string, int> GroupTurns = new Dictionary<string, int>();
    static GameObject _go;
    static float _sfx = 1f, _music = 1f;
    static bool _sfxMuted, _musicMuted;

    static AudioSource Source(int index)
    {
        if (!_go)
        {
            _go = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(_go);
            var sfx = _go.AddComponent<AudioSource>();
            SoundManagerTools.make2D(ref sfx);
            var music = _go.AddComponent<AudioSource>();
            SoundManagerTools.make2D(ref music);
        }
        return _go.GetComponentsInChildren<AudioSource>(true)[index];
    }

    /// <summary>The named clip, the same object each time.</summary>
    public static AudioClip Load(string name)
    {
        if (!Clips.TryGetValue(name, out var clip) || !clip)
            Clips[name] = clip = AudioClip.Create(name, (int)(ClipLength * 44100), 1, 44100, false);
        return clip;
    }

    /// <summary>A clip of the group, in turn: group_1, group_2, group_3.</summary>
    public static AudioClip LoadFromGroup(string group)
    {
        GroupTurns.TryGetValue(group, out int turn);
        GroupTurns[group] = (turn + 1) % 3;
        return Load(group + "_" + (turn + 1));
    }

    public static void PlaySFX(AudioClip clip) => PlaySFX(null, clip);
    public static void PlaySFX(AudioSource source, string clipName) => PlaySFX(source, Load(clipName));

    public static void PlaySFX(AudioSource source, AudioClip clip, bool loop = false, float delay = 0f, float volume = float.NaN)
    {
        if (!source) source = Source(0);
        source.Stop();
        source.clip = clip;
        source.loop = loop;
        source.volume = _sfxMuted ? 0f : float.IsNaN(volume) ? _sfx : volume;
        source.PlayDelayed(delay);
    }

    public static void StopSFXObject(AudioSource source) { if (source) source.Stop(); }

    public static float GetVolumeSFX() => _sfx;
    public static void SetVolumeSFX(float volume) { _sfx = Mathf.Clamp01(volume); Source(0).volume = _sfxMuted ? 0 : _sfx; }
    public static void SetVolumeSFX(float volume, bool ignoreMute, AudioSource source)
    {
        if (source) source.volume = _sfxMuted && !ignoreMute ? 0 : volume;
    }

    public static void SetVolumeMusic(float volume) { _music = Mathf.Clamp01(volume); Source(1).volume = _musicMuted ? 0 : _music; }
    public static void MuteSFX(bool mute) { _sfxMuted = mute; SetVolumeSFX(_sfx); }
    public static void MuteMusic(bool mute) { _musicMuted = mute; SetVolumeMusic(_music); }

    /// <summary>Plays the connection's music, looping, at the music volume.</summary>
    public static void PlayConnection(string connection, bool immediately = false, int level = 0)
    {
        var music = Source(1);
        var clip = Load(connection);
        if (music.isPlaying && music.clip == clip) return;
        music.clip = clip;
        music.loop = true;
        music.volume = _musicMuted ? 0 : _music;
        music.Play();
    }

    public static void StopMusic() => Source(1).Stop();
    public static void StopMusicImmediately() => Source(1).Stop();
}

public static class SoundManagerTools
{
    public static void make2D(ref AudioSource source) => source.spatialBlend = 0f;
}
