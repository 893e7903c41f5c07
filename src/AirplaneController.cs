/*
 * Abstract input layer for the plane. Subclasses compute aileron, elevator and rudder values, and
 * this base sends them to the assigned Airplane on each physics step unless paused. Other commands
 * pass straight to the Airplane and do nothing while none is assigned.
 */
using System;
using UnityEngine;

public abstract class AirplaneController : MonoBehaviour {

	/// <summary>
	/// Read-only tuning values for subclasses, editable only through serialization in the
	/// inspector.
	/// </summary>
	[Serializable] public class ControllerConfig{
		[SerializeField] private float _aileronSmooth = 0.1f;
		[SerializeField] private float _elevatorSmooth = 0.1f;
		[SerializeField] private float _rudderSmooth = 0.1f;
        [SerializeField] private float _rudderFactor = 0.2f;
		[SerializeField] private float _rollMultiplier = 1.6f;
		[SerializeField] private float _pitchMultiplier = 2f;

		public float AileronSmooth{
			get{ return _aileronSmooth;}
		}
		
		public float ElevatorSmooth{
			get{ return _elevatorSmooth;}
		}
		
		public float RudderSmooth{
			get{ return _rudderSmooth;}
		}

        public float RudderFactor { 
            get { return _rudderFactor; } 
        }

		public float RollMultiplier{
			get{ return _rollMultiplier;}
		}
		
		public float PitchMultiplier{
			get{ return _pitchMultiplier;}
		}
	}

	/// <summary>
	/// Until this is set, commands and aerofoil updates are silently dropped.
	/// </summary>
	public Airplane Airplane { set; get; }

    private bool _paused = false;
	
	public void StartEngines(){
		if(Airplane != null){
			Airplane.StartEngines();
		}
	}
	
	public void StopEngines(){
		if(Airplane != null){
			Airplane.StopEngines();
		}	
	}
	
	public void TogglePowerUp(){
		if(Airplane != null){
			Airplane.TogglePowerUp();
		}	
	}

	public string PowerUpName
	{
		get{ return Airplane.PowerUpName; }
	}
	
	public void ActivateWheelsBrake(){
		if(Airplane != null){
			Airplane.ActivateWheelsBrake();
		}	
	}
	
	public void ReleaseWheelsBrake(){
		if(Airplane != null){
			Airplane.ReleaseWheelsBrake();
		}	
	}

	public void OpenLandingGear(){
		if(Airplane != null){
			Airplane.OpenLandingGear();
		}		
	}
	
	public void CloseLandingGear(){
		if(Airplane != null){
			Airplane.CloseLandingGear();
		}			
	}
	


	public void SetThrottle(float value){
		if(Airplane != null){
			Airplane.SetThrottle(value);
		}
	}

    /// <summary>
    /// Pausing stops only the aerofoil updates in FixedUpdate; other forwarded commands still reach
    /// the plane.
    /// </summary>
    public void Pause()
    {
        _paused = true;
    }

    public void Resume()
    {
        _paused = false;
    }

	
	private void FixedUpdate(){
		
		if(_paused) return;

		if(Airplane != null){
			float aileron = 0.0f;
			float elevator = 0.0f;
			float rudder = 0.0f;
			
			// The locals start at zero, but the out parameters require every implementation to
			// assign all three values.
			CalulateAerofoils(out aileron, out elevator, out rudder);
			
			Airplane.SetAerofoils(aileron, elevator, rudder);
		}
	}
	
	protected abstract void CalulateAerofoils(out float aileron, out float elevator, out float rudder);
	
	public abstract void Calibrate();
	
	public abstract void SetRudder(float value);
	
	
	
}
