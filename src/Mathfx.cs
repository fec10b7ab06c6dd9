using System;
using UnityEngine;

/// <summary>
/// Interpolations with the signature of Mathf.Lerp, so they can be handed to a Positionator.
/// </summary>
public static class Mathfx {
	/// <summary>
	/// Straight line from start to end; value is clamped to 0..1.
	/// </summary>
	public static float Lerp(float start, float end, float value) {
		return Mathf.Lerp(start, end, value);
	}
	
	/// <summary>
	/// Overshoots the end, swings back and settles exactly on it at value 1.
	/// </summary>
	public static float Berp(float start, float end, float value) {
		value = Clamp01(value);
		float eased = 1f - (float)(Math.Cos(value * Math.PI * 2.5) * Math.Pow(1f - value, 3));
		return start + (end - start) * eased;
	}
	
	private static float Clamp01(float value) {
		return Math.Max(0f, Math.Min(1f, value));
	}
}
