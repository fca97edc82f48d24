using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds through PlayAndRemove players kept under one object that survives scene loads. A
/// player is reused once its sound has stopped, and each sound type has its own volume.
/// </summary>
public class AudioController : MonoBehaviour
{
    public enum SoundType
    {
        SoundEffect2D,
        Music
    }

    private class Sound
    {
        public PlayAndRemove player;
        public SoundType type;
        public float volume;
    }

    private static AudioController m_instance;

    private List<Sound> m_sounds = new List<Sound>();
    private Dictionary<SoundType, float> m_volumes = new Dictionary<SoundType, float>
    {
        { SoundType.SoundEffect2D, 1f },
        { SoundType.Music, 1f }
    };

    /// <summary>
    /// Created on first use and kept across scene loads.
    /// </summary>
    public static AudioController Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("_AudioController").AddComponent<AudioController>();
                DontDestroyOnLoad(m_instance.gameObject);
            }

            return m_instance;
        }
    }

    public void Play(string path, SoundType type, float volume = 1f, bool loop = false, bool onlyIfNotPlaying = false, float duration = 0f, float pitch = 1f)
    {
        Play(Resources.Load<AudioClip>(path), type, volume, loop, onlyIfNotPlaying, duration, pitch);
    }

    /// <summary>
    /// With onlyIfNotPlaying, a clip that is already playing is not started again. The volume is
    /// scaled by the type's volume.
    /// </summary>
    public void Play(AudioClip clip, SoundType type, float volume = 1f, bool loop = false, bool onlyIfNotPlaying = false, float duration = 0f, float pitch = 1f)
    {
        if (onlyIfNotPlaying && Playing(clip) != null)
        {
            return;
        }

        Sound sound = m_sounds.Find(s => !s.player.IsPlaying);
        if (sound == null)
        {
            GameObject soundObject = new GameObject("Sound");
            soundObject.transform.SetParent(transform);
            sound = new Sound { player = soundObject.AddComponent<PlayAndRemove>() };
            m_sounds.Add(sound);
        }

        sound.type = type;
        sound.volume = volume;
        sound.player.Play(clip, loop, volume * m_volumes[type], duration, pitch);
    }

    public void ChangeVolume(SoundType type, float volume)
    {
        m_volumes[type] = volume;
        foreach (Sound sound in m_sounds)
        {
            if (sound.type == type)
            {
                sound.player.audioSource.volume = sound.volume * volume;
            }
        }
    }

    /// <summary>
    /// Stops one playing sound of the clip: callers that share a clip pair each Play with one stop.
    /// </summary>
    public void StopSound(AudioClip clip)
    {
        Sound sound = Playing(clip);
        if (sound != null)
        {
            sound.player.audioSource.Stop();
        }
    }

    /// <summary>
    /// Stops the sound effects; music goes on.
    /// </summary>
    public void StopAllSounds()
    {
        Stop(s => s.type == SoundType.SoundEffect2D);
    }

    public void StopEverything()
    {
        Stop(s => true);
    }

    private Sound Playing(AudioClip clip)
    {
        return m_sounds.Find(s => s.player.IsPlaying && s.player.audioSource.clip == clip);
    }

    private void Stop(System.Predicate<Sound> match)
    {
        foreach (Sound sound in m_sounds)
        {
            if (match(sound))
            {
                sound.player.audioSource.Stop();
            }
        }
    }
}
