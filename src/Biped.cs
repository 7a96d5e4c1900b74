using UnityEngine;
using System.Collections;

public class Biped : MonoBehaviour {
	
	public delegate void ObstacleHandler(Vector3 obstaclePosition, GameObject obstacle);
	public event ObstacleHandler OnObstacleEncountered;
	
	public float maxSpeed;
	
	private Vector3 desiredLocation, desiredNodePos;
	private bool isCalculatingPath, isMoving;
	private Vector3 facing;
	public bool usePathfinding, climbsObstacles;
	private ArrayList path = new ArrayList();
	private Vector3 nodePositionOffset;
	private Vector3 previouslyReachedNodePosition;
	private ArrayList problemNodes = new ArrayList();
	private bool stayTightlyOnPath;
	private bool isOnStraightAway, isEthereal;
	private bool isMovementAllowed;

	void Awake()
	{
		this.desiredLocation = this.transform.position;
		this.desiredLocation.y = 0;
		this.desiredNodePos.x = this.desiredNodePos.y = this.desiredNodePos.z = -1;
		
		Vector3 randomFacing = new Vector3(Random.value - 0.5f,0,Random.value - 0.5f);
		
		this.Facing = randomFacing.normalized;
	}	
	
	void Start() {
		this.RandomizePathFollowing();
		this.isMovementAllowed = true;
		this.path.Clear();
	}
	
	public bool IsEthereal {
		set { this.isEthereal = value; }
		get { return this.isEthereal; }
	}
	
	public bool IsMovementAllowed {
		set { this.isMovementAllowed = value; }
		get { return this.isMovementAllowed; }
	}
	
