using System.Collections;
using UnityEngine;

public class Bomb : MonoBehaviour {
	public GameObject explosionPrefab;
	public float blastRadius;
	public int maxDamage;
	
	private bool isDragging;
	private MeshRenderer meshRenderer;
	private Vector3 recentPlacementPoint;
	private Vector3 preDragPosition;
	private bool hasBeenDeducted;
	private bool hasExploded;
	private float blastRadiusSquared;
	
	// Use this for initialization
	void Start () {
		meshRenderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		
		blastRadiusSquared = blastRadius * blastRadius;
	}
	
	// Update is called once per frame
	void Update () {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
			if (isDragging) {
				RaycastHit hit = new RaycastHit();
				if(Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0)), out hit, Mathf.Infinity, DefenseModeGlobals.LayerMaskGround)) {
					Vector3 placementPoint = new Vector3(DefenseModeGlobals.Instance.RoundToNode(hit.point.x), 0.1f, DefenseModeGlobals.Instance.RoundToNode(hit.point.z));
					UpdatePosition(placementPoint);
				}
			}
		}
		
		if (Input.GetMouseButtonDown(0) &&
			!DefenseModeGlobals.Instance.isMolotovLit &&
			Time.time - DefenseModeGlobals.Instance.PreviousMolotovThrownTime > 2f) {
			// This is to workaround the fact that bombs are still reacting to GUI presses
			// (e.g. pressing the Options button at night time will cause Toby's bombs
			// to detonate).
			RaycastHit hit = new RaycastHit();
			if (Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0)), out hit, Mathf.Infinity, DefenseModeGlobals.LayerMaskBomb) && hit.collider != null && hit.collider.gameObject == gameObject) {
				Globals.Instance.bombSelected = true;
				OnMouseDown();
			}
		}
	}
	
	public void OnDisable() {
		if (DefenseModeGlobals.Instance != null) {
			DefenseModeGlobals.Instance.UnregisterBomb(this);
		}
	}

	public void OnMouseDown() {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
			// Drag this bomb to a new spot
			if (!DefenseModeGlobals.Instance.PrepareGUI.IsDragging) {
				DefenseModeGlobals.Instance.PrepareGUI.BeginBombPlacement(gameObject);
			}
			Globals.Instance.bombSelected = false;
		} else {
			// Blow this bomb up
			if (hasExploded || DefenseModeGlobals.Instance.isMolotovLit) {
				return;
			}
			DefenseModeGlobals.Instance.UnregisterBomb(this);
			DefenseModeGlobals.Instance.ShakeCamera();
			hasExploded = true;
			
			GameObject explosion = Instantiate(explosionPrefab) as GameObject;
			explosion.transform.position = new Vector3(transform.position.x, 1.3f, transform.position.z);
			
			Globals.Instance.PlayBombExplodeClip();
			
			// Blow up the zombies
			foreach (Zombie zombie in DefenseModeGlobals.Instance.Zombies) {
				Vector3 distance = zombie.transform.position - transform.position;
				distance.y = 0;
				if (distance.sqrMagnitude <= blastRadiusSquared) {
					RaycastHit blastRayHit = new RaycastHit();
					Vector3 start = zombie.transform.position;
					start.y = zombie.targetHeight; // Raycast to zombie's target height
					Vector3 delta = start - transform.position;
					float distanceToZombie = delta.magnitude;
					delta = delta.normalized;
					Ray blastRay = new Ray(transform.position, delta);
					if (!Physics.Raycast(blastRay, out blastRayHit, distanceToZombie, DefenseModeGlobals.LayerMaskObstacle)) {
						zombie.TakeDamage(1000);
						Globals.Instance.ScoreManager.HandleZombieBlownUp();
					}
				}
			}
			
			ArrayList humans = new ArrayList();
			foreach (GameObject human in DefenseModeGlobals.Instance.Humans) {
				humans.Add(human);
			}
			
			// Blow up the humans
			foreach (GameObject humanGameObject in humans) {
				Vector3 distance = humanGameObject.transform.position - transform.position;
				distance.y = 0;
				if (distance.sqrMagnitude <= blastRadiusSquared) {
					RaycastHit blastRayHit = new RaycastHit();
					Vector3 start = humanGameObject.transform.position;
					start.y = 0.8f; // Raycast to Human's target height
					Vector3 delta = start - transform.position;
					float distanceToHuman = delta.magnitude;
					delta = delta.normalized;
					Ray blastRay = new Ray(transform.position, delta);
					if (!Physics.Raycast(blastRay, out blastRayHit, distanceToHuman, DefenseModeGlobals.LayerMaskObstacle)) {
						Human human = (Human)humanGameObject.GetComponent(typeof(Human));
						human.TakeDamage(1000);
					}
				}
			}
			// Destroy this bomb a little bit later so we can let the collision detection check know that the bomb is about to go away (for when the zombie dies)
			Destroy(gameObject, 0.1f);
		}
	}
	
	private bool UpdatePosition(Vector3 placementPoint) {
		bool isValid = false;
		Vector3 overlay = placementPoint;
		overlay.y = 0;
		if (Physics.CheckCapsule(new Vector3(placementPoint.x, 0, placementPoint.z), new Vector3(placementPoint.x, 20, placementPoint.z), 0.25f, DefenseModeGlobals.LayerMaskObstacle | DefenseModeGlobals.LayerMaskVoid)) {
			DefenseModeGlobals.Instance.ShowInvalidObstacleGUI(overlay);
			if (meshRenderer != null) {
				meshRenderer.enabled = false;
			}
		} else {
			DefenseModeGlobals.Instance.ShowValidObstacleGUI(overlay);
			if (meshRenderer != null) {
				meshRenderer.enabled = true;
			}
			transform.position = placementPoint;
			isValid = true;
		}
		recentPlacementPoint = placementPoint;
		return isValid;
	}
	
	public bool IsDragging {
		get {
			return isDragging;
		}
		set {
			if (value && Globals.Instance.CurrentGameMode != Globals.GameMode.Prepare) { // Force abort drag if it's not the prepare phase anymore
				value = false;
			}
			if (isDragging != value) {
				if (value) {
					preDragPosition = transform.position;
					gameObject.layer = 0; // set layer to Default so it doesn't get in the way of raycasts beign put down
				} else {
					if (UpdatePosition(recentPlacementPoint)) {
						if (!hasBeenDeducted) {
							Globals.Instance.NumBombsToPlace--;
							hasBeenDeducted = true;
						}
						DefenseModeGlobals.Instance.RegisterBomb(this);
					} else if (preDragPosition.x <= -900) { // This bomb was just prefabbed, delete it
						Destroy(gameObject);
					} else if (!UpdatePosition(preDragPosition)) { // This bomb used to be on the map, it's got no place to go, delete it. (This shouldn't happen unless the player modded their clock time)
						Destroy(gameObject);
					}
					gameObject.layer = DefenseModeGlobals.LayerBomb; // set layer back to Bomb so when it explodes it doesn't explode it
				}
				isDragging = value;
			}
		}
	}
	
	public bool HasBeenDeducted {
		get {
			return hasBeenDeducted;
		}
		set {
			hasBeenDeducted = value;
		}
	}
}
