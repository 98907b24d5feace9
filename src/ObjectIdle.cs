/*
 * Keeps clipIdle playing on the Animation component, adding one if there is none, and at random
 * intervals of delayMin to delayMax seconds plays one of clips. The clip index comes from rndClip,
 * which is built from the clip count. When a clip ends, idle resumes on the next frame.
 */
using UnityEngine;

public class ObjectIdle : ObjBase {
	
	private Animation anime;
	private Randomizer rndClip;
	
	public float delayMin = 5;
	public float delayMax = 10;
	
	private float nextClipTime = -1;
	
	public AnimationClip clipIdle;
	public AnimationClip[] clips;
	
	private void Awake()
	{
		this.anime = this.gameObject.GetComponent<Animation>();
		if (this.anime == null)
		{
			this.anime = this.gameObject.AddComponent<Animation>();
		}
		
		this.rndClip = new Randomizer(this.clips.Length);
		
		this.nextClipTime = this.getNextClipTime();
		
		ObjBase.PlayAnimation(this.anime,this.clipIdle);
		
	}
	
	private float getNextClipTime()
	{
		return Time.time + Random.Range (this.delayMin,this.delayMax);
	}
	
	// Update is called once per frame
	void Update () {
	
		if (Time.time >= this.nextClipTime)
		{
			this.nextClipTime = this.getNextClipTime();
			
			int clipNumber = this.rndClip.GetRandom();
			
			ObjBase.PlayAnimation(this.anime,this.clips[clipNumber]);
		} else
		{
			// Idle restarts only after the current clip has stopped, so an idle clip that does not
			// loop is replayed after each run.
			if (!this.anime.isPlaying)
				ObjBase.PlayAnimation(this.anime,this.clipIdle);
		}
	}
}
