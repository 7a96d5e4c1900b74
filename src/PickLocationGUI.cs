/*
 * Lets the player pick a play location by tapping a map object, and on screens 480 pixels wide or
 * narrower first runs a timed camera sweep, then lets the map be dragged. Start decides once
 * whether the screen is scrollable and places the camera. Update then either drives the sweep or
 * handles touches. The sweep and finger drags both pass a pixel offset to HandleDragDelta, which
 * measures from beginDragCameraPos, so each offset is absolute from where the drag began rather
 * than added up frame by frame. A release near where the press began counts as a tap and is
 * raycast to find the chosen object.
 */
using UnityEngine;
using System.Collections;

public class PickLocationGUI : MonoBehaviour
{
    public GUIText headerText;
    public Texture2D frenchMapImage;
    private Vector3 beginDragPos;
    private Vector3 beginDragCameraPos;
    private bool hasScrolled;
    private System.Collections.ArrayList environments;
    private float startTime;
    private float introTime = 3.0f;
    private bool isScrollable;
    private bool hasFinishedIntro;

    public void Awake()
    {
    }
    
    /// <summary>
    /// If the touch was on an environment, return its name. Otherwise, return null.
    /// </summary>
    /// <returns></returns>
    private string GetSelectedEnvironment()
    {
        string retval = null;

        // Check for environment that has been clicked.
        Ray inputRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(inputRay, out hit, 1000.0f, 1 << 16))
        {
            if (hit.collider != null)
            {
                retval = hit.collider.gameObject.name;
            }
        }

