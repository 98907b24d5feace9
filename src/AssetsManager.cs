/*
 * Holds an audio clip with its start time, and animation clips with a Randomizer.
 */
using UnityEngine;

internal class AudioData 
{
	public AudioClip clip;
	public float startTime;
}
internal class AnimationData 
{
	public AnimationClip[] clips;
	public Randomizer rnd;
}
