/*
 * Sets the object's world y from the banner height reported by BANNER plus a 20-unit offset. It
 * recomputes only when that height or the main camera's orthographic size changes.
 */
using UnityEngine;

public class ObjectUpperBanner : ObjBase
{
	private const float DH = 20;
	/// <summary>
	/// Both start at -1 so the first Update always places the object.
	/// </summary>
	private float bannerH = -1;
	private float cameraSize = -1;
	
	private void Start ()
	{
		Update();
	}
	
	private void correctPlace (float h, float size)
	{
		Vector3 vect = transform.position;
		vect.y = TouchObject.screenToWorldY(h-Screen.height/2f)+DH;
		transform.position = vect;
		bannerH = h;
		cameraSize = size;
	}
	
	private void Update ()
	{
		Vector2 bannerSize = BANNER.getSize();
		float screenH = bannerSize.y;
		float camSize = Camera.main.orthographicSize;
		if (screenH!=bannerH || camSize!=cameraSize)
			correctPlace(screenH, camSize);
	}
}
