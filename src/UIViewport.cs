/*
 * Each frame this projects two world-space markers through a source camera and fits this camera's
 * viewport rectangle and orthographic size to the screen area between them.
 */
using UnityEngine;

/// <summary>
/// Viewport Camera is a component that will transform the camera to cover the specified
/// viewport. It's the easiest way to insert a 3D object into the scene that would always
/// be visible, always take up the same screen space, and easily hook up to events such
/// as OnClick(), as NGUI widgets do in order to react to mouse events.
/// 
/// The component works by finding two transforms that represent the scaling of the object:
/// the top-left and bottom-right points. For example if you want the camera to cover the
/// entire top-left quarter of the screen, you would specify the top-left transform as
/// (0f, 0.5f, 0f) and the bottom-right one as (0.5f, 1f, 0f).
/// depth = 0, size = 0.5, pos = (0.25, 0.75)
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		// The component is cached once here, and RequireComponent guarantees it exists.
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom-right marker gives the rectangle's lower edge;
			// on a 1000x800 screen with tl=(0,800) and br=(500,400) the result is (0, 0.5, 0.5,
			// 0.5).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// The size shrinks with viewport height, so world units keep the same pixel scale they
			// have at full screen with fullSize.
			float size = fullSize * rect.height;

			// Values are written only when they change, avoiding needless camera updates every
			// frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
