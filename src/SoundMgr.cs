/*
 * The instance sets itself as the static instance in Awake and adds two AudioSources, one for
 * music and one for effects. The static calls go through that instance and load clips by name
 * through a cache. Each music call first stops any running fade so that the new setting holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the named clips of Resources/Sounds: effects over each other, and one music track. Kept
/// on GlobalObjs; every call does nothing while there is no instance.
/// </summary>
public class SoundMgr : MonoBehaviour
{
    static SoundMgr mInstance = null;

    const string SoundFolder = "Sounds";

    const float MusicFadeOutTime = 0.5f;

    AudioSource mMusicSource;
    AudioSource mEffectSource;

    Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();

    void Awake()
    {
        mInstance = this;
        mMusicSource = gameObject.AddComponent<AudioSource>();
        mEffectSource = gameObject.AddComponent<AudioSource>();
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    AudioClip GetClip(string name)
    {
        AudioClip clip;
        if (!mClips.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>(SoundFolder + "/" + name);
            // A name with no clip is cached as null too, so Resources is searched only once per
            // name.
            mClips.Add(name, clip);
        }
        return clip;
    }

    public static void PlaySoundEffect(string name, float volume = 1f)
    {
        if (mInstance == null)
        {
            return;
        }
        // PlayOneShot lets effects overlap on this one source without changing its clip.
        mInstance.mEffectSource.PlayOneShot(mInstance.GetClip(name), volume);
    }

    public static void PlayMusic(string name, bool loop)
    {
        if (mInstance == null)
        {
            return;
        }
        // A fade-out still running would otherwise stop the new music.
        mInstance.StopAllCoroutines();
        mInstance.mMusicSource.clip = mInstance.GetClip(name);
        mInstance.mMusicSource.loop = loop;
        // Restores the full volume that an interrupted fade-out may have lowered.
        mInstance.mMusicSource.volume = 1f;
        mInstance.mMusicSource.Play();
    }

    public static void StopMusic(bool fadeOut)
    {
        if (mInstance == null)
        {
            return;
        }
        // Ends any earlier fade, so that two fades never lower the volume at once.
        mInstance.StopAllCoroutines();
        if (fadeOut)
        {
            mInstance.StartCoroutine(mInstance._FadeOutMusic());
        }
        else
        {
            mInstance.mMusicSource.Stop();
        }
    }

    IEnumerator _FadeOutMusic()
    {
        while (mMusicSource.volume > 0f)
        {
            // Each frame takes off deltaTime divided by 0.5, so full volume reaches 0 in about
            // half a second. At 60 fps that is about 0.033 a frame. The clamp at 0 ends the loop.
            mMusicSource.volume = Mathf.Max(0f, mMusicSource.volume - Time.deltaTime / MusicFadeOutTime);
            yield return null;
        }
        mMusicSource.Stop();
    }
}
