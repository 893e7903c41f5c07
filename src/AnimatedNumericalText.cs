/*
 * Counts a UILabel's number from its last settled value to a new one over a given time. It uses
 * unscaled time, so it keeps running while timeScale is 0. SetValue starts a count, and
 * SetNonAnimatedValue jumps straight to a value.
 */
using UnityEngine;

public class AnimatedNumericalText : MonoBehaviour 
{
	[SerializeField] private string _stringFormat;
	
	private UILabel _myLabel;
	private float _currentValue;
	private float _goalValue;
	private float _animationTime;
	private float _currentAnimationTime;
	
	private bool _animating;
	
	//Unity lifecycle
	void Awake()
	{
		_myLabel = GetComponent<UILabel>();
		_animating = false;
		_currentValue = 0f;
	}
	
	void Update()
	{
		if (_animating)
		{
			_currentAnimationTime += Time.unscaledDeltaTime;
			// Example: from 0 to 100 over 1 s, the label shows 25 after 0.25 s. An animationTime
			// of 0 goes straight to the final branch, so the division is never by zero.
			if(_currentAnimationTime < _animationTime)
			{
				var animateValue = Mathf.RoundToInt(Mathf.Lerp(_currentValue, _goalValue, _currentAnimationTime / _animationTime));
				_myLabel.text = string.Format(_stringFormat, animateValue);
			}
			else
			{
				// _currentValue changes only when a count ends, so a SetValue during a count
				// starts again from the last settled value.
				_currentValue = _goalValue;
				_myLabel.text = string.Format(_stringFormat, Mathf.RoundToInt(_currentValue));
				_animating = false;
			}
		}
	}

	public void SetNonAnimatedValue(int setValue)
	{
		_currentValue = setValue;
		_myLabel.text = string.Format(_stringFormat, _currentValue);
	}
	
	public void SetValue(float setValue, float animationTime = 1f)
	{
		_animating = true;
		_animationTime = animationTime;
		_currentAnimationTime = 0f;
		_goalValue = setValue;
	}
}
