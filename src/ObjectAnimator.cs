/*
 * Drives the default clip of the object's Animation forwards, backwards or back and forth, for a
 * counted number of runs or endlessly. dir holds the playback sign: 1, -1, or 0 for stopped.
 * startPlay rewinds to the matching end and sets the clip speed from dir. Whenever the clip has
 * stopped and delayAnimation has passed since the last start, Update_This decides whether to
 * replay, reverse or call stopPlay. Loop and finish events go out as messages and as callbacks,
 * and the Id variants receive this object's instance id.
 */
using System;
using UnityEngine;

public class ObjectAnimator : TouchObject
{
	public string onFinishMessage;
	public string onLoopMessage;
	public string messageToStart;
	public string messageToStop;
	public string messageToForward;
	public string messageToBack;
	public bool playOnAwake;
	public int playNumber = 1;
	public float delayAnimation = 0;

	public bool isLoop;
	public bool frontAndBack;
	public float speedRate = 1;
	public Action onFinishAction;
	public Action onLoopAction;
	public Action<int> onFinishActionId;
	public Action<int> onLoopActionId;
	
	/// <summary>
	/// Clip speed read in Awake. Every start scales it by speedRate and dir.
	/// </summary>
	private float baseSpeed = 1f;
	private float lastStartTime = -1f;
	private bool activated = false;
	private int playCount = 0;
	private int dir = 0;

	private Animation anime;
	
	void Awake()
	{
		anime = GetComponent<Animation>();
		if((anime != null)&&(anime.clip != null))
		{
			baseSpeed = getSpeed();
		}
	}
	
	void Start ()
	{
		if(playOnAwake)
		{
			dir = 1;
			startPlay();
		}
	}
	
	public void StartPlay()
	{
		playAudio(audioAction);
		startPlay();
	}

	/// <summary>
	/// Rewinds to the end for backward play, otherwise to the start. dir 0 becomes forward. Counted
	/// repeats go on counting; stopPlay resets playCount.
	/// </summary>
	public void startPlay()
	{
		activated = true;
		if(anime != null)
		{
			AnimationState state = anime[anime.clip.name];
			
			if(dir < 0)
			{
				state.time = state.length;
			}
			else
			{
				state.time = 0;
			}

			if(dir == 0)
			{
				dir = 1;
			}
			
			setSpeed(baseSpeed * speedRate * dir);
			
			GetComponent<Animation>().Play();
			lastStartTime = Time.time;
		}
	}
	
	/// <summary>
	/// Finish callbacks and onFinishMessage run on every stop, including one caused by
	/// messageToStop.
	/// </summary>
	public void stopPlay()
	{
		dir = 0;
		anime.Stop();
		activated = false;
		playCount = 0;
		if(onFinishAction != null)
		{
			onFinishAction();
		}
		if(onFinishActionId != null)
		{
			onFinishActionId(gameObject.GetInstanceID());
		}
		SendMessage(onFinishMessage);
	}
	
	public float getLength()
	{
		AnimationState state = anime[anime.clip.name];
		return state.length;
	}
	
	public float getSpeed()
	{
		AnimationState state = anime[anime.clip.name];
		if(state != null)
		{
			return state.speed;
		}
		return 0;
	}
	
	/// <summary>
	/// dir follows the sign of speed, so a negative speed also makes the next startPlay rewind to
	/// the end and run backward.
	/// </summary>
	public void setSpeed(float speed)
	{
		AnimationState state = anime[anime.clip.name];
		if(state != null)
		{
			state.speed = speed;
		}
		if(speed > 0)
		{
			dir = 1;
		}
		else
		if(speed < 0)
		{
			dir = -1;
		}
		else
		{
			dir = 0;
		}
	}
	
	/// <summary>
	/// phase is a fraction of the clip: 0.5 of a 2-second clip sets time to 1 second.
	/// </summary>
	public void setPhase(float phase)
	{
		AnimationState state = anime[anime.clip.name];
		state.time = state.length * phase;
	}
	
	public void setTime(float time)
	{
		AnimationState state = anime[anime.clip.name];
		state.time = time;
	}
	
	public Animation GetAnimation()
	{
		return anime;
	}
	
	public AnimationClip GetClip()
	{
		if(anime != null)
		{
			return anime.clip;
		}
		return null;
	}
	
	public float GetClipLenght()
	{
		if((anime != null)&&(anime.clip != null))
		{
			return anime.clip.length;
		}
		return 0;
	}

	/// <summary>
	/// Each tap reverses direction and rewinds to that direction's starting end, not to the current
	/// frame.
	/// </summary>
	override protected void onTapAction()
	{
		if(dir == 0)
		{
			dir = 1;
		}
		else
		{
			dir = -dir;
		}
		startPlay();
	}
	
	override protected void Update_This()
	{
		if(activated)
		{
			if(!GetComponent<Animation>().isPlaying)
			{
				if(dir == 0)
				{
					stopPlay();
				}

				// The delay counts from the last start, so a clip shorter than delayAnimation
				// waits out the remainder before it replays.
				if((dir != 0)&&(Time.time - lastStartTime >= delayAnimation))
				{
					if(isLoop)
					{
						if(frontAndBack)
						{
							if(dir < 0)
							{
								SendMessage(onLoopMessage);
								if(onLoopAction != null)
								{
									onLoopAction();
								}
								if(onLoopActionId != null)
								{
									onLoopActionId(gameObject.GetInstanceID());
								}
							}
							dir = -dir;
						}
						else
						{
							SendMessage(onLoopMessage);
							if(onLoopAction != null)
							{
								onLoopAction();
							}
							if(onLoopActionId != null)
							{
								onLoopActionId(gameObject.GetInstanceID());
							}
							startPlay();
						}
					}
					else
					{
						// A run is counted at its end when it was backward, or forward without
						// frontAndBack. With frontAndBack and playNumber 1, the forward run flips
						// to backward uncounted, then the backward run makes playCount 1 and
						// stops.
						if(((dir > 0) && !frontAndBack)||(dir < 0))
						{
							playCount++;
							if(playCount >= playNumber)
							{
								dir = 0;
							}
						}
						if((dir != 0) && frontAndBack)
						{
							dir = -dir;
						}
					}
					
					if(dir != 0)
					{
						startPlay();
					}
					else
					{
						stopPlay();
					}
				}
			}
		}
	}

	override protected void CatchMessage(string message)
	{
		if(message == messageToStart)
		{
			activateOnTap();
		}
		// messageToForward sets dir to -1 and messageToBack to 1.
		if(message == messageToForward)
		{
			dir = -1;
			activateOnTap();
		}
		if(message == messageToBack)
		{
			dir = 1;
			activateOnTap();
		}
		if(message == messageToStop)
		{
			dir = 0;
			// A looping clip never ends by itself, so it is stopped here. Otherwise Update_This
			// calls stopPlay once the clip ends with dir 0.
			if(anime.clip.wrapMode == WrapMode.Loop)
			{
				stopPlay();
			}
		}
	}
}
