/*
 * Tests the lottery shown over mode select. The constructor starts the host, enters region 0's
 * mode select and takes the LotteryScreen from the ScreenController. Prize loads reward data
 * assets by name. The tests cover spending tickets on spins, the scripted prize order, duplicate
 * entries, extra spins from a video, the close event and what each prize awards.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The lottery over mission select: spins with tickets, more spins through a video, closing and the prizes.
public class LotteryTests : GameTest
{
	readonly LotteryScreen _lottery;

	public LotteryTests()
	{
		Host.Start();
		Frames(2);
		App.GotoModeSelect(App.User.Regions[0]);
		Frames(3);
		_lottery = Object.FindObjectOfType<ScreenController>().GetScreen<LotteryScreen>();
	}

	static T Prize<T>(string name) where T : LotteryRewardData { return Resources.Load<T>("Lottery/" + name); }

	[Fact]
	public void SpinTakesATicketStopsOnTheScriptedPrizeAndAwardsIt()
	{
		// Putting the Coins prize first in the order makes it the next spin's result.
		App.User.LotteryRewardsOrder.Insert(0, Prize<CoinsLotteryRewardData>("Coins"));
		App.User.LotteryTickets = 2;
		int coins = App.User.SoftCurrency;
		Host.Tap("LotteryButton");
		Assert.True(_lottery.IsActive());
		Host.Tap("SpinButton");
		// Tapping Spin takes one ticket at once.
		Assert.Equal(1, App.User.LotteryTickets);
		Engine.Run(1);
		_lottery.Close();
		// Close has no effect while a spin is in progress.
		Assert.True(_lottery.IsActive());
		// This second tap stops the reel and awards the prize without taking a ticket, so one
		// ticket is still left after the restart.
		Host.Tap("SpinButton");
		Engine.Run(1);
		Assert.Equal(coins + 500, App.User.SoftCurrency);
		Assert.Equal(1, App.User.CurrentLotteryPrize);
		Assert.Contains("You won:\n500 coins", Host.Screen());
		Application.Quit();
		Engine.Reset();
		Host.Start();
		// The coins and tickets survive a quit and restart with no explicit SaveGame.
		Assert.Equal(coins + 500, App.User.SoftCurrency);
		Assert.Equal(1, App.User.LotteryTickets);
	}

	[Fact]
	public void PrizesListedMoreThanOnceStillLetTheReelStop()
	{
		// Each AddRange doubles the list, so after two every prize is listed four times.
		App.User.LotteryRewardsData.AddRange(App.User.LotteryRewardsData.ToList());
		App.User.LotteryRewardsData.AddRange(App.User.LotteryRewardsData.ToList());
		App.User.LotteryTickets = 1;
		Host.Tap("LotteryButton");
		Host.Tap("SpinButton");
		Engine.Run(1);
		// One ticket is enough: the first tap starts the reel and this tap stops it.
		Host.Tap("SpinButton");
		Engine.Run(1);
		Assert.Equal(1, App.User.CurrentLotteryPrize);
	}

	[Fact]
	public void WithoutATicketSpinDoesNothingAndAVideoGivesOne()
	{
		App.User.LotteryTickets = 0;
		_lottery.Show();
		Frames(1);
		// With no tickets the spin button is hidden, and calling Spin directly must not start a
		// spin.
		Assert.False(Get<GameObject>(_lottery, "_spinButton").activeSelf);
		_lottery.Spin();
		Host.Tap("GetMoreSpinsButton");
		Assert.True(Object.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>().IsActive());
		// Agreeing in the popup plays the video, and after three seconds one ticket is granted.
		Host.Tap("ButtonRight");
		Engine.Run(3);
		Assert.Equal(1, App.User.LotteryTickets);
		Assert.True(Get<GameObject>(_lottery, "_spinButton").activeSelf);
		// Buying spins directly adds a ticket without opening the popup.
		_lottery.PurchaseSpins();
		Engine.Run(3);
		Assert.Equal(2, App.User.LotteryTickets);
		Assert.False(Object.FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>().IsActive());
	}

	[Fact]
	public void CloseRaisesEventLotteryClosed()
	{
		bool closed = false;
		_lottery.EventLotteryClosed += () => closed = true;
		Host.Tap("LotteryButton");
		Host.Tap("CloseLotteryButton");
		Assert.True(closed);
		Assert.False(_lottery.IsActive());
	}

	[Fact]
	public void EachPrizeAwardsItsGoods()
	{
		int coins = App.User.SoftCurrency;
		// Every prize is available before anything is awarded.
		Assert.All(App.User.LotteryRewardsData, p => Assert.True(p.IsAvailable()));
		foreach (LotteryRewardData prize in App.User.LotteryRewardsData) prize.Award();
		// After awarding each prize once, only the coins prize is still available, while the list
		// keeps all 6 entries.
		Assert.Equal(new[] { typeof(CoinsLotteryRewardData) }, App.User.LotteryRewardsData.Where(p => p.IsAvailable()).Select(p => p.GetType()));
		Assert.Equal(6, App.User.LotteryRewardsData.Count);
		// The awards pay one lot of 500 coins.
		Assert.Equal(coins + 500, App.User.SoftCurrency);
		Assert.True(App.User.Inventory.Contains(Resources.Load<AirplaneData>("Airplanes/Cub")));
		Assert.All(new[] { User.Profile.PowerupType.FLARES, User.Profile.PowerupType.SMOKE, User.Profile.PowerupType.WATER, User.Profile.PowerupType.DROP },
			p => Assert.True(App.User.HasUnlockedPowerup(p)));
	}
}
