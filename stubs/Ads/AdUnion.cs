// Stand-in for the AdUnion ad SDK bridge (Adunion4Unity, AdVedioCallBack): a rewarded video is always ready and
// completes a moment after ShowVideoAd, calling the callback given to SetCallback (before or after the show);
// ShowDelayFullScreen shows an interstitial a moment later that closes after a moment; it knows no prices.
// Written for this project from how the game's scripts call it.
using System;
using AdStandIns;

public sealed class Adunion4Unity
{
	static readonly Adunion4Unity _instance = new Adunion4Unity();
	Ticket _play;

	public static Adunion4Unity Instance { get { return _instance; } }

	public void ShowVideoAd(string slot)
	{
		if (AdClock.Busy(_play)) { AdClock.Log("AdUnion video (slot " + slot + ") not shown: one is playing"); return; }
		AdClock.Log("AdUnion video shown (slot " + slot + ")");
		_play = AdClock.After(AdClock.ShowTime, () =>
		{
			AdClock.Log("AdUnion video completed (slot " + slot + ")");
			AdVedioCallBack.Instance.VideoCompleted();
		});
	}

	public string SetProductsPrice(object item) { return null; }
}

public sealed class AdVedioCallBack
{
	static readonly AdVedioCallBack _instance = new AdVedioCallBack();
	Action<bool> _finished;
	Action _rewarded;
	Ticket _fullScreen;

	public static AdVedioCallBack Instance { get { return _instance; } }

	public void SetCallback(Action<bool> callback) { _finished = callback; _rewarded = null; }

	public void SetCallback(Action callback) { _rewarded = callback; _finished = null; }

	internal void VideoCompleted()
	{
		Action<bool> finished = _finished;
		Action rewarded = _rewarded;
		_finished = null;
		_rewarded = null;
		if (finished != null) AdClock.Raise(() => finished(true));
		if (rewarded != null) AdClock.Raise(rewarded);
	}

	public void ShowDelayFullScreen(string slot)
	{
		if (AdClock.Busy(_fullScreen)) { AdClock.Log("AdUnion interstitial (slot " + slot + ") not shown: one is pending"); return; }
		_fullScreen = AdClock.After(AdClock.ShowTime, () =>
		{
			AdClock.Log("AdUnion interstitial shown (slot " + slot + ")");
			_fullScreen = AdClock.After(AdClock.ShowTime, () => AdClock.Log("AdUnion interstitial closed (slot " + slot + ")"));
		});
	}

	public void CancelPauseAd()
	{
		if (!AdClock.Busy(_fullScreen)) return;
		_fullScreen.cancelled = true;
		AdClock.Log("AdUnion interstitial cancelled");
	}
}
