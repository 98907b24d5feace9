/*
 * Plays clips from the clips array on this object's Animation through a queue of requests, each
 * with its own speed and optional completion callback. Play adds a request behind the queue, or,
 * when not queued, stops the current clip and clears the list first. Whenever Update_This finds
 * nothing playing, CheckPlaying runs the finished request's callback and starts the next one, with
 * the audio clip at the same index when there is one. Taps step through the clips in turn, and a
 * message equal to an entry of messagesToStart plays the clip at that entry's index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectAnimationPlayer : TouchObject
{
	public AnimationClip[] clips;
	public AudioClip[] audioClips;
	public string[] messagesToStart;

	private class ListItem
	{
		public int index;
		public Action action;
		public float speed = 1f;
	}

	/// <summary>
	/// Request last started. Its action runs on the next CheckPlaying after the animation stops,
	/// even when Stop cut it short.
	/// </summary>
	private ListItem currItem = null;
	private List<ListItem> itemsList = null;
	private Animation anime = null;
	/// <summary>
	/// Index of the last requested clip, which may still be waiting in the queue rather than
	/// playing.
	/// </summary>
	private int n = 0;
	
	void Awake()
	{
		if(itemsList == null)
		{
			init();
		}
	}
	
	void init()
	{
		itemsList = new List<ListItem>();
		getAnime();
	}
	
	protected Animation getAnime()
	{
		if(anime == null)
		{
			anime = gameObject.GetComponent<Animation>();
			if(anime == null)
			{
				anime = gameObject.AddComponent<Animation>();
			}
		}
		return anime;
	}
	
	public void Play(int clipIndex, float speed)
	{
		Play(clipIndex, null, speed, false);
	}
	
	public void Play(int clipIndex)
	{
		Play(clipIndex, 1.0f);
	}
	
	public void Play(int clipIndex, Action onCompleteAction)
	{
		Play(clipIndex, onCompleteAction, 1.0f, true);
	}
	
	/// <summary>
	/// Out-of-range indexes are dropped without effect. The overloads without a callback pass queue
	/// false and replace anything pending, while the callback overload queues behind it.
	/// </summary>
	public void Play(int clipIndex, Action onCompleteAction, float speed, bool queue)
	{
		if((clipIndex >= 0)&&(clipIndex < clips.Length))
		{
			if(itemsList == null)
			{
				init();
			}
			n = clipIndex;
			ListItem item = new ListItem();
			item.index = clipIndex;
			item.action = onCompleteAction;
			item.speed = speed;
			if(!queue)
			{
				Stop();
				itemsList.Clear();
			}
			itemsList.Add(item);
		}
	}
	
	void CheckPlaying()
	{
		if(currItem != null)
		{
			if(currItem.action != null)
			{
				currItem.action();
			}
		}
		if(itemsList.Count > 0)
		{
			currItem = itemsList[0];
			itemsList.RemoveAt(0);
			int index = currItem.index;
			PlayAnimation(getAnime(), clips[index]);
			SetAnimationSpeed(currItem.speed);
			if((audioClips != null)&&(audioClips.Length > 0)&&(index < audioClips.Length)&&(audioClips[index] != null))
			{
				playAudio(audioClips[index]);
			}
		}
		else
		{
			currItem = null;
		}
	}
	
	protected override void Update_This()
	{
		if(!IsPlaying())
		{
			CheckPlaying();
		}
	}
	
	public void Stop()
	{
		if(anime != null)
		{
			anime.Stop();
		}
	}
	
	public bool IsPlaying()
	{
		if(anime != null)
		{
			return anime.isPlaying;
		}
		return false;
	}
	
	public int GetPlayingIndex()
	{
		return n;
	}
	
	public AnimationClip GetPlayingClip()
	{
		int index = GetPlayingIndex();
		if((index >= 0)&&(index < clips.Length))
		{
			return clips[index];
		}
		return null;
	}
	
	public void SetAnimationSpeed(float speed)
	{
		if(anime != null)
		{
			SetAnimationSpeed(anime, speed);
		}
	}

	override protected void onTapAction()
	{
		// With three clips and n at 2, clip 2 plays and n wraps to 0.
		Play(n);
		n++;
		if(n >= clips.Length)
		{
			n = 0;
		}
	}

	override protected void CatchMessage(string message)
	{
		for(int i = 0; i < messagesToStart.Length; i++)
		{
			// Each Play here replaces the queue, so when several entries match, the last one wins.
			if(messagesToStart[i] == message)
			{
				Play(i);
			}
		}
	}
}
