/*
 * Resizes the attached RectTransform to follow the screen aspect ratio and shrinks it by the
 * banner's height. It runs again whenever the banner size or the screen size changes. The first
 * non-zero original size and position are captured once and serve as the base for every later
 * resize.
 */
using UnityEngine;

public class CanvasScaler : MonoBehaviour
{
        public bool        heightFixed = true;
        
        private float            bannerDY = -1;
        private Vector2            screenSize = Vector2.zero;
        
        private Vector2                        anchoredPosition;
        private Vector2           sizeDelta = Vector2.zero;
        private bool                        first = true;
	private void Start ()
	{
            Resize ();
	}

        private void Resize ()
        {
                bannerDY = BANNER.getSize().y;
                screenSize = new Vector2 (Screen.width, Screen.height);
                RectTransform rect = GetComponent<RectTransform> ();
                // The original size is read again on each resize until it is non-zero, and only
                // then frozen.
                if (first) {
                        sizeDelta = rect.sizeDelta;
                        anchoredPosition = rect.anchoredPosition;
                        if (sizeDelta.magnitude > 0) {
                                first = false;
                        }
                }
                // With heightFixed, the height stays at its original value and the width follows
                // the screen aspect; for example, height 768 on a 1920 by 1080 screen gives a
                // width of about 1365.
                float W = heightFixed ? sizeDelta.y * Screen.width / Screen.height : sizeDelta.x;
                float H = !heightFixed ? sizeDelta.x * Screen.height / Screen.width : sizeDelta.y;
                // Converts the banner's pixel height into rect units. Raising the rect by half of
                // that keeps the top edge in place for a centred pivot, while the bottom edge
                // rises by dH.
                float dH = bannerDY * H / Screen.height;
                rect.sizeDelta = new Vector2 (W, H-dH);
                rect.anchoredPosition = anchoredPosition + Vector2.up * dH / 2;
        }

	private void Update ()
	{
                if (bannerDY != BANNER.getSize().y ||  screenSize.x != Screen.width || screenSize.y != Screen.height) {
                        Resize ();
                }
	}	
}
