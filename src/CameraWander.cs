/*
 * Moves the attached camera in x and y each frame by small Perlin-noise offsets, keeping it inside
 * a square from -7.5 to 7.5. Each axis has its own noise time, which starts at a random point and
 * advances at a fixed rate. Near an edge, that axis's time is pushed forward until the noise
 * points back inward.
 */
using UnityEngine;

public class CameraWander : MonoBehaviour {
	private const float perlinSpeed = 0.25f;
	
	private float xPerlinTime;
	private float yPerlinTime;
	private PerlinNoise perlinNoiseGenerator = new PerlinNoise();
	
	// Use this for initialization
	public void Start () {
		// Random starting points between 0 and 1300 give each run a different path.
		xPerlinTime = Random.value * 1300.0f;
		yPerlinTime = Random.value * 1300.0f;
	}
	
	// Update is called once per frame
	public void Update () {
		Vector3 nextPosition = GetComponent<Camera>().transform.position;
		
		// A noise sample becomes a per-frame step, scaled by 0.01 so the camera only drifts
		// slightly.
		float xOffset = (perlinNoiseGenerator.Function(xPerlinTime * 0.05f)) * 0.01f;
		float yOffset = (perlinNoiseGenerator.Function(yPerlinTime * 0.05f)) * 0.01f;
		
		// Past -7.4 the x noise time is advanced until the offset turns positive, so the camera
		// heads back toward the centre; the next three checks mirror this for the other edges.
		if (nextPosition.x < -7.4f) {
			while (xOffset <= 0.0f) {
				xPerlinTime += Time.deltaTime * perlinSpeed;
				xOffset = (perlinNoiseGenerator.Function(xPerlinTime * 0.05f)) * 0.01f;
			}
		}
		
		if (nextPosition.x > 7.4f) {
			while (xOffset >= 0.0f) {
				xPerlinTime += Time.deltaTime * perlinSpeed;
				xOffset = (perlinNoiseGenerator.Function(xPerlinTime * 0.05f)) * 0.01f;
			}
		}
		
		if (nextPosition.y < -7.4f) {
			while (yOffset <= 0.0f) {
				yPerlinTime += Time.deltaTime * perlinSpeed;
				yOffset = (perlinNoiseGenerator.Function(yPerlinTime * 0.05f)) * 0.01f;
			}
		}
		
		if (nextPosition.y > 7.4f) {
			while (yOffset >= 0.0f) {
				yPerlinTime += Time.deltaTime * perlinSpeed;
				yOffset = (perlinNoiseGenerator.Function(yPerlinTime * 0.05f)) * 0.01f;
			}
		}
		
		nextPosition.x += xOffset;
		nextPosition.y += yOffset;
		
		// The clamp at 7.5 is a hard limit, a little beyond the 7.4 point where steering begins.
		nextPosition.x = Mathf.Clamp(nextPosition.x, -7.5f, 7.5f);
		nextPosition.y = Mathf.Clamp(nextPosition.y, -7.5f, 7.5f);
		GetComponent<Camera>().transform.position = nextPosition;
		
		xPerlinTime += Time.deltaTime * perlinSpeed;
		yPerlinTime += Time.deltaTime * perlinSpeed;
	}
}
