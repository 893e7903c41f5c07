/*
 * Creates an airplane from its data's prefab at a spawn point and picks which AirplaneController
 * component on this object drives it, leaving only that one enabled.
 */
using UnityEngine;

public class AirplaneSpawner : MonoBehaviour {
	
	public Airplane SpawnAirplane( AirplaneData airplaneData, Transform spawnPoint ){
		GameObject airplaneInstance = Instantiate( airplaneData.Airplane, spawnPoint.position, spawnPoint.rotation) as GameObject;
		return airplaneInstance.GetComponent<Airplane>();
	}
	
	public T SetControlType<T>( Airplane airplane ) where T:AirplaneController{
		T controlScript = GetComponent<T>();
		// All controllers are turned off first, T included, because T is switched back on just
		// below; reversing the order would leave no controller active.
		DisableAllControlTypes();
		controlScript.Airplane = airplane;
		controlScript.enabled = true;
		// Calibrate runs after the airplane is assigned and the script enabled, so it sees the new
		// airplane.
		controlScript.Calibrate();
		return controlScript;
	}
	
	private void DisableAllControlTypes(){
		AirplaneController[] controllers = GetComponents<AirplaneController>();
		foreach( var ctrl in controllers ){
			ctrl.enabled = false;
		}
	}
	
}
