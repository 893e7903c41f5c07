// Stand-in for the NGUI library: UICamera, which turns touches into messages to the touched object. Written for this project from how the game's scripts call it.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// Whether a widget is under that screen point: nothing is drawn, so none is.
	public static bool Raycast(Vector3 inPos)
	{
		return false;
	}

	// A tap on go, as the host gives it: press, release and click, unless the object is inactive or
	// its button was switched off (NGUI turns the collider off, so the tap finds nothing).
	public static void Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && button.blocksTaps) return;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
