/*
 * Plays a random child AudioSource at a random relative volume, waits for its clip plus a random
 * gap, and repeats; the cycle starts in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BirdsSound : MonoBehaviour
{

    private AudioSource[] sounds;

    public float minInterval = 3.5f;
    public float maxInterval = 6f;

    public float minVolume = .5f;
    public float maxVolume = 1;



    void Awake()
    {
        sounds = GetComponentsInChildren<AudioSource>();
        PlaySound();
    }


    void Start()
    {

    }



    void Update()
    {

    }


    private IEnumerator PlayRandomSound()
    {
        int index = Mathf2.BetterRandomInt(0, sounds.Length - 1);
        AudioSource source = sounds[index];
        source.Play();
        source.GetComponent<AudioVolumeControl>().SetRelativeVolume(Random.Range(minVolume, maxVolume));
        // With the default intervals, the pause after a clip is between 3.5 and 6 seconds.
        yield return new WaitForSeconds(source.clip.length + Random.Range(minInterval, maxInterval));
        // Each round starts a fresh coroutine through PlaySound instead of looping inside this
        // one.
        Invoke("PlaySound", 0);

    }


    public void PlaySound()
    {
        StartCoroutine("PlayRandomSound");
    }

    public void StopRandomLoop()
    {
        // Stops the coroutine that waits between sounds as well as the pending Invoke, so no
        // further sound is scheduled.
        StopAllCoroutines();
        CancelInvoke();
    }

}
