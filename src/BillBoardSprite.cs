/*
 * Copies a camera's rotation every frame so the sprite faces the way that camera does. It falls
 * back to the main camera when none is assigned.
 */
using UnityEngine;

public class BillBoardSprite : MonoBehaviour
{
	[SerializeField]
	Transform _targetCamera;

	void Start() {
		if (_targetCamera == null) {
			_targetCamera = Camera.main.transform;
		}
	}

	void Update() {
		transform.rotation = _targetCamera.rotation;
	}
}
