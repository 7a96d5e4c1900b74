/*
 * A cake lure that the player drags onto grid nodes during the Prepare mode. While it is dragged,
 * Update snaps it to the node under the pointer. Dropping it either spends one cake from the
 * global count and registers it, puts it back where it was, or destroys it. Damage taken during
 * the night removes it.
 */
using UnityEngine;

public class Spongecake : MonoBehaviour {
	public int hitPoints = 0;
	private bool isDragging;
	private MeshRenderer meshRenderer;
	private Vector3 recentPlacementPoint;
	private Vector3 preDragPosition;
	private bool hasBeenDeducted;
	private bool hasBeenEaten;

	private void Start() {
		meshRenderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
	}

	private void Update() {
		if(Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && isDragging) {
			RaycastHit hit = new RaycastHit();
			// This ray hits only the ground. The hit point is rounded to a grid node and
			// lifted to a height of 0.1.
			if (Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3((Input.mousePosition.x / Screen.width), (Input.mousePosition.y / Screen.height), 0)), out hit, float.PositiveInfinity, DefenseModeGlobals.LayerMaskGround)) {
				Vector3 placementPoint = new Vector3(DefenseModeGlobals.Instance.RoundToNode(hit.point.x), 0.1f, DefenseModeGlobals.Instance.RoundToNode(hit.point.z));
				UpdatePosition(placementPoint);
			}
		}

		if (Input.GetMouseButtonDown(0)) {
			RaycastHit hit = new RaycastHit();		
			// This ray hits only the sponge cake layer, the layer a cake returns to after a drop. While it is
			// being dragged the cake sits on layer 0, so this ray cannot pick it again.
			if (Physics.Raycast (Camera.main.ViewportPointToRay (new Vector3 ((Input.mousePosition.x / Screen.width), (Input.mousePosition.y / Screen.height), 0)), out hit, float.PositiveInfinity, DefenseModeGlobals.LayerMaskSpongecake) && 
				hit.collider != null && hit.collider.gameObject == gameObject && !Globals.Instance.bombSelected) {
				OnMouseDown ();
			}
		}
	}

	public void OnMouseDown() {

		if(Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare && !DefenseModeGlobals.Instance.PrepareGUI.IsDragging) {
			DefenseModeGlobals.Instance.PrepareGUI.BeginSpongecakePlacement(gameObject);
		}
	}
	
	/// <summary>
	/// A position is rejected if z is negative, if it is not a valid node, or if a vertical capsule
	/// from height 0 to 20 with radius 0.25 touches layer 9 or 13. A rejected spot hides the mesh
	/// and leaves the cake where it is. The point is recorded either way, and the drop uses the
	/// last one recorded.
	/// </summary>
	private bool UpdatePosition(Vector3 placementPoint) {
		bool valid = false;
		Vector3 gridPos = placementPoint;
		gridPos.y = 0;
		
		if (placementPoint.z < 0 || !DefenseModeGlobals.Instance.IsValidNodePos(placementPoint) ||
		    Physics.CheckCapsule(new Vector3(placementPoint.x, 0, placementPoint.z), new Vector3(placementPoint.x, 20, placementPoint.z), 0.25f, DefenseModeGlobals.LayerMaskObstacle | DefenseModeGlobals.LayerMaskVoid)) {
			DefenseModeGlobals.Instance.ShowInvalidObstacleGUI(gridPos);

			if (meshRenderer != null) {
				meshRenderer.enabled = false;
			}
		} else {
			DefenseModeGlobals.Instance.ShowValidObstacleGUI(gridPos);

			if (meshRenderer != null) {
				meshRenderer.enabled = true;
			}

			transform.position = placementPoint;
			valid = true;
		}
		
		recentPlacementPoint = placementPoint;

		return valid;
	}

	public bool IsDragging {
		get { return isDragging; }
		set {
			// Dragging can only start in Prepare. Outside that mode a request to start is turned
			// into a request to stop.
			if(value && Globals.Instance.CurrentGameMode != Globals.GameMode.Prepare) {
				value = false;
			}
				
			if(isDragging != value) {
				if(value) {
					preDragPosition = gameObject.transform.position;
					gameObject.layer = 0;
				} else {
					if (UpdatePosition(recentPlacementPoint)) {

						// The flag makes sure the global cake count drops only once, however many
						// times the cake is moved.
						if (!HasBeenDeducted) {
							Globals.Instance.NumSpongecakesToPlace--;
							HasBeenDeducted = true;
						}

						DefenseModeGlobals.Instance.RegisterSpongecake(this);
					} else if(preDragPosition.x <= -900) {
						Destroy(gameObject);
					} else if(!UpdatePosition(preDragPosition)) {
						Destroy(gameObject);
					}
					
					gameObject.layer = DefenseModeGlobals.LayerSpongecake;
				}

				isDragging = value;
			}
		}
	}

	public bool HasBeenDeducted {
		get { return hasBeenDeducted; }
		set { hasBeenDeducted = value; }
	}

	/// <summary>
	/// Hit points are clamped at 0, and reaching 0 unregisters the cake and destroys it after 0.1
	/// s. Example: 5 hit points and 7 damage give 0. Because the default is 0, any hit on a cake
	/// that was never given hit points removes it.
	/// </summary>
	public void TakeDamage(int damage) {
		hitPoints -= damage;

		if(hitPoints < 0) {
			hitPoints = 0;
		}

		if(hitPoints == 0) {
			DefenseModeGlobals.Instance.UnregisterSpongecake(this);
			GameObject.Destroy(gameObject, 0.1f);
		}
	}
}
