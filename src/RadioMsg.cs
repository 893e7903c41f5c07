using UnityEngine;

// One radio message: its text (a localization key, or a text already localized), how long it stays on the HUD,
// whether it clears the queue, points at the radar, repeats until something else is queued.
public class RadioMsg : ScriptableObject
{
    [SerializeField]
    private string _text;

    [SerializeField]
    private float _seconds = 5f;

    [SerializeField]
    private bool _interrupt;

    [SerializeField]
    private bool _radarAlert;

    [SerializeField]
    private bool _repeat;

    [SerializeField]
    private bool _localized;

    public void Init(string text, float seconds = 5f, bool interrupt = false, bool radarAlert = false, bool repeat = false, bool localized = false)
    {
        _text = text;
        _seconds = seconds;
        _interrupt = interrupt;
        _radarAlert = radarAlert;
        _repeat = repeat;
        _localized = localized;
    }

    public string Message { get { return _localized ? _text : Localization.Get(_text); } }

    public float Seconds { get { return _seconds; } }

    public bool Interrupt { get { return _interrupt; } }

    public bool RadarAlert { get { return _radarAlert; } }

    public bool Repeat { get { return _repeat; } }
}
