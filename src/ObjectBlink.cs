/*
 * Blinks the object by fading its alpha with iTween between alphaMin and the alpha read at Start.
 * It counts arrivals at full alpha and stops after blinkCount of them unless loop is set.
 */
using UnityEngine;

public class ObjectBlink : TouchObject
{
	public string messageToStart;
	public float blinkTime = 1f;
	public int blinkCount = 3;
	public float alphaMin;
	public bool loop = false;
	public bool ignoreTap = false;
	
	private float alphaMax = -1f;
	private bool started = false;
	
	private int count = 0;

	void Start()
	{
		alphaMax = this.GetAlpha();
	}

	public void StartBlink()
	{
		started = true;
		startFade(alphaMin);
	}
	
	void startFade(float alpha)
	{
		startFade(gameObject, alpha, "onFadeComplete");
	}
	
	bool startFade(GameObject obj, float alpha, string onComplete)
	{
		bool has = false;
		if(obj.GetComponent<Renderer>() != null)
		{
			// Each fade is half a blink. blinkTime 1 and blinkCount 3 give fades of about 0.167 s,
			// so three blinks take one second.
			float time = 0.5f * blinkTime / blinkCount;
			if(onComplete != null)
			{
				iTween.FadeTo(obj, iTween.Hash("alpha", alpha, "time", time, "oncompletetarget", gameObject, "oncomplete", onComplete));
			}
			else
			{
				iTween.FadeTo(obj, iTween.Hash("alpha", alpha, "time", time));
			}
			has = true;
		}
		else
		if(obj.transform.childCount > 0)
		{
			// Children are searched only when this object has no renderer. Only the first child
			// fade carries the callback, so onFadeComplete runs once per fade.
			string oc = onComplete;
			for(int i = 0; i < obj.transform.childCount; i++)
			{
				GameObject child = obj.transform.GetChild(i).gameObject;
				if(startFade(child, alpha, oc))
				{
					oc = null;
					has = true;
				}
			}
		}
		return has;
	}
	
	void onFadeComplete()
	{
		float alpha = this.GetAlpha();
		if(alpha >= alphaMax)
		{
			count ++;
		}
		// The count rises only at full alpha, so a finished run ends fully visible.
		if(count >= blinkCount)
		{
			count = 0;
			if(!loop)
			{
				started = false;
			}
		}
		if(started)
		{
			if(alpha >= alphaMax)
			{
				startFade(alphaMin);
			}
			else
			{
				startFade(alphaMax);
			}
		}
	}

	override protected void onTapAction()
	{
		if((!started)&&(!ignoreTap))
		{
			StartBlink();
		}
	}

	override protected void CatchMessage(string message)
	{
		if((message == messageToStart)&&(!started))
		{
			StartBlink();
		}
	}
}
