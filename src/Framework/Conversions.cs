/// Unit conversions for what the HUD shows.
public static class Conversions
{
	public const float MetersToFeet = 3.28084f;
}
