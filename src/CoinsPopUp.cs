/*
 * Coins popup that holds coin pack cards. It listens to the cards only while enabled, closes after
 * a successful buy, and raises EventCancelled only when the player closes it.
 */
using UnityEngine;

using System;

public class CoinsPopUp : UIScreen
{
	[SerializeField] private UILabel _title;
	[SerializeField] private CoinPackCard[] coinItems;

	public Action EventCancelled;

	void Awake()
	{
		_title.text = Localization.Get("PopupTitleMoreCoins");
	}
	
	void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps one handler per card,
		// however often the popup reopens.
		foreach (var item in coinItems)
		{
			item.EventBoughtItem += BoughtPack;
		}
	}
	
	void OnDisable()
	{
		foreach (var item in coinItems)
		{
			item.EventBoughtItem -= BoughtPack;
		}
	}
	
	
	public void BoughtPack()
	{
		Hide();
	}
	
	/// <summary>
	/// NGUI sends OnClick when this object's collider is clicked, which counts as closing.
	/// </summary>
	void OnClick()
	{
		CloseButtonPressed();
	}
	
	public void CloseButtonPressed()
	{
		if (EventCancelled != null)
			EventCancelled();
		Hide();
	}
}
