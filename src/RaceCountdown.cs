/*
 * Counts a label from one number to another, one step per tween cycle, and ends on a localized
 * start text, with a beep 0.4 s into each step. StartCountdown resets the state and plays the
 * first step. After that, each OnTweenEnd advances the number and replays the label tweens, and it
 * raises CountdownEnded when the target is reached. The OnTweenEnd after that fades the countdown
 * out and deactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaceCountdown : MonoBehaviour
{
    [SerializeField]
    private UILabel _label;
    
    [SerializeField]
    private Framework.AudioClipInfo beep1;
    
    [SerializeField]
    private Framework.AudioClipInfo beep2;
    
    /// <summary>
    /// The count direction follows the arguments: down when _from &gt; _to, otherwise up.
    /// </summary>
    private uint _from;
    private uint _to;
    
    private uint _currentNumber;
    
    private List<UITweener> _tweens;
    
    private UITweener _mainAlpha;
    
    private bool _end;
    
    public event Action CountdownEnded;
    
    public void StartCountdown(uint from, uint to)
    {
        _label.color = Color.white;
        _tweens = new List<UITweener>(_label.gameObject.GetComponents<UITweener>());
        
        _mainAlpha = GetComponent<UITweener>();
        
        _to = to;
        _from = from;
        
        _currentNumber = _from;
        
        _end = false;
        
        _mainAlpha.PlayForward();
        UpdateLabel();
        PlayTweens();
        Invoke("PlayBeep", 0.4f);
    }
    
    void UpdateLabel()
    {
        if (_currentNumber == _to)
        {
            _label.text = Localization.Get("RaceStartLabel");
            // The final value shows the start text in a fixed RGB color instead of the number.
            _label.color = new Color(65.0f / 255.0f, 206.0f / 255.0f, 102.0f / 255.0f);
        }
        else
        {
            _label.text = _currentNumber.ToString();
        }
    }
    
    public void OnTweenEnd()
    {
        if (_end)
        {
            _mainAlpha.PlayReverse();
            gameObject.SetActive(false);
        }
        else
        {
            PlayTweens();
            Invoke("PlayBeep", 0.4f);
        }
        
        // Example from 3 to 0: the labels run 3, 2, 1 and then the start text. The call that
        // reaches 0 sets _end and raises CountdownEnded.
        if (_from > _to)
        {
            _currentNumber--;
        }
        else
        {
            _currentNumber++;
        }
        
        UpdateLabel();
        
        if (_currentNumber == _to)
        {
            _end = true;
            
            if (CountdownEnded != null) CountdownEnded();
        }
    }
    
    void PlayTweens()
    {
        foreach (UITweener tween in _tweens)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
    
    void PlayBeep()
    {
        // The beep scheduled in the step that reaches _to fires after _end is set, so only the
        // start text gets beep1 and the earlier numbers get beep2.
        if (_end)
        {
            Framework.AudioSourceExtensions.PlayOneShot(audio, beep1);
        }
        else
        {
            Framework.AudioSourceExtensions.PlayOneShot(audio, beep2);
        }
    }
}
