/*
 * Shows an altitude as a floored, five-digit feet label and as a bar filled by the altitude's
 * share of _maxAltitude.
 */
using UnityEngine;

public class AltitudeUIController : MonoBehaviour 
{
	//----------------------------------------------------------------------
	// Inspector
	//----------------------------------------------------------------------
	
	[SerializeField]
	private UIProgressBar _altitudeBar;
	
	[SerializeField]
	private UILabel _altitudeLabel;
	
	[SerializeField]
	private float _maxAltitude;
	
	//----------------------------------------------------------------------
	// Public methods
	//----------------------------------------------------------------------

	public void SetInfo(float altitude)
	{
		// FloorToInt drops the fraction before zero-padding; with a factor of 3.28, an altitude of
		// 100 shows 00328ft.
		_altitudeLabel.text = string.Format("{0:00000}ft", Mathf.FloorToInt(altitude*Conversions.MetersToFeet));
		
		// The bar uses the unconverted altitude, so _maxAltitude must be in the input's unit, not
		// in feet.
		_altitudeBar.value = altitude/_maxAltitude;
	}

}
