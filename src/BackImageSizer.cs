using UnityEngine;

public class BackImageSizer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<GUITexture>().transform.position=new Vector3(0,0,GetComponent<GUITexture>().transform.position.z);
		GetComponent<GUITexture>().transform.localScale=Vector3.zero;
		GetComponent<GUITexture>().pixelInset=new Rect(0,0,Screen.width,Screen.height);
		
	}
	
	// Update is called once per frame
	void Update () {
	}
}