	private void RandomizePathFollowing() {
		// random node positions relative to the center
		if (this.usePathfinding) {
			this.nodePositionOffset.x = DefenseModeGlobals.Instance.Pathfinder.nodeSize*((Random.value - 0.5f) * 0.6f);
			this.nodePositionOffset.z = DefenseModeGlobals.Instance.Pathfinder.nodeSize*((Random.value - 0.5f) * 0.6f);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Defend) {
			this.isMoving = false;
			Vector3 adjustedLocation = this.transform.position;
			float originalHeight = this.transform.position.y;
			adjustedLocation.y = 0;
			Vector3 delta = this.desiredLocation - adjustedLocation;
			float arrivalTolerance = this.usePathfinding ? 0.4f : 0.1f;
			if (this.stayTightlyOnPath || !this.isOnStraightAway) arrivalTolerance = 0.01f;
			float arrivalToleranceSquared = arrivalTolerance * arrivalTolerance;
			
			// move towards our objective
			float deltaSquared = delta.sqrMagnitude;
			// last chance arrival...we don't need to do anything else if we arrived
			if (deltaSquared > arrivalToleranceSquared) {
				
				this.Facing = delta;
				
				// check the path state.  if we don't have a path, find one
				if (!this.usePathfinding) {
					if (this.path.Count != 1) {
						this.path.Clear();
						this.path.Add(new PathResultNode());
					}
					((PathResultNode)this.path[0]).position = this.desiredLocation;
				} else if (this.path.Count == 0 && !this.isCalculatingPath) {
					this.isCalculatingPath = true;
					DefenseModeGlobals.Instance.Pathfinder.CalcPath(adjustedLocation,this.desiredLocation,this.HandlePathCalculated,this.climbsObstacles);
				}
				
				// if we have a path, start following it
				if(this.path.Count > 0) {
					Vector3 targetNodePosition = ((PathResultNode)this.path[0]).position;
					
					// handle intermediate moving vs. straight away locking
					if (!this.isOnStraightAway) {
						// right now, we don't want to adjust our position within a node!
						nodePositionOffset.x = nodePositionOffset.z = 0;
					} else if (!this.stayTightlyOnPath && this.isOnStraightAway && nodePositionOffset.x == 0 && nodePositionOffset.y == 0) {
						// we change our position a little bit if it's a good chance
						// to do so (e.g., on a straight away)
						this.RandomizePathFollowing();
					}
					
					// add our current offset to the position, so we scoot around the map randomly 
					targetNodePosition.x += this.nodePositionOffset.x;
					targetNodePosition.y = 0;
					targetNodePosition.z += this.nodePositionOffset.z;
					
					delta = targetNodePosition - adjustedLocation;
					if (delta.sqrMagnitude <= arrivalToleranceSquared) {
						// we're there.  upgrade to the next node
						this.previouslyReachedNodePosition = ((PathResultNode)this.path[0]).position;
						if (this.stayTightlyOnPath) {
							this.stayTightlyOnPath = false;
						} else {
							// change up our position!
							this.RandomizePathFollowing();
						}
						this.path.RemoveAt(0);
						if (this.path.Count > 0) {
							this.isOnStraightAway = ((PathResultNode)this.path[0]).isStraight;
							targetNodePosition = ((PathResultNode)this.path[0]).position;
							// handle intermediate moving vs. straight away locking
							if (!this.isOnStraightAway) {
								// right now, we don't want to adjust our position within a node!
								nodePositionOffset.x = nodePositionOffset.z = 0;
							}
							// add our current offset to the position, so we scoot around the map randomly 
							targetNodePosition.x += this.nodePositionOffset.x;
							targetNodePosition.y = 0;
							targetNodePosition.z += this.nodePositionOffset.z;
							delta = targetNodePosition - adjustedLocation;
						}
					}
					
					this.Facing = delta;
					
					// guard from someone clearing the path in the above branches
					if(this.path.Count > 0) {
						
						// now we can calculate the correct distance and velocity
						float distance = delta.magnitude;
						Vector3 velocity = delta.normalized;
						
						Vector3 updatedLocation = adjustedLocation;
						float distanceToTravel = Mathf.Min (distance,Time.deltaTime * this.maxSpeed);
						updatedLocation.x += velocity.x * distanceToTravel;
						updatedLocation.z += velocity.z * distanceToTravel;
						updatedLocation.y = originalHeight;

						if (!this.IsEthereal) {
							// send out raycasts from the bottom of this character to the position the character will be in the next frame
							RaycastHit hitInfo;
							if (Physics.Raycast(new Vector3(this.transform.position.x,0,this.transform.position.z),velocity, out hitInfo, distanceToTravel + 0.2f, DefenseModeGlobals.LayerMaskObstacle)) {
								bool handled = false;
								PathNode hitNode = DefenseModeGlobals.Instance.Pathfinder.GetNodeAtPosition(hitInfo.collider.transform.position);
								if (hitNode != null && this.problemNodes.Contains(hitNode)) {
									handled = true;
								}
								
								bool isRetrying = false;
								if (!this.climbsObstacles && !handled) {
									if (this.nodePositionOffset.x != 0 || this.nodePositionOffset.z != 0) {
										// take away our weird scooter center node offset and try again, with an obstacle..
										// we'll add in where we previously were at the front so we continue around.
										this.nodePositionOffset.x = this.nodePositionOffset.z = 0;
										this.stayTightlyOnPath = true;
										this.path.Insert(0,new PathResultNode(this.previouslyReachedNodePosition));
										// we'll just cancel the move that we're about to do
										// and continue to move towards our previously reached
										// node.  This will ensure its still within the boundaries
										// of the grid (since it already was!)
										isRetrying = true;
									}
								}
								
								if (!isRetrying) {
									// ok, that didn't work, so let's fill up our mental block then
									if (!this.problemNodes.Contains(hitNode)) {
										this.problemNodes.Add(hitNode);
									}
								
									// we hit an obstacle. let everyone else know if they're interested
									if (this.OnObstacleEncountered != null) {
										NodeCollider nodeCollider = hitInfo.collider.gameObject.GetComponent(typeof(NodeCollider)) as NodeCollider;
										if (nodeCollider != null) {
											this.OnObstacleEncountered(updatedLocation,nodeCollider.Obstacle.gameObject);
										}
									}
								}
							} else {
								if (this.IsMovementAllowed) {
									this.transform.position = updatedLocation;
									this.isMoving = true;
								}
							}
						} else {
							if (this.IsMovementAllowed) {
								this.transform.position = updatedLocation;
								this.isMoving = true;
							}
						}
					}
				}
			}
		} else {
			this.problemNodes.Clear();
			this.path.Clear();
		}
	}
	
	private void HandlePathCalculated(ArrayList pathNodes) {
		this.isCalculatingPath = false;
		
		foreach(PathResultNode node in pathNodes) {
			this.path.Add(node);
		}
	}
	
	public bool IsMoving {
		get { return this.isMoving; }
	}
	
	public int NodesRemainingToGoal {
		get { return this.path == null ? 0 : this.path.Count; }
	}
	
	public Vector3 DesiredLocation {
		set {
			bool modified = this.desiredLocation.x != value.x || this.desiredLocation.z != value.z;
			if (modified) {
				// see how much this changed, and if it was a big change then clear out the current path...
				Vector3 delta = value - this.desiredLocation;
				this.desiredLocation = value;
				this.desiredLocation.y = 0;
				
				if (this.usePathfinding && delta.sqrMagnitude > DefenseModeGlobals.Instance.Pathfinder.nodeSizeSquared)
					this.path.Clear();
			}
		}
		get { return this.desiredLocation; }
	}
	
	public Vector3 Facing {
		set {
			Vector3 adjustedFacing = value;
			adjustedFacing.y = 0;
			if (adjustedFacing.sqrMagnitude > 0.001f) { 
				this.facing = adjustedFacing.normalized;
			}
		}
		get { return this.facing; }
	}
}
