/*
 * Calls PrepareGUI.HandleDeleteDragTarget while a held press lies over this object's GUITexture.
 * On non-Mac deployments, Update does the hit test itself against the screen rect taken in Start.
 */
using UnityEngine;

public class DeleteDragTarget : MonoBehaviour
{
	private Rect rect;
	
    public void Start ()
    {
		rect = GetComponent<GUITexture>().GetScreenRect();
    }
	
    public void Update()
    {
		if (Globals.Instance.deployment != Globals.DeploymentType.Mac && Input.GetMouseButton(0))
		{
			float x = Input.mousePosition.x;
			if (x >= rect.xMin)
			{
				float y = Input.mousePosition.y;
				if (y >= rect.yMin)
				{
					if (x <= rect.xMax)
					{
						if (y <= rect.yMax)
						{
							OnMouseOver();		
						}
					}
				}				
			}
		}   
    }
	
	public void OnMouseOver()
	{
		DefenseModeGlobals.Instance.PrepareGUI.HandleDeleteDragTarget();
	}
}
