/*
 * Sets this camera's viewport once at start so its blurred output lines up with a UI object laid
 * out for a 1080-wide, 9:16 design. Screen aspect relative to 9:16 gives a scale factor. That
 * factor maps the object's design width and anchored x into screen pixels, and the pixel left edge
 * becomes a normalised viewport x. Viewport y and height stay fixed, and only width is divided by
 * the factor.
 */
using UnityEngine;

public class BlurCameraResizer : MonoBehaviour {

	[SerializeField]
	GameObject resizeToThisObject;

	Camera cam;

	/// <summary>
	/// These starting values are replaced in Start before they are used.
	/// </summary>
	float newViewPort_Y = 0.36f;
	float newViewPort_H = 0.53f;
	float newViewPort_X = 0.36f;
	float newViewPort_W = 0.53f;

	const float ORIGIN_W = 1080;
	const float ORIGIN_H = 1920;
	const float VIEWPORT_X = 0.119f;
	const float VIEWPORT_W = 0.76f;
	const float VIEWPORT_Y = 0.375f;
	const float VIEWPORT_H = 0.383f;

	const float VIEWPORT_SCREEN_RATIO = 0.5625f;

	float currentScreenRatio;

	RectTransform targetObjectRect;

	float adjustedGameContentHeight;
	float adjustedObjectHeight;
	float adjustedObjectY;
	float deltaYbottomOrigin;

	float adjustedGameContentWidth;
	float adjustedObjectWidth;
	float adjustedObjectX;
	float deltaXleftOrigin;

	float aspectToLayoutRatio = 1f;

	// Use this for initialization
	public void Start () {
		newViewPort_Y = VIEWPORT_Y;
		newViewPort_H = VIEWPORT_H;
		newViewPort_X = VIEWPORT_X;
		newViewPort_W = VIEWPORT_W;

		cam = GetComponent <Camera>();
		targetObjectRect = resizeToThisObject.GetComponent<RectTransform>();

		currentScreenRatio = (float)Screen.width / Screen.height;
		// Example: a 1440x1920 screen has ratio 0.75, so this factor is 0.75 / 0.5625 = 1.333.
		aspectToLayoutRatio = currentScreenRatio / VIEWPORT_SCREEN_RATIO;
		Log.l ("P1/P2: " + aspectToLayoutRatio);

		// Continuing the example, 1440 / 1.333 = 1080 pixels of design-space width.
		adjustedGameContentWidth = Screen.width / aspectToLayoutRatio;
		Log.l ("Real W: " + Screen.width + " Adjusted W: " + adjustedGameContentWidth);

		adjustedObjectWidth = adjustedGameContentWidth / ORIGIN_W * targetObjectRect.rect.width;
		Log.l ("Real Target W: " +targetObjectRect.rect.width + " Adjusted Target W: " + adjustedObjectWidth); 

		adjustedObjectX = adjustedGameContentWidth / ORIGIN_W * targetObjectRect.anchoredPosition.x;
		Log.l ("Real Target X: " + targetObjectRect.anchoredPosition.x + " Adjusted Target X: " + adjustedObjectX); 

		// Screen centre plus the object's x offset, minus half its width: 720 + 0 - 400 = 320 for
		// an 800-wide object at x 0.
		deltaXleftOrigin = (Screen.width) / 2f + adjustedObjectX - adjustedObjectWidth / 2;

		// Converts pixels to a 0..1 viewport fraction, for example 320 / 1440 = 0.222.
		newViewPort_X = 1f / Screen.width * deltaXleftOrigin;
		Log.l ("X from left: " + deltaXleftOrigin + " Adjusted final X: " + newViewPort_X);

		// For example, 0.76 / 1.333 = 0.57.
		newViewPort_W = VIEWPORT_W / aspectToLayoutRatio;

		cam.rect = new Rect (newViewPort_X, newViewPort_Y, newViewPort_W, newViewPort_H);
	}
}
