// Stand-in for the HSBColor helper: hue/saturation/brightness to a Color.
using UnityEngine;

public static class HSBColor
{
	// h 0..1 (0 red, 0.33 green, 0.66 blue), s 0..1; b is not clamped, so b > 1 gives channels past 1
	public static Color ConvertToColor(float h, float s, float b)
	{
		s = Mathf.Clamp01(s);
		float hh = (h - (float)System.Math.Floor(h)) * 6f;
		int sector = (int)hh % 6;
		float f = hh - (int)hh;
		float p = b * (1f - s);
		float q = b * (1f - s * f);
		float t = b * (1f - s * (1f - f));
		switch(sector)
		{
		case 0: return new Color(b, t, p, 1f);
		case 1: return new Color(q, b, p, 1f);
		case 2: return new Color(p, b, t, 1f);
		case 3: return new Color(p, q, b, 1f);
		case 4: return new Color(t, p, b, 1f);
		default: return new Color(b, p, q, 1f);
		}
	}
}
