/*
 * Animates a Sprite2D by moving its texture rectangle across a grid of frames, left to right and
 * then down, inside a texture of texSize. A float counter grows by speed frames per second and
 * wraps to 0 at cadersNumber; its integer part picks the frame.
 */
using UnityEngine;

[RequireComponent(typeof(Sprite2D))]

public class AnimationCaders : MonoBehaviour {
	
	public Vector2 texSize = new Vector2(512,512);
	public int cadersNumber = 1;
	public int cadersPadding = 2 ;
	public int speed = 10;
	
	private Rect firstTexCoords;
	private float currFloat = 0;
	private Sprite2D spr;

	
	void Start () {	
		print("Animation start!");
		spr = gameObject.GetComponent<Sprite2D>();
		if (spr != null) {
			firstTexCoords = spr.TextureCoords;
			print (spr.name);
		}else{
			print ("no sprite2D!");	
		}
	}
	
	void Update () {
		if (spr != null) {
			
			int floatN = (int)currFloat;
			int width = (int)(texSize.x/spr.Size.x);
			// For example, texSize.x 512 and a sprite width of 100 give 5 frames per row. Frame 7
			// then sits at column 2, row 1, each step offset by the sprite size plus
			// cadersPadding.
			int y = (int)Mathf.Floor(floatN / width);
			int x = floatN - width*y;
			float px = firstTexCoords.x+x*(spr.Size.x+cadersPadding);
			float py = firstTexCoords.y+y*(spr.Size.y+cadersPadding);
			float ws = firstTexCoords.width;
			float hs = firstTexCoords.height;
			spr.TextureCoords  = new Rect(px,py,ws,hs);
			
			spr.UpdateMesh();
			currFloat += speed*Time.deltaTime;
			
			if (currFloat >= cadersNumber) {
				currFloat = 0;
			}
		}
	}
}
