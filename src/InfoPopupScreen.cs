/*
 * Shows a popup with a title, a description, and either one middle button or a left/right pair,
 * depending on which Setup overload is called. ButtonPressed and CancelPressed raise their events
 * if a listener is attached and then hide the screen. A click on the popup's own object hides it
 * without raising either event. The static properties fetch localized button captions for callers
 * to pass into Setup.
 */
using UnityEngine;
using System;

public class InfoPopupScreen : UIScreen 
{
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _description;

	[SerializeField] private GameObject _buttonMiddle;
	[SerializeField] private GameObject _buttonLeft;
	[SerializeField] private GameObject _buttonRight;

	[SerializeField] private UILabel _middleButtonLabel;
	[SerializeField] private UILabel _leftButtonLabel;
	[SerializeField] private UILabel _rightButtonLabel;

	public Action EventButtonPressed;
	public Action EventCancelPressed;

	/// <summary>
	/// Each caption property calls Localization.Get on every read, so it reflects the language
	/// active at that moment.
	/// </summary>
	public static string PopupButtonOK 
	{
		get 
		{
			return Localization.Get("PopupButtonOK");
		}
	}

	public static string PopupButtonCancel 
	{
		get 
		{
			return Localization.Get("PopupButtonCancel");
		}
	}

	public static string PopupButtonYes 
	{
		get 
		{
			return Localization.Get("PopupButtonYes");
		}
	}

	public static string PopupButtonQuit 
	{
		get 
		{
			return Localization.Get("PopupButtonQuit");
		}
	}

	public static string PopupButtonReturn 
	{
		get 
		{
			return Localization.Get("PopupButtonReturn");
		}
	}

	public static string PopupButtonNo 
	{
		get 
		{
			return Localization.Get("PopupButtonNo");
		}
	}

	public static string PopupButtonGetIt 
	{
		get 
		{
			return Localization.Get("PopupButtonGetIt");
		}
	}

	public static string PopupButtonGetCoins 
	{
		get 
		{
			return Localization.Get("PopupButtonGetCoins");
		}
	}

	public static string PopupButtonGotIt 
	{
		get 
		{
			return Localization.Get("PopupButtonGotIt");
		}
	}

	public static string PopupButtonStay 
	{
		get 
		{
			return Localization.Get("PopupButtonStay");
		}
	}

	public static string PopupButtonLeave 
	{
		get 
		{
			return Localization.Get("PopupButtonLeave");
		}
	}

	public static string PopupButtonBuy 
	{
		get 
		{
			return Localization.Get("PopupButtonBuy");
		}
	}

	public void Setup(string title, string description, string buttonText = null)
	{
		// Only null falls back to the OK caption; an empty string is shown as given.
		if(buttonText == null)
		{
			buttonText = PopupButtonOK;
		}

		_title.text = title;
		_description.text = description;
		
		// The single-button layout hides the left/right pair so only the middle button is visible.
		_buttonMiddle.SetActive(true);
		_buttonLeft.SetActive(false);
		_buttonRight.SetActive(false);

		_middleButtonLabel.text = buttonText;
	}

	public void Setup(string title, string description, string leftButtonText, string rightButtonText)
	{
		_title.text = title;
		_description.text = description;

		// The two-button layout hides the middle button and sets both side labels.
		_buttonMiddle.SetActive(false);
		_buttonLeft.SetActive(true);
		_buttonRight.SetActive(true);

		_leftButtonLabel.text = leftButtonText;
		_rightButtonLabel.text = rightButtonText;
	}

	void OnClick()
	{
		// Closes the popup without raising either event.
		Hide();
	}

	public void ButtonPressed()
	{		
		if(EventButtonPressed != null)
		{
			// The listener runs first, then the popup hides even when no listener is attached.
			EventButtonPressed();
		}
		Hide();
	}

	public void CancelPressed()
	{
		if(EventCancelPressed != null)
		{
			// Same order as ButtonPressed: notify if subscribed, then hide.
			EventCancelPressed();
		}
		Hide();		
	}
}
