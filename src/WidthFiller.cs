/*
 * Sizes the attached GUITexture to the screen, either stretched to cover it or filling its width
 * at the texture's aspect ratio, and keeps the device awake. When controlScene is set, Update
 * fades the texture's alpha up to 1, then back down to 0, and then loads the Globals scene.
 */
using UnityEngine;

public class WidthFiller : MonoBehaviour 
{
	public bool controlScene;
	public bool ignoreAspect;
	
	/// <summary>
	/// The texture starts fully transparent grey, and only the alpha is animated.
	/// </summary>
	private Color fadeColor = new Color(0.5f, 0.5f, 0.5f, 0f);
	private bool isFadingIn = true;
	private float fadeSpeed;
	
	
	void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		if (ignoreAspect)
		{
			// Offsetting the inset by half its size and placing the transform at (0.5, 0.5)
			// centres the texture. Here it covers the whole screen whatever the texture's aspect.
			this.GetComponent<GUITexture>().pixelInset = new Rect(Screen.width * -0.5f, Screen.height * -0.5f, Screen.width, Screen.height);	
			this.transform.position = new Vector3(0.5f, 0.5f, this.transform.position.z);
		}
		else
		{
			// Dynamically fill a screen's width with a GUI texture, and then center the GUI texture
			float ratio = (float)this.GetComponent<GUITexture>().texture.height / (float)this.GetComponent<GUITexture>().texture.width;
			// For example, a 1024x512 texture on a 1280-wide screen gives a ratio of 0.5 and a
			// height of 640.
			float newHeight = Screen.width * ratio;
			
			this.GetComponent<GUITexture>().pixelInset = new Rect(Screen.width * -0.5f, newHeight * -0.5f, Screen.width, newHeight);
			this.transform.position = new Vector3(0.5f, 0.5f, this.transform.position.z);
		}
		
		if (controlScene)
		{
			GetComponent<GUITexture>().color = fadeColor;
		}
    }


    void Update()
    {
        if (controlScene)
        {
            if (isFadingIn)
            {
                // With a one-second smoothing time, SmoothDamp only approaches the target, so the
                // 0.99 threshold ends the fade-in. Resetting fadeSpeed makes the fade-out start
                // from rest.
                fadeColor.a = Mathf.SmoothDamp(fadeColor.a, 1f, ref fadeSpeed, 1f);
                if (fadeColor.a > 0.99f)
                {
                    isFadingIn = false;
                    fadeSpeed = 0f;
                }
            }
            else
            {
                fadeColor.a = Mathf.SmoothDamp(fadeColor.a, 0f, ref fadeSpeed, 1f);
                // The 0.01 threshold ends the fade-out in the same way, since alpha never reaches
                // exactly 0.
                if (fadeColor.a < 0.01f)
                {
                    Application.LoadLevel("Globals");
                }
            }
            GetComponent<GUITexture>().color = fadeColor;
        }
    }
}
