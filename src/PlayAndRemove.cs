using UnityEngine;

/// <summary>
/// Plays one clip through the source and stops it after a set time unless it loops.
/// </summary>
public class PlayAndRemove : MonoBehaviour
{
    public AudioSource audioSource;

    /// <summary>
    /// Reading this before the first Play with no source assigned throws.
    /// </summary>
    public bool IsPlaying
    {
        get { return audioSource.isPlaying; }
    }

    /// <summary>
    /// Play this audio to the listeners closest to this object
    /// </summary>
    /// <param name="audioClip">The audio clip</param>
    /// <param name="loop">Will it loop?</param>
    /// <param name="volume">How loud (0 silent, 1 loudest)</param>
    /// <param name="duration">How long to play before stopping (0 uses the clip length)</param>
    /// <param name="pitch">How high is this sound (0 lowest)</param>
    public void Play(AudioClip audioClip, bool loop, float volume, float duration, float pitch)
    {
        // If no audio source, add one
        if (!audioSource)
        {
            // Created on first play when none is assigned, and later calls reuse it.
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        // Don't play on awake
        audioSource.playOnAwake = false;

        // Turn on linear roll-off
        audioSource.rolloffMode = AudioRolloffMode.Linear;

        audioSource.clip = audioClip;
        audioSource.loop = loop;
        audioSource.volume = volume;
        audioSource.pitch = pitch;

        // Play, and stop when done; a stop still pending from the last clip must not cut this one
        CancelInvoke();
        audioSource.Play();
        if (!loop)
        {
            // Only non-looping sounds get a scheduled stop. A duration of 0 waits for the clip
            // length, e.g. a 2.5 s clip stops after 2.5 s.
            Invoke("RemoveAudio", duration == 0 ? audioClip.length : duration);
        }
    }

    private void RemoveAudio()
    {
        audioSource.Stop();
    }
}
