/*
 * Plays one clip of the set through objBase, with the index taken from a Randomizer built on the
 * first Play for the set's length. Nothing is played while objBase's AudioSource is already
 * playing, and Stop halts that source if there is one.
 */
using UnityEngine;

public class AudioClipSet {

    public AudioClip[] audioClips;
    public ObjBase objBase;
    private Randomizer randomizer;

    public void Play(){
        if (randomizer == null) randomizer = new Randomizer(audioClips.Length);
        if (objBase.gameObject.GetComponent<AudioSource>() == null || !objBase.gameObject.GetComponent<AudioSource>().isPlaying) {
            objBase.playAudio(audioClips[randomizer.GetRandom()]);
        }
    }

    public void Stop(){
        if (objBase.gameObject.GetComponent<AudioSource>() != null) {
            objBase.gameObject.GetComponent<AudioSource>().Stop();
        }
    }

}
