using UnityEngine;

// A coloured arc on an instrument dial: the airplane's cruise band (CruiseSpeedStart to CruiseSpeedEnd), or the
// danger band below it (the dial's minimum to CruiseSpeedStart). Turned like the needle, filled to its width.
public class SpeedHelper : MonoBehaviour
{
    [SerializeField]
    private UISprite _arc;

    public void SetValues(AirplaneData airplane, bool cruise, float maxValue, float minValue, float minAngleDegrees, float maxAngleDegrees)
    {
        float from = Mathf.Clamp(cruise ? airplane.CruiseSpeedStart : minValue, minValue, maxValue);
        float to = Mathf.Clamp(cruise ? airplane.CruiseSpeedEnd : airplane.CruiseSpeedStart, minValue, maxValue);
        float degreesPerUnit = (maxAngleDegrees - minAngleDegrees) / (maxValue - minValue);
        transform.localRotation = Quaternion.Euler(0f, 0f, minAngleDegrees + (from - minValue) * degreesPerUnit);
        _arc.fillAmount = Mathf.Abs((to - from) * degreesPerUnit) / 360f;
    }
}
