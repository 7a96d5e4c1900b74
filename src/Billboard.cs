using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Billboard : MonoBehaviour
{
	// If true, the billboard will rotate to be normal to the direction to the camera.
	// If false, the billboard will remain where it is in world, only rotating
	// to face the camera.
	public bool continuous;
	public static Vector3 centeringOffset=Vector3.zero;

	// If true, the billboard will center itself in front of the camera.
	public bool centerInView;
	public bool useDesignedMesh;
	
	// The distance from the camera at which to center the object.	
	public float centeredDistanceFromCamera;
	public Texture2D texture;

	public void Start() {
		if ( !this.useDesignedMesh ) {
			bool animated = GetComponent(typeof(BillboardAnimationManager)) != null;
			PlaneBuilder.AttachPlaneMesh( this.gameObject, texture, animated );
		}

	}

	public void Update( ) {
		if ( Camera.main != null ) {
			if ( this.continuous ) {
				this.transform.LookAt( Camera.main.transform, new Vector3( 0, 1, 0 ) );
			}
			else {
				Vector3 look = Camera.main.transform.forward;
				if ( this.centerInView ) {
					this.transform.position = Camera.main.transform.position + look * this.centeredDistanceFromCamera;
					this.transform.position += Billboard.centeringOffset;
				}
				look *= -1;
				Vector3 newTarget = this.transform.position;
				newTarget += look;
				this.transform.LookAt( newTarget );
				this.enabled = false;
			}
		}
	}
}
