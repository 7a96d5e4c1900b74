/*
 * Lets the player drag an item from an inventory panel onto a survivor. Pressing inside an
 * original panel's screen rect clones the panel, and the clone follows the mouse. On release the
 * clone, not the original, handles the drop. It either arms the survivor nearest the cursor with a
 * weapon or feeds that survivor a found item, then destroys itself. The original keeps a reference
 * to its clone in draggingItemPanel, and the clone points back through originatingItemPanel.
 */
using UnityEngine;

public class ItemPanel : MonoBehaviour
{
    // Properties
    public int visualIndex;

    /// <summary>
    /// Changed only through IsDragging on the original panel. While it is true, Update moves the
    /// clone to the cursor every frame.
    /// </summary>
    bool isDragging = false;

    // Used by the dragging copy to point back to its original.
    ItemPanel draggingItemPanel;
    ItemPanel originatingItemPanel;

    /// <summary>
    /// Set only on the clone when the drag starts, looked up from the original's visualIndex. The
    /// original never assigns it.
    /// </summary>
    Weapon weapon;

    /// <summary>
    /// Makes the drop handling run once, because the clone lives on for 0.1 s of frames in which
    /// the button is still up.
    /// </summary>
    bool scheduledForDeath;

    public void Start()
    {
        scheduledForDeath = false;
    }

    public void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Clones never start a drag of their own; only an original panel can spawn a dragging
            // copy.
            if (originatingItemPanel == null)
            {
                Rect buttonRect = GetComponent<GUITexture>().GetScreenRect();
                // Presses at or above 255 scaled pixels from the bottom of the screen are ignored.
                // The nested checks below then require the cursor to lie inside the panel's rect,
                // edges included.
                if (Input.mousePosition.y < 255 * Globals.Instance.ScreenHeightFactor)
                {
                    if (Input.mousePosition.x >= buttonRect.xMin)
                    {
                        if (Input.mousePosition.y >= buttonRect.yMin)
                        {
                            if (Input.mousePosition.x <= buttonRect.xMax)
                            {
                                if (Input.mousePosition.y <= buttonRect.yMax)
                                {
                                    IsDragging = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Every panel clears its drag flag on release. Only a clone that has not yet been
        // scheduled goes on to resolve the drop.
        if (!Input.GetMouseButton(0))
        {
            IsDragging = false;

            if (originatingItemPanel != null && !scheduledForDeath)
            {
                scheduledForDeath = true;

                // Clamping to the screen means a release outside the window is measured from the
                // nearest point on the screen edge.
                Vector3 pos = Input.mousePosition;
                pos.x = Mathf.Clamp(pos.x, 0, Screen.width);
                pos.y = Mathf.Clamp(pos.y, 0, Screen.height);

                // Searches within 50 pixels of the clamped point. A null result means the drop hit
                // no survivor, and the clone is just discarded.
                ArmableSurvivor survivor = ArmSurvivorsGUI.Instance.GetSurvivorNearScreenPoint(pos, 50);
                if (survivor != null)
                {
                    // Regular weapons become the survivor's weapon. Found items are consumed by
                    // name, removed from the found items, and followed by a mojo refresh.
                    if (!weapon.isFoundItem)
                    {
                        survivor.Weapon = weapon;
                        ArmSurvivorsGUI.Instance.HandleWeaponAssignmentChanged();
                    }
                    else
                    {
                        // Found items are matched on their exact display name. A name that differs
                        // by even one character falls through to the error branch.
                        if (weapon.weaponName == "Righteous Beef Jerky")
                        {
                            survivor.AcceptBeefJerky();
                            ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
                        }
                        else if (weapon.weaponName == "Rich, sensual, dark...chocolate")
                        {
                            survivor.AcceptChocolate();
                            ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
                        }
                        else if (weapon.weaponName == "A pack of cigarettes")
                        {
                            survivor.AcceptCigarettes();
                            ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
                        }
                        else if (weapon.weaponName == "A Ridiculously Stimulating Energy Drink")
                        {
                            survivor.AcceptEnergyDrink();
                            ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
                        }
                        else if (weapon.weaponName == "Fabulous hair care products")
                        {
                            survivor.AcceptHairCare();
                            ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
                        }
                        else if (weapon.weaponName == "A Generic Cola")
                        {
                            survivor.AcceptSoda();
                            ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
                        }
                        else if (weapon.weaponName == "A medley of healthy vegetables")
                        {
                            survivor.AcceptVeggies();
                            ArmSurvivorsGUI.Instance.RemoveFoundItem(weapon);
                        }
                        else
                        {
                            Debug.LogError("Failed to resolve weapon name");
                        }
                        // Runs even when no name matched, so the GUI refreshes after every
                        // found-item drop on a survivor.
                        ArmSurvivorsGUI.Instance.HandleMojoChanged();
                    }
                }

                // The clone is destroyed whether or not it landed on a survivor; the original
                // panel stays.
                Destroy(gameObject, 0.1f);
            }
        }

        // True only on the original panel, so it is the original that repositions its clone.
        if (isDragging)
        {
            PlaceDraggingImage();
        }
    }

    /// <summary>
    /// Moves the clone to the cursor. The clamped screen position is converted to viewport
    /// coordinates in the 0–1 range, so (400, 300) on an 800×600 screen becomes x 0.5, y 0.5.
    /// </summary>
    void PlaceDraggingImage()
    {
        Vector3 pos = Input.mousePosition;
        pos.x = Mathf.Clamp(pos.x, 0, Screen.width);
        pos.y = Mathf.Clamp(pos.y, 0, Screen.height);
        pos.z = 4;

        // Assumes orthographic camera.
        pos = Camera.main.ScreenToViewportPoint(pos);
        draggingItemPanel.transform.position = pos;
    }

    public bool IsDragging 
    { 
        get 
        {
            return isDragging;
        }
    
        set
        {
            // Only a real change of state does anything, so setting true twice never makes a
            // second clone.
            if (value != isDragging)
            {
                isDragging = value;

                if (isDragging)
                {
                    // The clone copies this panel's look; its back-reference marks it as a clone
                    // for its own Update.
                    draggingItemPanel = Instantiate(this) as ItemPanel;
                    draggingItemPanel.originatingItemPanel = this;
                    draggingItemPanel.weapon = ArmSurvivorsGUI.Instance.GetWeaponByVisibleIndex(visualIndex);

                    // Positioned at once so the clone never appears at the original's spot for a
                    // frame.
                    PlaceDraggingImage();
                }
            }
        }
    }
}
