/*
 * Queues clips and plays them one after another through a single player component. Each item waits
 * its own delay, counted only once it heads the queue and the source is silent. When its clip
 * ends, the item's action runs before the next item is considered.
 */
using System.Collections;
using UnityEngine;
using System;

public class AudioPlayer : ObjBase {

    private static AudioPlayer audioPlayer = null;

    private ArrayList audioList;
    private AudioSource audioSource;
    private ListItem currItem;

    /// <summary>
    /// The first call adds the player to Root; later calls reuse it.
    /// </summary>
    public static void PlayAudio(AudioClip clip, Action action, float delayBefore){
        if (audioPlayer == null) {
            audioPlayer = Root.AddComponent<AudioPlayer>();
        }
        audioPlayer.playAudio(clip, action, delayBefore);
    }

    void Start(){
        audioSource = gameObject.GetComponent<AudioSource>();
        if (audioSource == null) {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        if (audioList == null) {
            audioList = new ArrayList();
        }
    }

    /// <summary>
    /// Update counts the delay down once the item is next, and starts the clip when it runs out.
    /// </summary>
    private class ListItem {
        public AudioClip clip;
        public Action action;
        public float delay;
    }

    public void clearAudioList(){
        if (audioList != null) {
            audioList.Clear();
        }
        audioList = new ArrayList();
    }

    public void playAudio(AudioClip clip, Action action, float delayBefore){
        if (audioList == null) {
            audioList = new ArrayList();
        }
        audioList.Add(new ListItem() { clip = clip, action = action, delay = delayBefore });
    }

    private void playAudioVoice(AudioClip clip){
        playAudio(clip);
    }

    void Update(){
        if (!audioSource.isPlaying) {
            if (currItem != null) {
                if (currItem.action != null) {
                    currItem.action();
                }
                currItem = null;
            }
            // Only the head item's delay is decremented, and only while the source is idle, so
            // delays add up instead of overlapping. Two items of 1 s each start about 1 s in, and
            // 1 s after the first clip ends.
            if (audioList.Count > 0 && (((ListItem)audioList[0]).delay -= Time.deltaTime) <= 0) {
                currItem = (ListItem)audioList[0];
                playAudioVoice(currItem.clip);
                audioList.RemoveAt(0);
            }
        }
    }

}
