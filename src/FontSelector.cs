using UnityEngine;

// Used to apply a font to GUIText objects that have dynamic language font changing.
public class FontSelector : MonoBehaviour
{
	public bool isLarge = false;
	
	private void Start()
	{		
		GetComponent<GUIText>().font = isLarge ? Globals.Instance.largeFont : Globals.Instance.smallFont;
	}
}
