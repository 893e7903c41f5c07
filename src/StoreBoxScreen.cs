/*
 * Switches between the coin page and the package page, forwards any package card's purchase as
 * EventBoughtPlanePack, and holds the top bar's back button while enabled.
 */
using System;
using UnityEngine;

/// The store: a page of coin packs and a page of packages, with the cards under them.
public class StoreBoxScreen : UIScreen
{
	public event Action EventBoughtPlanePack;
	public event Action EventBackPressed;

	[SerializeField] private GameObject _coinsPage;
	[SerializeField] private GameObject _packagesPage;

	private TopBarController _topBar;

	void Awake()
	{
		_topBar = FindObjectOfType<TopBarController>();
		// Passing true also finds cards on inactive pages, so the hidden page's cards are
		// subscribed too.
		foreach (PackageCard card in GetComponentsInChildren<PackageCard>(true))
		{
			card.EventBoughtItem += BoughtPlanePack;
		}
	}

	void OnEnable()
	{
		_topBar.RegisterBack(BackPressed);
	}

	void OnDisable()
	{
		_topBar.UnregisterBack(BackPressed);
	}

	public void ShowCoins()
	{
		_coinsPage.SetActive(true);
		_packagesPage.SetActive(false);
	}

	public void ShowPackages()
	{
		_coinsPage.SetActive(false);
		_packagesPage.SetActive(true);
	}

	void BoughtPlanePack()
	{
		if (EventBoughtPlanePack != null)
		{
			EventBoughtPlanePack();
		}
	}

	public void BackPressed()
	{
		// A subscriber to EventBackPressed takes the place of the default, stepping back in the
		// parent ScreenController.
		if (EventBackPressed != null)
		{
			EventBackPressed();
		}
		else
		{
			GetComponentInParent<ScreenController>().Back();
		}
	}
}
