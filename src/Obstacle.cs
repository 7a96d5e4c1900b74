/*
 * Runs a placeable obstacle: dragging it onto the grid in Prepare mode, picking its texture from
 * neighboring obstacles, and taking damage until it destroys itself. Each obstacle owns a separate
 * node collider object whose NodeCollider points back here, and clicks and neighbor searches go
 * through that collider. OnMouseDown hands the object to PrepareGUI to begin placement. While
 * IsDragging is true, Update snaps the cursor's ground hit to a node and UpdatePosition checks
 * that spot. Ending the drag commits the last point tried, or else returns or destroys the
 * obstacle. Each successful first placement counts against NumSandbagsToPlace.
 */
using System;
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    /// <summary>
    /// Not serialized, so it starts at zero unless other code sets it. At zero, the first positive
    /// damage destroys the obstacle.
    /// </summary>
    [NonSerialized]
    public int hitPoints;

    public Texture2D crossTex;
    public Texture2D northeastCornerTex;
    public Texture2D northeastTex;
    public Texture2D northeastTeeTex;
    public Texture2D northwestCornerTex;
    public Texture2D northwestTex;
    public Texture2D northwestTeeTex;
    public Texture2D orphanTex;
    public Texture2D southeastCornerTex;
    public Texture2D southeastTeeTex;
    public Texture2D southwestCornerTex;
    public Texture2D southwestTeeTex;

    /// <summary>
    /// Indexed by a 4-bit NeighborId mask, and Start fills all 16 entries. Neighbors on the left
    /// and front give mask 3, which selects the southwest corner texture.
    /// </summary>
    Texture2D[] neighborTextures = new Texture2D[16];

    /// <summary>
    /// The separate collider object for this obstacle; it moves with the obstacle and is destroyed
    /// with it.
    /// </summary>
    GameObject nodeCollider;

    bool isDragging;
    Vector3 preDragPosition;
    /// <summary>
    /// The last point UpdatePosition tried, valid or not. Releasing a drag tries it again.
    /// </summary>
    Vector3 recentPlacementPoint;

    MeshRenderer meshRenderer;

    /// <summary>
    /// Set by a neighbor's Orient. Update re-orients on the next Prepare-mode frame in which this
    /// obstacle is not being dragged.
    /// </summary>
    bool isOrientationDirty;
    /// <summary>
    /// Ensures NumSandbagsToPlace is lowered only the first time this obstacle is successfully
    /// placed.
    /// </summary>
    bool hasBeenDeducted;
    MeshFilter meshFilter;
    bool hasAppeared;

    public delegate void ObstacleDestroyedHandler(Obstacle destroyed);

    /// <summary>
    /// Raised once hitPoints reach zero or below, just before the obstacle destroys itself.
    /// </summary>
    public event ObstacleDestroyedHandler OnObstacleDestroyed;

    public void Start()
    {
        meshRenderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;

        neighborTextures[0] = orphanTex;
        neighborTextures[15] = crossTex;
        neighborTextures[(int) NeighborId.Left] = northwestTex;
        neighborTextures[(int) NeighborId.Right] = northwestTex;
        neighborTextures[(int) NeighborId.Left|(int) NeighborId.Right] = northwestTex;
        neighborTextures[(int) NeighborId.Front] = northeastTex;
        neighborTextures[(int) NeighborId.Back] = northeastTex;
        neighborTextures[(int) NeighborId.Front|(int) NeighborId.Back] = northeastTex;
        neighborTextures[(int) NeighborId.Left|(int) NeighborId.Front] = southwestCornerTex;
        neighborTextures[(int) NeighborId.Left|(int) NeighborId.Back] = southeastCornerTex;
        neighborTextures[(int) NeighborId.Front|(int) NeighborId.Right] = northwestCornerTex;
        neighborTextures[(int) NeighborId.Right|(int) NeighborId.Back] = northeastCornerTex;
        neighborTextures[(int) NeighborId.Left|(int) NeighborId.Front|(int) NeighborId.Back] = southeastTeeTex;
        neighborTextures[(int) NeighborId.Front|(int) NeighborId.Right|(int) NeighborId.Back] = northwestTeeTex;
        neighborTextures[(int) NeighborId.Left|(int) NeighborId.Front|(int) NeighborId.Right] = southwestTeeTex;
        neighborTextures[(int) NeighborId.Left|(int) NeighborId.Right|(int) NeighborId.Back] = northeastTeeTex;
    }

    /// <summary>
    /// Bit flags combined into the neighborTextures index. Orient treats Front as +z and Back as
    /// −z.
    /// </summary>
    private enum NeighborId
    {
        Left = 1,
        Front = 2,
        Right = 4,
        Back = 8
    }

    public void Orient()
    {
        Obstacle left = null;
        Obstacle right = null;
        Obstacle up = null;
        Obstacle down = null;

        // Collects obstacle-layer colliders within 0.75 node sizes. Every such collider is
        // expected to carry a NodeCollider whose Obstacle has been set.
        Collider[] hitColliders = Physics.OverlapSphere (transform.position, DefenseModeGlobals.Instance.Pathfinder.nodeSize * 0.75f, DefenseModeGlobals.LayerMaskObstacle);
        foreach (Collider collide in hitColliders)
        {
            if (collide.gameObject != gameObject)
            {
                NodeCollider nodeCollider = collide.gameObject.GetComponent (typeof(NodeCollider)) as NodeCollider;
                Obstacle neighbor = nodeCollider.Obstacle;

                // A 0.25 dead zone on each axis keeps an obstacle in the same column or row from
                // counting as a side neighbor. A neighbor offset on both axes sets one x side and
                // one z side, and a later hit in the same direction replaces an earlier one.
                if (neighbor != this)
                {
                    if (neighbor.transform.position.x < transform.position.x - 0.25f)
                    {
                        left = neighbor;
                    }
                    else if (neighbor.transform.position.x > transform.position.x + 0.25f)
                    {
                        right = neighbor;
                    }

                    if (neighbor.transform.position.z < transform.position.z - 0.25f)
                    {
                        down = neighbor;
                    }
                    else if (neighbor.transform.position.z > transform.position.z + 0.25f)
                    {
                        up = neighbor;
                    }
                }
            }
        }

        int id = 0;
        if (left != null)
        {
            id |= (int) NeighborId.Left;
        }
        if (right != null)
        {
            id |= (int) NeighborId.Right;
        }
        if (up != null)
        {
            id |= (int) NeighborId.Front;
        }
        if (down != null)
        {
            id |= (int) NeighborId.Back;
        }

        // Neighbors only on the right and back give 4|8 = 12, which selects the northeast corner
        // texture.
        GetComponent<Renderer>().material.SetTexture("_MainTex", neighborTextures[id]);

        // Neighbors are flagged instead of oriented here, so each one refreshes its texture in its
        // own next Update rather than through recursion.
        if (down != null)
        {
            down.isOrientationDirty = true;
        }
        if (up != null)
        {
            up.isOrientationDirty = true;
        }
        if (right != null)
        {
            right.isOrientationDirty = true;
        }
        if (left != null)
        {
            left.isOrientationDirty = true;
        }
    }

    // Update is called once per frame
    public void Update()
    {
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare)
        {
            if (isDragging)
            {
                RaycastHit raycastHit = new RaycastHit(); 
                // The mouse position becomes viewport coordinates and is cast only against the
                // ground layer. With no hit, the obstacle stays where it is this frame.
                if (Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0)), out raycastHit, float.PositiveInfinity, DefenseModeGlobals.LayerMaskGround))
                {
                    // x and z snap to the nearest node, and y is fixed at 0.3.
                    Vector3 placementPoint = new Vector3(DefenseModeGlobals.Instance.RoundToNode(raycastHit.point.x),
                                                         0.3F,
                                                         DefenseModeGlobals.Instance.RoundToNode(raycastHit.point.z));
                    UpdatePosition(placementPoint);
                }
            }
            else
            {
                if (isOrientationDirty)
                {
                    Orient();
                    isOrientationDirty = false;
                }
            }
        }
    }

    public void TakeDamage(int damage)
    {
        // At zero or below, handlers are called before DestroyIncludingTools runs.
        hitPoints -= damage;

        if (hitPoints <= 0)
        {
            if (OnObstacleDestroyed != null)
            {
                OnObstacleDestroyed(this);
            }
            DestroyIncludingTools();
        }
    }

    public void OnMouseDown()
    {
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare)
        {
            // Ignored while PrepareGUI is already dragging something, so only one obstacle is
            // placed at a time.
            if (!DefenseModeGlobals.Instance.PrepareGUI.IsDragging)
            {
                // This button is draggable!
                DefenseModeGlobals.Instance.PrepareGUI.BeginObstaclePlacement(gameObject);
            }
        }
    }

    private bool UpdatePosition(Vector3 placementPoint)
    {
        return UpdatePosition(placementPoint, false);
    }

    /// <summary>
    /// force skips the blocking checks; it is used to put the obstacle back at its pre-drag spot.
    /// </summary>
    private bool UpdatePosition(Vector3 placementPoint, bool force)
    {
        bool updated = false;

        Vector3 guiPlacement = placementPoint;
        guiPlacement.y = 0;

        bool isPlacementBlocked = false;
        if (!force)
        {
            // Each check is a vertical capsule from y 0 to 20 at the point. It uses radius 0.25
            // against other obstacles, 0.6 against the void layer and 0.51 against humans, and the
            // first check that hits skips the rest.
            if (Physics.CheckCapsule(new Vector3(placementPoint.x, 0, placementPoint.z), new Vector3(placementPoint.x, 20, placementPoint.z), 0.25f, DefenseModeGlobals.LayerMaskObstacle))
            {
                isPlacementBlocked = true;
            }

            if (!isPlacementBlocked && Physics.CheckCapsule(new Vector3(placementPoint.x, 0, placementPoint.z), new Vector3(placementPoint.x, 20, placementPoint.z), 0.6f, DefenseModeGlobals.LayerMaskVoid))
            {
                isPlacementBlocked = true;
            }

            if (!isPlacementBlocked && Physics.CheckCapsule(new Vector3(placementPoint.x, 0, placementPoint.z), new Vector3(placementPoint.x, 20, placementPoint.z), 0.51f, DefenseModeGlobals.LayerMaskHuman))
            {
                isPlacementBlocked = true;
            }
        }

        // A blocked point hides the mesh and leaves the obstacle at its last valid spot; only the
        // invalid marker moves.
        if (isPlacementBlocked)
        {
            DefenseModeGlobals.Instance.ShowInvalidObstacleGUI(guiPlacement);
            if (meshRenderer != null)
            {
                meshRenderer.enabled = false;
            }
        }
        else
        {
            DefenseModeGlobals.Instance.ShowValidObstacleGUI(guiPlacement);

            if (meshRenderer != null)
            {
                meshRenderer.enabled = true;
            }

            // The node collider follows the obstacle, so clicks and neighbor searches find it at
            // the new spot.
            transform.position = placementPoint;
            nodeCollider.transform.position = transform.position;
            updated = true;
        }

        // Stored even when blocked, so releasing over an invalid spot fails and takes the restore
        // path.
        recentPlacementPoint = placementPoint;

        return updated;
    }

    public void LateUpdate()
    {
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare)
        {
            if (isDragging)
            {
                // Re-syncs the node collider after all Update calls of the frame have run.
                nodeCollider.transform.position = transform.position;
            }
        }
    }

    public GameObject NodeCollider
    {
        get
        {
            return nodeCollider;
        }
        set
        {
            nodeCollider = value;
        }
    }

    public bool IsDragging
    {
        get
        {
            return isDragging;
        }
        set
        {
            // Dragging can only begin in Prepare mode. A request outside it becomes false, which
            // also ends a drag already in progress.
            if (value && Globals.Instance.CurrentGameMode != Globals.GameMode.Prepare)
            {
                value = false;
            }

            if (isDragging != value)
            {
                if (value)
                {
                    preDragPosition = transform.position;
                    // The Default layer keeps the node collider out of obstacle-layer queries
                    // while dragging, so neither this obstacle's own capsule check nor a
                    // neighbor's Orient finds it.
                    nodeCollider.layer = 0; // Default layer
                }
                else
                {
                    // Release commits the last tried point. On success the texture and neighbors
                    // update, the obstacle is registered, and pathfinding is marked dirty.
                    if (UpdatePosition(recentPlacementPoint))
                    {
                        Orient();
                        if (!hasBeenDeducted)
                        {
                            Globals.Instance.NumSandbagsToPlace--;
                        }
                        hasBeenDeducted = true;
                        DefenseModeGlobals.Instance.RegisterObstacle(this);
                        DefenseModeGlobals.Instance.DirtyAStar();
                    }
                    else
                    {
                        // When the drop fails, an obstacle whose pre-drag x is at or below −900 is
                        // destroyed. Any other obstacle is forced back to where the drag began.
                        if (preDragPosition.x <= -900)
                        {
                            DestroyIncludingTools();
                        }
                        else
                        {
                            if (!UpdatePosition(preDragPosition, true))
                            {
                                DestroyIncludingTools();
                            }
                        }
                    }

                    // Restored on every release path, so obstacle-layer queries find the collider
                    // again.
                    nodeCollider.layer = DefenseModeGlobals.LayerObstacle;
                }

                isDragging = value;
            }
        }
    }

    public bool HasBeenDeducted
    {
        get
        {
            return hasBeenDeducted;
        }
        set
        {
            hasBeenDeducted = value;
        }
    }

    /// <summary>
    /// Destroys both the obstacle and its node collider and marks the pathfinder's nodes dirty.
    /// Unregistering happens only in Prepare or Defend mode.
    /// </summary>
    public void DestroyIncludingTools()
    {
        Destroy(gameObject);
        Destroy(nodeCollider);
        DefenseModeGlobals.Instance.Pathfinder.DirtyNodes();

        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare || Globals.Instance.CurrentGameMode == Globals.GameMode.Defend)
        {
            DefenseModeGlobals.Instance.UnregisterObstacle(this);
        }
    }
}
