/*
 * Switches every GameObject in the inspector-assigned array on or off together, in array order.
 */
using UnityEngine;

public class ObjectsEnabler : MonoBehaviour {

	[SerializeField] private GameObject[] _objects;
	
	public void Enable(){
		foreach(GameObject g in _objects){
			g.SetActive(true);
		}
	}
	public void Disable(){
		foreach(GameObject g in _objects){
			g.SetActive(false);
		}
	}
}
