/*
Ad Networks: 
Chartboost - "cb"
Flurry - "fl"
Heyzap - "hz"
TopPromo - "tp"
Global Interstitial - "any" 
*/

/*
Events:
Request - "r"
ImpressionStart - "i"
ImpressionFinished - "v"
NotAvailable - "f"
Clicked - "c"
Closed - "d"
RequestSuccess - "rs"
RequestFailed - "rf"
		
*/

public class AdsAnalytics
{
	//Intersitial Providers

	public static readonly string kInterstitialProviderChartboost = "chartboost";
	public static readonly string kInterstitialProviderFlurry = "flurry";
	public static readonly string kIntersticialProviderTopPromo = "toppromo";
	public static readonly string kIntersticialProviderHeyzap = "heyzap";
	/// <summary>
	/// Has the same value as kVideoProviderAppLovin, so ProviderCode maps it to "al".
	/// </summary>
	public static readonly string kIntersticialProviderAppLovin = "applovin";
	/// <summary>
	/// No ProviderCode branch matches this value, nor googleads or unity, so these providers reach
	/// Analytics with a null code.
	/// </summary>
	public static readonly string kIntersticialProviderInMobi = "inmobi";
	public static readonly string kInterstitialProviderGlobal = "global";
	public static readonly string kInterstitialProviderGoogleAds = "googleads";

	//Banner Providers

	public static readonly string kBannerProviderIAds = "iads";
	public static readonly string kBannerProviderAdMob = "admob";
	public static readonly string kBannerProviderTopPromo = "toppromo";
	public static readonly string kBannerProviderGoogleAds = "googleads";

	//Video Providers
	public static readonly string kVideoProviderAppLovin = "applovin";
	public static readonly string kVideoProviderVungle = "vungle";
	public static readonly string kVideoProviderAdColony = "adcolony";
	public static readonly string kVideoProviderUnity = "unity";
	public static readonly string kVideoProviderChartboost = "chartboost";


	/// <summary>
	/// The enum values are not sent directly; the code methods below turn each one into a one- or
	/// two-letter string.
	/// </summary>
	public enum AdEventBanEnum
	{
		AdEventBanRequest,
		AdEventBanImpression,
		AdEventBanNotAvailable,
		AdEventBanClicked,
		AdEventBanClosed,
	}


	public enum AdEventIntEnum
	{
		AdEventIntRequest,
		AdEventIntImpression,
		AdEventIntNotAvailable,
		AdEventIntClicked,
		AdEventIntClosed
	}


	public enum AdEventVideoEnum
	{
		AdEventVideoRequest,
		AdEventVideoImpression,
		AdEventVideoImpressionFinished,
		AdEventVideoNotAvailable,
		AdEventVideoRequestSucess,
		AdEventVideoRequestFailed,
		AdEventVideoClicked,
		AdEventVideoClosed
	}

	/// <summary>
	/// Compares against the provider constants in order and returns the first match, so providers
	/// sharing a string share a code: "chartboost" gives "cb" for both interstitial and video, and
	/// "toppromo" gives "tp". Any other string returns null. The provider must not be null, because
	/// Equals is called on it.
	/// </summary>
	public static string ProviderCode(string provider)
	{
		if (provider.Equals(kInterstitialProviderChartboost))
		{
			return "cb";
		}
		else if (provider.Equals(kInterstitialProviderFlurry))
		{
			return "fl";
		}
		else if (provider.Equals(kIntersticialProviderHeyzap))
		{
			return "hz";
		}
		else if (provider.Equals(kIntersticialProviderTopPromo))
		{
			return "tp";
		}
		else if (provider.Equals(kBannerProviderAdMob))
		{
			return "am";
		}
		else if (provider.Equals(kBannerProviderIAds))
		{
			return "ia";
		}
		else if (provider.Equals(kBannerProviderTopPromo))
		{
			return "tp";
		}
		else if (provider.Equals(kVideoProviderAdColony))
		{
			return "ac";
		}
		else if (provider.Equals(kVideoProviderAppLovin))
		{
			return "al";
		}
		else if (provider.Equals(kVideoProviderVungle))
		{
			return "vu";
		}
		else if (provider.Equals(kVideoProviderChartboost))
		{
			return "cb";
		}
		else if (provider.Equals(kInterstitialProviderGlobal))
		{
			return "any";
		}

		return null;
	}

