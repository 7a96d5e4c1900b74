/*
 * Shows a single button that loads the Defense scene.
 */
using UnityEngine;

public class EquipGUI : MonoBehaviour
{
    public void OnGUI()
    {
        if (GUI.Button(new Rect(6,6,128,128), "Finish Equip"))
        {
            Application.LoadLevel("Defense");
        }
    }
}
