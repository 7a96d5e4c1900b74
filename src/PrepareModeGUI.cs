/*
 * Runs a simple prepare-phase toolbar with immediate-mode GUI and places obstacles on a grid by
 * mouse click. OnGUI moves a small state machine between Default, PickObstacle and PlaceObstacle.
 * The first toolbar button opens a centered picker window, whose buttons choose an obstacle kind
 * and enter PlaceObstacle, and a Finish button returns to Default. While in PlaceObstacle, Update
 * raycasts each left click onto the ground layer, snaps the hit through RoundToNode and spawns the
 * chosen prefab only where no obstacle already stands.
 */
using UnityEngine;

public class PrepareModeGUI : MonoBehaviour {
    public enum GuiMode {
        Default, PickObstacle, PlaceObstacle
    }

    public enum ObstaclePlacementMode {
        Sandbags, BarbedWire, Bomb
    }

    /// <summary>
    /// Size of the picker window; Start centers a rect of this size on the screen, so at 1024x768
    /// it sits at x 437, y 309.
    /// </summary>
    private const float pickObstacleWindowWidth = 150f; // points
    private const float pickObstacleWindowHeight = 150f; // points

    public Texture placeObstaclesButtonTexture;
    public Texture equipButtonTexture;
    public Texture cancelButtonTexture;
    public Texture endPrepareButtonTexture;

    public GameObject sandbagsPrefab;
    public GameObject bombPrefab;
    public GameObject spongecakePrefab;

    private GUIContent placeObstaclesButtonContent;
    private GUIContent equipButtonContent;
    private GUIContent endPrepareButtonContent;

    private Rect pickObstacleWindowRect;
    private GuiMode guiMode;
    private ObstaclePlacementMode obstaclePlacementMode;

    void Start() {
        this.placeObstaclesButtonContent = new GUIContent(placeObstaclesButtonTexture);
        this.equipButtonContent = new GUIContent(equipButtonTexture);
        this.endPrepareButtonContent = new GUIContent(endPrepareButtonTexture);

        this.guiMode = GuiMode.Default;
        this.pickObstacleWindowRect = new Rect(
                (float)Screen.width/2f - pickObstacleWindowWidth/2f,
                (float)Screen.height/2f - pickObstacleWindowHeight/2f,
                pickObstacleWindowWidth, pickObstacleWindowHeight);
    }

    void Update() {
        // Clicks are only acted on in PlaceObstacle mode; the mouse position is divided by the
        // screen size to get viewport coordinates in 0..1 for the ray.
        if (this.guiMode == GuiMode.PlaceObstacle && Input.GetMouseButtonDown(0)) {
            RaycastHit hit = new RaycastHit();
            bool isHit = Physics.Raycast(
                    Camera.main.ViewportPointToRay(
                        new Vector3(
                            Input.mousePosition.x/Screen.width, 
                            Input.mousePosition.y/Screen.height, 0f)), 
                    out hit, Mathf.Infinity, DefenseModeGlobals.LayerMaskGround);
            if (isHit) {
                // The hit is snapped on X and Z while Y is fixed at 2.5; a vertical capsule of
                // radius 2 from height 0 to 20 is then tested against the obstacle layer, so
                // nothing is spawned where an obstacle already stands.
                Vector3 point = new Vector3(RoundToNode(hit.point.x), 2.5f, RoundToNode(hit.point.z));
                bool isColliding = Physics.CheckCapsule(
                            new Vector3(point.x, 0f, point.z),
                            new Vector3(point.x, 20f, point.z), 2f,
                            DefenseModeGlobals.LayerMaskObstacle);
                if (!isColliding) {
                    if (this.obstaclePlacementMode == ObstaclePlacementMode.Sandbags) {
                        Instantiate(this.sandbagsPrefab, point, Quaternion.identity);
                    } else if (this.obstaclePlacementMode == ObstaclePlacementMode.Bomb) {
                        Instantiate(this.bombPrefab, point, Quaternion.identity);
                    } else if (this.obstaclePlacementMode == ObstaclePlacementMode.Sandbags) {
                        Instantiate(this.spongecakePrefab, point, Quaternion.identity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rounds val to the nearest multiple of half the pathfinder node size. The double modulo keeps
    /// mod in [0, half) even for negative val, since C# % keeps the sign of the dividend. With
    /// nodeSize 4 (half 2): 5.3 gives mod 1.3, not below 1, so it rounds up to 6; -0.7 also gives
    /// mod 1.3 and rounds up to 0; 4.9 gives mod 0.9 and rounds down to 4.
    /// </summary>
    private float RoundToNode(float val) {
        float nodeSize = DefenseModeGlobals.Instance.Pathfinder.nodeSize;
        float halfNodeSize = nodeSize/2f;
        float retVal = val;
        float mod = (val % halfNodeSize + halfNodeSize) % halfNodeSize;
        if (mod < halfNodeSize/2f) {
            retVal = val - mod;
        } else {
            retVal = val + (halfNodeSize - mod);
        }
        return retVal;
    }

    void OnGUI() {
        // Any mode other than Default flags the GUI as active in the shared defense-mode globals.
        if (this.guiMode != GuiMode.Default) {
            DefenseModeGlobals.Instance.IsGuiActive = true;
        }
        if (this.guiMode == GuiMode.Default || this.guiMode == GuiMode.PlaceObstacle) {
            if (GUI.Button(new Rect(6, 6, 32, 32), this.placeObstaclesButtonContent)) {
                this.guiMode = GuiMode.PickObstacle;
            }
            GUI.Button(new Rect(44, 6, 32, 32), this.equipButtonContent);
            if (GUI.Button(new Rect(82, 6, 32, 32), this.endPrepareButtonContent)) {
                Globals.Instance.EndCurrentGameMode();
            }
        }
        else if (this.guiMode == GuiMode.PickObstacle) {
            // GUI.Window returns the possibly dragged rect, which is stored so the window keeps
            // its position across frames; ProcessSelectObstacleWindow draws its contents.
            this.pickObstacleWindowRect = GUI.Window(0,
                pickObstacleWindowRect, ProcessSelectObstacleWindow, "Pick Obstacle");
        }

        if (this.guiMode == GuiMode.PlaceObstacle) {
            if (GUI.Button(new Rect((float)Screen.width/2 - 16, (float)(Screen.height - 36), 32, 32),
                    "Finish")) {
                this.guiMode = GuiMode.Default;
            }
        }
    }

    /// <summary>
    /// Window callback: each pick sets the placement kind and switches to PlaceObstacle, so the
    /// picker is no longer drawn on the next OnGUI pass; Cancel returns to Default without changing
    /// the kind.
    /// </summary>
    private void ProcessSelectObstacleWindow(int id) {
        if (GUI.Button(new Rect(4, 22, 64, 64), "SB")) {
            this.obstaclePlacementMode = ObstaclePlacementMode.Sandbags;
            this.guiMode = GuiMode.PlaceObstacle;
        }
        if (GUI.Button(new Rect(74, 22, 64, 64), "BW")) {
            this.obstaclePlacementMode = ObstaclePlacementMode.BarbedWire;
            this.guiMode = GuiMode.PlaceObstacle;
        }
        if (GUI.Button(new Rect(59, 114, 32, 32), "Cancel")) {
            this.guiMode = GuiMode.Default;
        }
    }

    public void BeginObstaclePlacement(GameObject obstacle) {
    }
}