        return retval;
    }

    public void Start()
    {
        // Swap out the world map for the local language, if available.
        if (Globals.Instance.Localization.language == SystemLanguage.French)
        {
            // This writes into the shared material, so every renderer using that material shows
            // the swapped texture.
            GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", frenchMapImage);
        }

        if (Screen.width <= 480)
        {
            // For small screens, we need to scroll because the game doesn't fit in the screen.
            isScrollable = true;
            beginDragPos.x = beginDragPos.y = 0;
            // The camera position at this moment is the fixed origin that every frame of the intro
            // sweep is offset from.
            beginDragCameraPos = Camera.main.transform.position;

            // We have an "intro animation with the camera wheeling around the world. To time this, grab the start time.
            startTime = Time.time;
        }
        else
        {
            isScrollable = false;
            Camera.main.orthographicSize = 1.0f;

            // Example: 1024x768 gives 1.33 and takes the shifted position; 1136x640 gives 1.78 and
            // is centered.
            if ((float)Screen.width / Screen.height < 1.49f)
            {
                // Odd aspect ratio like iPhone 4S or iPod Touch (3:2 instead of 16:9)
                Camera.main.transform.position = new Vector3(-0.15f, 10, 0); // Account for the fact that the globe with languages (bottom right in the 1.78-size view) is shifted to avoid the iPhone round corners where the top right (which is empty except for the globe) would otherwise be
            }
            else
            {
                // The game fits fine (maybe a bit big on tablets, but fine nonetheless). Just need everything centered.
                Camera.main.transform.position = new Vector3(0, 10, 0);
            }

            // This was just needed during the intro.
            GameObject.Find("/Sun180").SetActive(false);
        }
    }

    public void Update()
    {
        bool scrolling = false;

        // Are we in the middle of an intro animation?
        if (isScrollable && (Time.time <= startTime + introTime))
        {
            scrolling = true;

            // If they just clicked, bring us up to speed (so they can drag etc).
            if (Input.GetMouseButtonDown(0) && Input.mousePosition.y < Screen.height - 32)
            {
                beginDragPos.x = Input.mousePosition.x;
                beginDragPos.y = Input.mousePosition.y;
                beginDragCameraPos = Camera.main.transform.position;

                // End the intro scroll.
                introTime = 0;
            }
            else
            {            
                // We'll use this to make the scrolling slow at the start and end.
                float rampFactor = (Time.time - startTime) / (introTime);

                // Initial drag vector
                Vector3 dragDirection = new Vector3(1, 0, 0);
                
                // Figure out this frame's direction; rotation is from 0 to 360 degrees (speed will be applied later).
                Quaternion rotation = Quaternion.Euler(0, 0, 360 * rampFactor);
                dragDirection = rotation * dragDirection;

                // Which way we're moving, faster during the middle of the animation
                float speed = 500.0f * (0.5f - Mathf.Abs(rampFactor - 0.5f));

                // All we need is delta movement, regardless of actual input points
                HandleDragDelta(new Vector2(dragDirection.x * speed, dragDirection.y * speed));
            }
        }
        else if (!hasFinishedIntro)
        {
            // This only happens at the end of the initial button held down; don't scroll after this.
            if (!Input.GetMouseButton(0))
            {
                // This also makes sure we don't scroll, since our mouse down starting point will be at -1, and won't count.
                beginDragPos.x = -1;
            }

            hasFinishedIntro = true;
        }

        if (!scrolling)
        {
            // The header shows only on scrollable screens, only after the sweep and only while
            // help is hidden.
            headerText.enabled = ((null == Globals.Instance) || !Globals.Instance.IsHelpVisible) && isScrollable;

            if ((null == Globals.Instance) || !Globals.Instance.IsHelpVisible)
            {
                // Check for touch to start a drag movement
                if (isScrollable)
                {
                    if (Input.GetMouseButtonDown(0) && Input.mousePosition.y < Screen.height - 32)
                    {
                        // Save coordinates to calculate drag distance - only if there's a touch and if it stays down
                        beginDragPos.x = Input.mousePosition.x;
                        beginDragPos.y = Input.mousePosition.y;
                        beginDragCameraPos = Camera.main.transform.position;
                    }
                }

                // End the drag - no matter where it was released, in case they let go past the end
                if (Input.GetMouseButtonUp(0))
                {
                    // This makes quick dragging around not select a location when they release
                    if (!isScrollable || (Mathf.Abs(beginDragPos.x - Input.mousePosition.x) < 30.0f && Mathf.Abs(beginDragPos.y - Input.mousePosition.y) < 30.0f))
                    {
                        string name;
                        if ((name = GetSelectedEnvironment()) != null)
                        {
                            // The name is stored before the mode is ended, so it is already set
                            // when EndCurrentGameMode runs.
                            Globals.Instance.SelectedEnvironmentName = name;
                            Globals.Instance.EndCurrentGameMode();
                        }
                    }

                    // A value of -1 marks that no drag is in progress, and the x >= 0 test below
                    // stops following the pointer until the next press.
                    beginDragPos.x = beginDragPos.y = beginDragPos.z = -1f;
                }

                // Handle dragging the game field around
                if (isScrollable && beginDragPos.x >= 0.0f)
                {
                    Vector2 dragDelta = new Vector2(Input.mousePosition.x - beginDragPos.x, Input.mousePosition.y - beginDragPos.y);
                    HandleDragDelta(dragDelta);
                }
            }
        }
    }

    /// <summary>
    /// Dragging across the full screen width moves the camera 1.5 units in x, and across the full
    /// height 1 unit in z. The camera moves opposite to the finger, so the map follows it.
    /// </summary>
    private void HandleDragDelta(Vector2 dragDelta)
    {
        Vector3 targetCameraPos = beginDragCameraPos;
        targetCameraPos.x -= (dragDelta.x * 1.5f) / Screen.width;
        targetCameraPos.z -= dragDelta.y / Screen.height;

        // Keep us within the map
        targetCameraPos.x = Mathf.Clamp(targetCameraPos.x, -0.72f, 0.72f);
        // Example: from x 0, a 300 px drag left on a 480-wide screen gives 0.94, which is clamped
        // to 0.72.
        targetCameraPos.z = Mathf.Clamp(targetCameraPos.z, -0.50f, 0.56f);

        // Move the camera and redraw the screen
        Camera.main.transform.position = targetCameraPos;
    }
}
