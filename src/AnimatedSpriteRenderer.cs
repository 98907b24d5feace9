/*
 * Cycles sprites on a UI Image, or on this object's SpriteRenderer when no Image is set, through a
 * chain of coroutines. Play shows frame n and starts IENext, which waits that frame's delay,
 * advances n with AddN and calls Play again. Frame 0 waits delay, the last frame waits
 * lastCaderDelay while moving forward, and all others wait caderDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedSpriteRenderer : MonoBehaviour {

    public Image image;
	public Sprite[] caders;
    public bool startOnAwake = true;
    public float caderDelay = 0.04f;
    public float lastCaderDelay = 0.08f;
    public float delay = 2f;
    public bool oneWay = false;


    private SpriteRenderer sprRenderer;

    private System.Collections.IEnumerator nextCoroutine;
    private int n;
    private int dir;

    void OnEnable () {
        if (startOnAwake) {
            Play();
        }
    }

    private float getDelay(int n){
        if (n == 0){
            return delay;
        }

        if (n == caders.Length - 1 && dir > 0){ //last cader
            return lastCaderDelay;
        }

        return caderDelay;
    }

    /// <summary>
    /// With four frames, oneWay gives 0,1,2,3,0,1…: n reaches 4, is wrapped to 0 with dir -1, then
    /// turned forward. Without oneWay, n goes from 4 back to 3 with dir -1, so frame 3 shows again
    /// for one step before 2,1,0.
    /// </summary>
    private void AddN(){
        n += dir;
        if (n > caders.Length - 1) {
            if (oneWay) {
                n = 0;
                dir = -1;
            } else {
                dir = -1;
                n = caders.Length - 1;
            }
           
        }
        if (n == 0 && dir < 0){
            dir = 1;
        }

    }

    public void Play(){
        if (dir == 0) {
            dir = 1;
        }
        
        SetCader(n);
        // The coroutine is stored so that Stop can cancel the pending wait.
        nextCoroutine = IENext(getDelay(n));
        StartCoroutine(nextCoroutine);
    }

    /// <summary>
    /// Stop clears dir and cancels the step already waiting, so the frame stays as it is.
    /// </summary>
    public void Stop(){
        dir = 0;
        if (nextCoroutine != null) StopCoroutine(nextCoroutine);
    }

    public void Reset(){
        Stop();
        n = 0;
        SetCader(0);
    }

    private void SetCader(int n){
        if (image != null) {
            image.sprite = caders[n];
        } else {
            if (sprRenderer == null) {
                sprRenderer = GetComponent<SpriteRenderer>();
            }
            sprRenderer.sprite = caders[n];
        }
    }

    IEnumerator IENext(float delay){
        yield return new WaitForSeconds(delay);
        StopCoroutine(nextCoroutine);
        nextCoroutine = null;
        AddN();
        Play();
    }
}
