/*
 * Shows the coin total and sends the bar's button presses to handlers that screens register. Back
 * handlers form a stack: screens register in OnEnable and unregister in OnDisable, and only the
 * newest gets the press. The lottery and the special pack each hold one handler, and only the
 * lottery's handler decides whether its button shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// The bar over every menu: coins, the back button (the last registered handler gets it), the lottery
/// and the special pack buttons.
public class TopBarController : MonoBehaviour
{
	public event Action EventMoreCoinsPressed;

	[SerializeField] private UILabel _coinsLabel;
	[SerializeField] private GameObject _coinsGroup;
	[SerializeField] private GameObject _backButton;
	[SerializeField] private GameObject _lotteryButton;
	[SerializeField] private GameObject _specialPackButton;
	[SerializeField] private UILabel _specialPackTimeLabel;

	readonly List<Action> _backHandlers = new List<Action>();
	Action _lottery;
	Action _specialPack;

	void OnEnable()
	{
		App.User.EventSoftCurrencyChanged += SoftCurrencyChanged;
		// Called once here so the label shows the current total before any change arrives.
		SoftCurrencyChanged(App.User.SoftCurrency, 0);
		UpdateButtons();
	}

	void OnDisable()
	{
		if (App.IsValid)
		{
			App.User.EventSoftCurrencyChanged -= SoftCurrencyChanged;
		}
	}

	void SoftCurrencyChanged(int total, int added)
	{
		_coinsLabel.text = string.Format("{0:N0}", total);
	}

	void UpdateButtons()
	{
		_backButton.SetActive(_backHandlers.Count > 0);
		_lotteryButton.SetActive(_lottery != null);
	}

	public void RegisterBack(Action handler)
	{
		_backHandlers.Add(handler);
		UpdateButtons();
	}

	public void UnregisterBack(Action handler)
	{
		// List.Remove takes out only the first equal delegate, so a handler registered twice stays
		// registered once.
		_backHandlers.Remove(handler);
		UpdateButtons();
	}

	public bool IsBackRegistered()
	{
		return _backHandlers.Count > 0;
	}

	public void ShowCoins(bool show)
	{
		_coinsGroup.SetActive(show);
	}

	public void RegisterLottery(Action handler)
	{
		_lottery = handler;
		UpdateButtons();
	}

	public void UnregisterLottery(Action handler)
	{
		// Only the handler that is registered clears the slot, so an old owner unregistering after
		// a new one registered leaves the new one in place.
		if (_lottery == handler)
		{
			_lottery = null;
		}
		UpdateButtons();
	}

	public void RegisterSpecialPack(Action handler)
	{
		_specialPack = handler;
	}

	public void UnregisterSpecialPack(Action handler)
	{
		if (_specialPack == handler)
		{
			_specialPack = null;
		}
	}

	public void ShowSpecialPack(bool show)
	{
		_specialPackButton.SetActive(show);
	}

	public void SetSpecialPackRemaningTime(TimeSpan time)
	{
		// The hours come from TotalHours, so they go past 24: 26 h 5 min 3 s shows "26:05:03".
		_specialPackTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}

	public void BackPressed()
	{
		if (_backHandlers.Count > 0)
		{
			_backHandlers[_backHandlers.Count - 1]();
		}
	}

	public void MoreCoinsPressed()
	{
		if (EventMoreCoinsPressed != null)
		{
			EventMoreCoinsPressed();
		}
	}

	public void LotteryPressed()
	{
		if (_lottery != null)
		{
			_lottery();
		}
	}

	public void SpecialPackPressed()
	{
		if (_specialPack != null)
		{
			_specialPack();
		}
	}
}
