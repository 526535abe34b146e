using UnityEngine;

/// <summary>
/// Builds colours from alpha, hue, saturation and brightness, in the model in which .NET's
/// System.Drawing.Color reads a colour back (GetHue, GetSaturation, GetBrightness): brightness lies
/// half way between the strongest and the weakest channel, so saturation 1 with brightness 0.5
/// gives the pure hue, brightness 0 black and brightness 1 white.
/// </summary>
public class HSBColorModel {

	/// <summary>
	/// Alpha runs from 0 to 255, hue in degrees round the colour wheel from red (0) over green (120)
	/// and blue (240), saturation and brightness from 0 to 1.
	/// </summary>
	public static Color FromAhsb(int alpha, float hue, float saturation, float brightness) {
		// How far the channels spread either side of the brightness.
		float spread = saturation * Mathf.Min(brightness, 1 - brightness);
		return new Color(Channel(0, hue, spread, brightness), Channel(8, hue, spread, brightness), Channel(4, hue, spread, brightness), alpha / 255f);
	}

	/// <summary>
	/// One channel, its place on the wheel given in twelfths: red 0, green 8, blue 4.
	/// </summary>
	static float Channel(float place, float hue, float spread, float brightness) {
		float k = Mathf.Repeat(place + hue / 30, 12);
		return brightness - spread * Mathf.Max(-1, Mathf.Min(Mathf.Min(k - 3, 9 - k), 1));
	}
}
