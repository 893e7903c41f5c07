using UnityEngine;

/// Shows, on a free-video button, whether the next rewarded video is a picture survey or a video ad:
/// either one of two sprites is shown, or one sprite takes the matching sprite name.
public class ManagerIconVideoOrSurvey
{
	readonly UISprite _surveyIcon;
	readonly UISprite _videoIcon;
	readonly UISprite _icon;
	readonly string _videoSpriteName;
	readonly string _surveySpriteName;

	public ManagerIconVideoOrSurvey(UISprite surveyIcon, UISprite videoIcon)
	{
		_surveyIcon = surveyIcon;
		_videoIcon = videoIcon;
	}

	public ManagerIconVideoOrSurvey(UISprite icon, string videoSpriteName, string surveySpriteName)
	{
		_icon = icon;
		_videoSpriteName = videoSpriteName;
		_surveySpriteName = surveySpriteName;
	}

	public bool IsSurvey { get; private set; }

	public void UpdateIconAndCheckForSurvey()
	{
		IsSurvey = App.Ads.NextVideo is Ads.BRIBEVELPickFu;
		if (_icon != null)
		{
			_icon.spriteName = IsSurvey ? _surveySpriteName : _videoSpriteName;
			return;
		}
		_surveyIcon.gameObject.SetActive(IsSurvey);
		_videoIcon.gameObject.SetActive(!IsSurvey);
	}

	/// A survey is used once: after a video the next one may be another kind.
	public void HandleVideoAdFinished()
	{
		UpdateIconAndCheckForSurvey();
	}
}
