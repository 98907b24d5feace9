/*
 * Holds a list of audio clips assigned on the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSet : MonoBehaviour {

    public List<AudioClip> clips;
	
}