	/// <summary>
	/// Returns "u" for values outside the enum, such as an integer cast to AdEventIntEnum.
	/// </summary>
	public static string EventCode(AdEventIntEnum adEvent)
	{
		switch (adEvent)
		{
			case AdEventIntEnum.AdEventIntRequest:
				return "r";
				
			case AdEventIntEnum.AdEventIntImpression:
				return "i";
				
			case AdEventIntEnum.AdEventIntNotAvailable:
				return "f";
				
			case AdEventIntEnum.AdEventIntClicked:
				return "c";
				
			case AdEventIntEnum.AdEventIntClosed:
				return "d";
		}
		
		return "u";
	}

	/// <summary>
	/// Uses the same letters as the interstitial codes, so only the separate Analytics method keeps
	/// banner and interstitial events apart.
	/// </summary>
	public static string BannerEventCode(AdEventBanEnum adEvent)
	{
		switch (adEvent)
		{
			case AdEventBanEnum.AdEventBanRequest:
				return "r";
				
			case AdEventBanEnum.AdEventBanImpression:
				return "i";
				
			case AdEventBanEnum.AdEventBanNotAvailable:
				return "f";
				
			case AdEventBanEnum.AdEventBanClicked:
				return "c";
				
			case AdEventBanEnum.AdEventBanClosed:
				return "d";
		}
		
		return "u";
	}

	/// <summary>
	/// Video adds "v" for a finished impression and "rs"/"rf" for request outcomes; any value not
	/// listed gives "u".
	/// </summary>
	public static string VideoEventCode(AdEventVideoEnum adEvent)
	{
		switch (adEvent)
		{
			case AdEventVideoEnum.AdEventVideoRequest:
				return "r";
				
			case AdEventVideoEnum.AdEventVideoImpression:
				return "i";

		case AdEventVideoEnum.AdEventVideoImpressionFinished:
				return "v";
				
		case AdEventVideoEnum.AdEventVideoRequestSucess:
				return "rs";
				
			case AdEventVideoEnum.AdEventVideoRequestFailed:
				return "rf";
				
			case AdEventVideoEnum.AdEventVideoNotAvailable:
				return "f";
				
			case AdEventVideoEnum.AdEventVideoClicked:
				return "c";
				
			case AdEventVideoEnum.AdEventVideoClosed:
				return "d";
		}
		
		return "u";
	}

	/// <summary>
	/// Each Track method converts the provider name to its short code before forwarding; an
	/// unrecognised provider forwards null.
	/// </summary>
	public static void TrackBannerAdEvent(AdEventBanEnum adEvent, string location, string provider)
	{
		string providerCode = ProviderCode(provider);
		Analytics.TrackBannerAdEvent(adEvent, location, providerCode);
	}

	/// <summary>
	/// The location is passed through unchanged; only the provider is shortened.
	/// </summary>
	public static void TrackInterstitialAdEvent(AdEventIntEnum adEvent, string location, string provider)
	{
		string providerCode = ProviderCode(provider);


		Analytics.TrackInterstitialAdEvent(adEvent, location, providerCode);

	}

	/// <summary>
	/// Video events carry no location, unlike banner and interstitial events.
	/// </summary>
	public static void TrackVideoAdEvent(AdEventVideoEnum adEvent, string provider)
	{
		string providerCode = ProviderCode(provider);

		Analytics.TrackVideoAdEvent(adEvent, providerCode);
	}
}
