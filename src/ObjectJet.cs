/*
 * Repeatedly throws the object distMax units in a straight line from its start position, at a
 * random angle between angleFrom and angleTo degrees, over time seconds. The movement is done by
 * an iTween move, optionally with a fade. When the move completes, the object is put back and
 * thrown again for as long as started stays set.
 */
using UnityEngine;

public class ObjectJet : ObjBase {
	
	private Vector3 startPos;
	private bool started = false;
	
	public float angleFrom = -45.0f;
	public float angleTo = 45.0f;
	public float distMax = 200;
	public float time = 0.5f;
	
	public bool fade = false;
	
	public bool startOnAwake = true;
	
	public string messageToStart;
	public string messageToStop;
	
	// Use this for initialization
	void Start () {
		if (startOnAwake)
		{
			StartJet();
		}
	}
	
	
	
	public void StartJet()
	{
		// onJetComplete restores the position before calling this again, so the start point stays
		// the same across repeats.
		this.startPos = this.transform.localPosition;
		this.started = true;
	
		// Converts degrees to radians; e.g. 45 becomes about 0.785.
		float angle = Random.Range (angleFrom,angleTo)*Mathf.PI/180.0f;
	
		float dX = distMax*Mathf.Cos (angle);
		float dY = distMax*Mathf.Sin (angle);
	
		float endX = this.startPos.x + dX;
		float endY = this.startPos.y + dY;
		
		Vector3 endPos = new Vector3(endX,endY,this.startPos.z);
	
		iTween.MoveTo (this.gameObject,iTween.Hash("position", endPos, "time", time, "islocal", true, "easetype","linear", "oncomplete","onJetComplete"));
	
		if (this.fade)
			iTween.FadeTo (this.gameObject,iTween.Hash ("alpha",0,"time",time,"easetype","linear"));
	}
	
	/// <summary>
	/// iTween calls this by its name through "oncomplete", so the name must match that string.
	/// </summary>
	private void onJetComplete()
	{
		this.transform.localPosition = this.startPos;
		this.SetAlpha(1.0f);
		
		//do it again
		if (this.started)
		{
			StartJet();
		}
	}
	
	protected override void CatchMessage(string message)
	{
		if (message == this.messageToStart)
		{
			this.StartJet();
		}
		
		// Only clears the flag: the current flight still finishes and returns the object home, but
		// no new one begins.
		if (message == this.messageToStop)
		{
			this.started = false;
		}
	}
}
