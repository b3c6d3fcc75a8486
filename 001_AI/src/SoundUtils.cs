/*
 * Coroutine helpers that ramp an AudioSource's volume linearly by fadeSpeed per second, yielding
 * once per frame. One starts a clip and fades it in; the other fades a source out, stops it and
 * can destroy the AudioSource component.
 */
using UnityEngine;
using System.Collections;

public class SoundUtils : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public static IEnumerator FadeIn(AudioSource source, AudioClip clip, float fadeSpeed, float stopVolume = 1, float startVolume = 0 )
    {
        source.clip = clip;
        source.Play();
        source.volume = startVolume; 

        // With fadeSpeed 0.5, a fade from 0 to 1 takes about two seconds.
        while (source.volume < stopVolume)
        {
            source.volume += fadeSpeed * Time.deltaTime;
            yield return new WaitForSeconds(0);
        }
    }

    public static IEnumerator FadeOut(AudioSource source, float fadeSpeed, float stopVolume, bool destroyWhenFinish)
    {     
        while (source.volume > stopVolume)
        {
            source.volume -= fadeSpeed * Time.deltaTime;
            yield return new WaitForSeconds(0);
        }

        source.Stop();

        if (destroyWhenFinish)
        {
            Object.Destroy(source);
        }
    }    
}
