/*
 * Fades the renderer's material alpha between alphaFrom and alphaTo, driven on each Update_This by
 * the signed rate da: positive fades up, negative fades down, zero is idle. Reaching alphaTo
 * either reverses or finishes. Reaching alphaFrom on the way down either loops back up or
 * finishes.
 */
using UnityEngine;

public class ObjectAnimatorFade : ObjectAnimatorClass
{
	public float fadeTime = 1.0f;
	public float alphaTo = 1.0f;
	public float alphaFrom = 0.0f;
	public bool playOnAwake = false;
	
	private float fadeSpeed = 1.0f; 
	private float da = 0.0f;
	private bool pause = false;

	void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		setAlpha(alphaFrom);
		if(playOnAwake)
		{
			activateOnTap();
		}
	}
	
	// Update is called once per frame
	override protected void Update_This ()
	{
		if((!pause)&&(da != 0.0f))
		{
			Color c = GetComponent<Renderer>().material.color;
			// Alpha moves by da per fadeTime seconds and is clamped to the range, so the exact
			// bound comparisons below can match. With fadeSpeed 1 and fadeTime 1, a fade from 0 to
			// 1 takes one second; fadeSpeed 2 halves that.
			c.a = Mathf.Min(alphaTo, Mathf.Max(alphaFrom, (c.a + da * Time.deltaTime / fadeTime)));
			GetComponent<Renderer>().material.color = c;
			if((c.a == alphaTo)&&(da > 0.0f))
			{
				if(frontAndBack)
				{
					da = -da;
				}
				else
				{
					da = 0.0f;
					if((onFinishMessage != null)&&(onFinishMessage.Length > 0))
					{
						SendMessage(onFinishMessage);
					}
				}
			}
			if((c.a == alphaFrom)&&(da < 0.0f))
			{
				if(isLoop)
				{
					if((onLoopMessage != null)&&(onLoopMessage.Length > 0))
					{
						SendMessage(onLoopMessage);
					}
					// Looping turns the fade back up from alphaFrom. frontAndBack without isLoop
					// therefore ends here with the finish message.
					da = -da;
				}
				else
				{
					if((onFinishMessage != null)&&(onFinishMessage.Length > 0))
					{
						SendMessage(onFinishMessage);
					}
					da = 0.0f;
				}
			}
		}
	}
	
	public void fadeDown()
	{
		da = -fadeSpeed;
	}
	
	public void fadeUp()
	{
		da = fadeSpeed;
	}
	
	public void setAlpha(float a)
	{
		Color c = GetComponent<Renderer>().material.color;
		c.a = a;
		GetComponent<Renderer>().material.color = c;
	}
	
	public float getAlpha()
	{
		return GetComponent<Renderer>().material.color.a;
	}
	
	public override void Play()
	{
		da = fadeSpeed;
	}
	
	public override void Stop()
	{
		da = 0.0f;
	}
	
	public override void Pause()
	{
		pause = true;
	}
	
	public override void UnPause()
	{
		pause = false;
	}
	
	public override float getLength()
	{
		return fadeTime;
	}
	
	public override float getSpeed()
	{
		return fadeSpeed;
	}
	
	public override void setSpeed(float speed)
	{
		fadeSpeed = speed;
	}

	/// <summary>
	/// A tap during a running fade is ignored.
	/// </summary>
	override protected void onTapAction()
	{
		if(da == 0.0f)
		{
			da = fadeSpeed;
		}
	}
}
