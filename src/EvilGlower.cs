/*
 * Makes an object flicker and pulse: each frame, its alpha follows Perlin noise and its uniform
 * scale follows a sine wave.
 */
using UnityEngine;
using System;

public class EvilGlower : MonoBehaviour
{
    float alphaPerlinTime;
	PerlinNoise perlinNoiseGenerator = new PerlinNoise();

    Color color = new Color(1, 1, 1, 0);
    Vector3 scale = new Vector3(0.2f, 0.2f, 0.2f);

    public void Start()
    {
        // A random start time of up to 1300 keeps instances out of step.
        alphaPerlinTime = UnityEngine.Random.value * 1300;
    }

    public void Update()
    {
        float rawAlpha = Mathf.Clamp(perlinNoiseGenerator.Function(alphaPerlinTime * 0.05f), -1, 1);
        // Noise in -1..1 is mapped to 0..1 and then clamped to 0.4..1, so the glow never drops
        // below 40% opacity.
        color.a = Mathf.Clamp((rawAlpha + 1) / 2, 0.4f, 1.0f);
        gameObject.GetComponent<Renderer>().material.color = color;
        alphaPerlinTime += Time.deltaTime * 4;

        // The value |sin t| × 0.3 spans 0..0.3. Clamping it gives 0.2..0.3, so the scale rests at
        // 0.2 for part of each cycle.
        scale.x = scale.y = scale.z = Mathf.Clamp(Mathf.Abs(Mathf.Sin(Time.time) * 0.3f), 0.2f, 0.3f);
        gameObject.transform.localScale = scale;
    }
}
