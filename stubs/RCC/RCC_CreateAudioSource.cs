// Small working replacement for the car-controller package's audio helper, which no registry serves.
using UnityEngine;

public class RCC_CreateAudioSource
{
    /// <summary>A child of go named audioName with an AudioSource set from the arguments.</summary>
    public static AudioSource NewAudioSource(GameObject go, string audioName, float minDistance, float maxDistance, float volume, AudioClip clip, bool loop, bool playNow, bool destroyAfterFinished)
    {
        GameObject audioObject = new GameObject(audioName);
        audioObject.transform.parent = go.transform;
        audioObject.transform.localPosition = new Vector3(0, 0, 0);

        AudioSource source = audioObject.AddComponent<AudioSource>();
        source.minDistance = minDistance;
        source.maxDistance = maxDistance;
        source.volume = volume;
        source.clip = clip;
        source.loop = loop;

        if (playNow)
            source.Play();
        if (destroyAfterFinished)
            Object.Destroy(audioObject, clip.length);

        return source;
    }
}
