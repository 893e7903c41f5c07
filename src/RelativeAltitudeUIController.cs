using UnityEngine;

// The altitude gauge of a mission with a ceiling: the height above ground in feet, and a bar filled up to the
// mission's highest allowed altitude; the label turns red above it.
public class RelativeAltitudeUIController : MonoBehaviour
{
    [SerializeField]
    private UIProgressBar _altitudeBar;

    [SerializeField]
    private UILabel _altitudeLabel;

    public void SetInfo(float altitude, float maxAltitude)
    {
        _altitudeLabel.text = string.Format("{0:00000}ft", Mathf.FloorToInt(altitude * Conversions.MetersToFeet));
        _altitudeLabel.color = altitude > maxAltitude ? Color.red : Color.white;
        _altitudeBar.value = Mathf.Clamp01(altitude / maxAltitude);
    }
}
