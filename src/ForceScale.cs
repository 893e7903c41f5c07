/*
 * Sets the local scale to the serialized value after every Update, in edit mode as well as play
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ForceScale : MonoBehaviour {
	[SerializeField]
	private Vector3 _scale;
	
	private void LateUpdate(){
		transform.localScale = _scale;
	}
}
