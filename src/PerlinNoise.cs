/*
 * Smooth 1-D gradient noise in [-1, 1]. Each whole number gets a fixed pseudo-random slope, never
 * near zero, and the value between two whole numbers blends the two slopes with a quintic fade, so
 * the noise is 0 at whole numbers and changes sign within every few units. The slopes come from a
 * fixed hash, so every instance gives the same values for the same input.
 */
using System;

public class PerlinNoise
{
	public float Function(float x)
	{
		float floor = (float)Math.Floor(x);
		int i = (int)floor;
		float t = x - floor;
		float fade = t * t * t * (t * (t * 6f - 15f) + 10f);
		float a = Gradient(i) * t;
		float b = Gradient(i + 1) * (t - 1f);
		// Two slopes of at most 1 give at most 0.5 in between, so doubling fills [-1, 1].
		float value = 2f * (a + (b - a) * fade);
		return Math.Max(-1f, Math.Min(1f, value));
	}

	private static float Gradient(int i)
	{
		uint h = unchecked((uint)i * 0x27d4eb2dU);
		h ^= h >> 15;
		h = unchecked(h * 0x85ebca6bU);
		h ^= h >> 13;
		float magnitude = 0.3f + 0.7f * ((h >> 8) & 0xffff) / 65535f;
		return (h & 1) == 0 ? magnitude : -magnitude;
	}
}
