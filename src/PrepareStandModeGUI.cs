/*
 * Drives the prepare phase: it lays out the HUD for normal or wide screens, shows how many
 * sandbags, bombs and spongecakes are left to place, tracks the item being dragged and ends the
 * game mode when Done is pressed. Other components call the Begin and End placement methods, and
 * each obstacle, bomb or spongecake Begin or End toggles the objects tagged PrepareModeDragging.
 * IsDragging, built from the dragged-item fields, hides the panel background and the Done button.
 * Pressing Done stores a future frame in endPrepModeCycle, and Update ends the mode once that
 * frame is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrepareStandModeGUI : MonoBehaviour {
    public enum GuiMode {
        Default, PickObstacle, PlaceObstacle
    }

    public enum ObstaclePlacementMode {
        Sandbags, BarbedWire, Spongecake
    }

    private const float pickObstacleWindowWidth = 150f; // points
    private const float pickObstacleWindowHeight = 150f; // points

    public Texture placeObstaclesButtonTexture;
    public Texture endPrepareButtonTexture;

    public GameObject sandbagsPrefab;
    public GameObject nodeCollider;
    public GameObject validObstacle;
    public GameObject invalidObstacle;

    public GUIText numSandbagsText;
    public GUIText numBombsText;
    public GUIText numSpongecakesText;

    public Texture2D uiBkg;

    private GameObject obstacleBeingDragged;
    private GameObject bombBeingDragged;
    private GameObject spongecakeBeingDragged;
    private GameObject humanBeingDragged;

    /// <summary>
    /// Frame number at which Update ends the prepare mode; 0 means no end is pending.
    /// </summary>
    private int endPrepModeCycle;
    private Rect doneButtonRect;
    private string doneText = string.Empty;
    private GameObject scoreTextObject;
    private GameObject panelBkg;

    private GuiMode guiMode;
    private ObstaclePlacementMode obstaclePlacementMode;
    private GameObject hints;
    /// <summary>
    /// Objects tagged PrepareModeDragging, collected once in Start and shown only while an
    /// obstacle, bomb or spongecake drag is in progress.
    /// </summary>
    private ArrayList prepareModeDraggingObjects = new ArrayList();
    private bool isWideLayout;

    void Start() {
        this.hints = GameObject.Find("Hints");
        this.panelBkg = GameObject.Find("UIPanelBkg");
        // Hints are shown only while no night has been survived.
        if (Globals.Instance.NightsSurvived > 0) {
            this.hints.SetActive(false);
        }
        this.scoreTextObject = GameObject.Find("ScoreText");
        // The score text is handed to the score manager but kept hidden until Done is pressed.
        Globals.Instance.ScoreManager.Output = scoreTextObject.GetComponent<GUIText>();
        this.scoreTextObject.SetActive(false);

        // Aspect ratios above 1.6 (1920x1080 is about 1.78) use the wide layout; others size the
        // Done button from a 1024x768 reference, so at 1024x768 it is 94 by 54 points at x 918, y
        // 15.36.
        float screenRatio = (float)Screen.width/(float)Screen.height;
        if (screenRatio > 1.6f) {
            StartCoroutine(this.SetupWideLayout());
        } else {
            float doneButtonWidth = 94f * ((float)Screen.width/1024f);
            this.doneButtonRect = new Rect(Screen.width - doneButtonWidth - 12f, 0.02f * Screen.height, doneButtonWidth, 54f * ((float)Screen.height/768f));
        }

        this.guiMode = GuiMode.Default;

        GameObject[] modeObjects = GameObject.FindGameObjectsWithTag("PrepareModeDragging");
        foreach (GameObject obj in modeObjects) {
            this.prepareModeDraggingObjects.Add(obj);
        }

        // Nothing is dragged yet, so this call only deactivates the dragging objects.
        this.EndObstaclePlacement();
    }

    /// <summary>
    /// Coroutine that moves HUD items, positioned in viewport coordinates, into a left-hand column,
    /// moves the camera and passes the camera shift to Billboard. Until it sets isWideLayout at its
    /// end, Update still treats the layout as narrow and doneButtonRect keeps its default value.
    /// </summary>
    private IEnumerator SetupWideLayout() {
        this.hints.transform.position = new Vector3(0.07f, -0.15f, 0);
        Vector3 newCamPos = new Vector3(30.5f, 23.27f, -7.7f);
        Vector3 diff = Camera.main.transform.position - newCamPos;
        Camera.main.transform.position = newCamPos;
        Billboard.centeringOffset = diff;
        GameObject.Find("SandbagsPlacementDragSource").transform.position = new Vector3(0.05f, 0.8f);
        GameObject.Find("NumSandbagsText").transform.position = new Vector3(0.1f, 0.81f);

        GameObject.Find("SpongecakePlacementDragSource").transform.position = new Vector3(0.05f, 0.65f);
        GameObject.Find("NumSpongecakesText").transform.position = new Vector3(0.1f, 0.66f);

        GameObject.Find("BombGUI/BombPlacementDragSource").transform.position = new Vector3(0.05f, 0.5f);
        GameObject.Find("BombGUI/NumBombsText").transform.position = new Vector3(0.1f, 0.51f);
        GameObject.Find("BombGUI/BurnButton").transform.position = new Vector3(0.05f, 0.35f);
        GameObject.Find("NumMolotovsText").transform.position = new Vector3(0.1f, 0.38f);
        GameObject.Find("BombGUI/HelpButton").transform.position = new Vector3(0.1f, 0.2f);
        this.scoreTextObject.transform.position = new Vector3(0.04f, 0.1f);

        this.panelBkg.SetActive(false);

        GameObject bkg = null;
        // Polls once per frame until an object named Background exists; the coroutine waits here
        // for as long as it is absent.
        while (bkg == null) {
            yield return new WaitForEndOfFrame();
            bkg = GameObject.Find("Background");
        }

        // The Done button runs from x 6 to 6 points short of the screen X of this world point, and
        // is 96 points tall on screens taller than 768 pixels, else 48.
        Vector3 screenBkgMin = Camera.main.WorldToScreenPoint(new Vector3(-31.7908f, -43.63544f, 33.26846f));
        this.doneButtonRect = new Rect(6, 20, screenBkgMin.x - 12, Screen.height > 768 ? 96 : 48);
        this.isWideLayout = true;
    }

    void Update() {
        // The panel background is shown only in the narrow layout, with no drag in progress and no
        // lit molotov.
        this.panelBkg.SetActive(!this.isWideLayout && !this.IsDragging && !DefenseModeGlobals.Instance.isMolotovLit);

        // Fires on the first frame at or after the scheduled one while still in Prepare mode;
        // resetting the field to 0 keeps it from firing again. In the narrow layout the panel is
        // moved and stretched fivefold on X before the mode ends.
        if (this.endPrepModeCycle > 0 && Time.frameCount >= this.endPrepModeCycle
                && Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
            this.endPrepModeCycle = 0;
            if (!this.isWideLayout) {
                panelBkg.transform.position = new Vector3(10.03495f, 8.291079f, 3.902866f);
                panelBkg.transform.localScale = new Vector3(5f, 1f, 1f);
            }
            Globals.Instance.EndCurrentGameMode();
        }

        if (!Application.isLoadingLevel) {
            // Releasing the left button ends any obstacle, bomb or spongecake drag; each End call
            // also hides the dragging objects.
            if (Input.GetMouseButtonUp(0)) {
                this.EndObstaclePlacement();
                this.EndBombPlacement();
                this.EndSpongecakePlacement();
            }

            // The three count texts are looked up by name together, keyed only on the sandbags
            // field being null.
            if (this.numSandbagsText == null) {
                GameObject numSandbagsObj = GameObject.Find("NumSandbagsText");
                this.numSandbagsText = numSandbagsObj.GetComponent<GUIText>();

                GameObject numBombsObj = GameObject.Find("NumBombsText");
                this.numBombsText = numBombsObj.GetComponent<GUIText>();

                GameObject numSpongecakesObj = GameObject.Find("NumSpongecakesText");
                this.numSpongecakesText = numSpongecakesObj.GetComponent<GUIText>();
            }

            // A count of zero or less clears the text; a count of 11 is written with spaced
            // digits, other counts as "X " followed by the number.
            if (Globals.Instance.NumSandbagsToPlace > 0) {
                if (Globals.Instance.NumSandbagsToPlace == 11) {
                    this.numSandbagsText.text = "X 1 1";
                } else {
                    this.numSandbagsText.text = "X " + Globals.Instance.NumSandbagsToPlace;
                }
            }
            else {
                this.numSandbagsText.text = String.Empty;
            }

            if (Globals.Instance.NumBombsToPlace > 0) {
                this.numBombsText.text = "X " + Globals.Instance.NumBombsToPlace;
            }
            else {
                this.numBombsText.text = String.Empty;
            }

            if (Globals.Instance.NumSpongecakesToPlace > 0) {
                this.numSpongecakesText.text = "X " + Globals.Instance.NumSpongecakesToPlace;
            }
            else {
                this.numSpongecakesText.text = String.Empty;
            }
        }
    }

    void OnGUI() {
        // The localized Done label is fetched on the first OnGUI call that finds it empty and then
        // kept.
        if (this.doneText == string.Empty) {
            this.doneText = Globals.Instance.localization.GetString(Localization.ResourceKey.Done);
        }
        GUI.skin = Globals.Instance.zombieDefenseSkin;
        if (this.guiMode != GuiMode.Default) {
            DefenseModeGlobals.Instance.IsGuiActive = true;
        }
        // Done is offered only in Default mode with nothing dragged, no end pending and help
        // hidden. Pressing it schedules the end two frames ahead (frame 100 gives 102), shows
        // loading, hides the hints and reveals the score.
        if (this.guiMode == GuiMode.Default && !this.IsDragging && this.endPrepModeCycle == 0 && !Globals.Instance.IsHelpVisible) {
            if (GUI.Button(this.doneButtonRect, this.doneText)) {
                this.endPrepModeCycle = Time.frameCount + 2;
                DefenseModeGlobals.Instance.ShowLoading();
                this.hints.SetActive(false);
                this.scoreTextObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Spawns the prefab at the point facing the camera, plus a node collider at the same position.
    /// When the object has an Obstacle component the two are linked both ways and the hints are
    /// hidden; otherwise the collider is left unlinked. The spawned object is returned either way.
    /// </summary>
    public GameObject CreateObstacle(GameObject obstaclePrefab, Vector3 placementPoint) {
        GameObject obstacle = (GameObject)UnityEngine.Object.Instantiate(obstaclePrefab,
                    placementPoint, Quaternion.identity);
        obstacle.transform.LookAt(Camera.main.transform);
        GameObject coll = (GameObject)Instantiate(nodeCollider, 
                obstacle.transform.position,
                Quaternion.identity);
        Obstacle obstacleObj = obstacle.GetComponent(typeof(Obstacle)) as Obstacle;
        if (obstacleObj != null) {
            obstacleObj.NodeCollider = coll;
            NodeCollider collObj = obstacleObj.NodeCollider.GetComponent(typeof(NodeCollider)) as NodeCollider;
            collObj.Obstacle = obstacleObj;
            this.hints.SetActive(false);
        }

        return obstacle;
    }

    /// <summary>
    /// Clears the IsDragging flag on every item currently being dragged but keeps those references;
    /// only obstacleBeingDragged is replaced, and only when the new object has an Obstacle
    /// component. The dragging objects are shown even when it has none.
    /// </summary>
    public void BeginObstaclePlacement(GameObject obstacle) {
        if (this.obstacleBeingDragged != null) {
            Obstacle o = this.obstacleBeingDragged.GetComponent(typeof(Obstacle)) as Obstacle;
            o.IsDragging = false;
        }
        if (this.bombBeingDragged != null) {
            Bomb b = this.bombBeingDragged.GetComponent(typeof(Bomb)) as Bomb;
            b.IsDragging = false;
        }
        if (this.spongecakeBeingDragged != null) {
            Spongecake s = this.spongecakeBeingDragged.GetComponent(typeof(Spongecake)) as Spongecake;
            s.IsDragging = false;
        }
        Obstacle obstacleObj = obstacle.GetComponent(typeof(Obstacle)) as Obstacle;
        if (obstacleObj != null) {
            this.obstacleBeingDragged = obstacle;
            obstacleObj.IsDragging = true;
        }

        foreach (GameObject obj in this.prepareModeDraggingObjects) {
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// HideObstacleGUI is called only when an obstacle was being dragged, but the dragging objects
    /// are hidden on every call.
    /// </summary>
    public void EndObstaclePlacement() {
        if (this.obstacleBeingDragged != null) {
            Obstacle obstacleObj = (Obstacle)this.obstacleBeingDragged.GetComponent(typeof(Obstacle));
            obstacleObj.IsDragging = false;
            this.obstacleBeingDragged = null;

            DefenseModeGlobals.Instance.HideObstacleGUI();
        }

        foreach (GameObject obj in this.prepareModeDraggingObjects) {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// A dragged human counts here too, though it never shows the dragging objects.
    /// </summary>
    public bool IsDragging {
        get {
            return (this.obstacleBeingDragged != null || this.bombBeingDragged != null || this.spongecakeBeingDragged != null || this.humanBeingDragged != null);
        }
    }

    /// <summary>
    /// Same steps as BeginObstaclePlacement, with the Bomb component deciding whether
    /// bombBeingDragged is replaced.
    /// </summary>
    public void BeginBombPlacement(GameObject bomb) {
        if (this.obstacleBeingDragged != null) {
            Obstacle o = this.obstacleBeingDragged.GetComponent(typeof(Obstacle)) as Obstacle;
            o.IsDragging = false;
        }
        if (this.bombBeingDragged != null) {
            Bomb b = this.bombBeingDragged.GetComponent(typeof(Bomb)) as Bomb;
            b.IsDragging = false;
        }
        if (this.spongecakeBeingDragged != null) {
            Spongecake s = this.spongecakeBeingDragged.GetComponent(typeof(Spongecake)) as Spongecake;
            s.IsDragging = false;
        }
        Bomb bombObj = bomb.GetComponent(typeof(Bomb)) as Bomb;
        if (bombObj != null) {
            this.bombBeingDragged = bomb;
            bombObj.IsDragging = true;
        }

        foreach (GameObject obj in this.prepareModeDraggingObjects) {
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Same steps as EndObstaclePlacement, applied to the bomb field.
    /// </summary>
    public void EndBombPlacement() {
        if (this.bombBeingDragged != null) {
            Bomb bombObj = (Bomb)this.bombBeingDragged.GetComponent(typeof(Bomb));
            bombObj.IsDragging = false;
            this.bombBeingDragged = null;

            DefenseModeGlobals.Instance.HideObstacleGUI();
        }

        foreach (GameObject obj in this.prepareModeDraggingObjects) {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Same steps as BeginObstaclePlacement, with the Spongecake component deciding whether
    /// spongecakeBeingDragged is replaced.
    /// </summary>
    public void BeginSpongecakePlacement(GameObject spongecake) {
        if (this.obstacleBeingDragged != null) {
            Obstacle o = this.obstacleBeingDragged.GetComponent(typeof(Obstacle)) as Obstacle;
            o.IsDragging = false;
        }
        if (this.bombBeingDragged != null) {
            Bomb b = this.bombBeingDragged.GetComponent(typeof(Bomb)) as Bomb;
            b.IsDragging = false;
        }
        if (this.spongecakeBeingDragged != null) {
            Spongecake s = this.spongecakeBeingDragged.GetComponent(typeof(Spongecake)) as Spongecake;
            s.IsDragging = false;
        }
        Spongecake spongecakeObj = spongecake.GetComponent(typeof(Spongecake)) as Spongecake;
        if (spongecakeObj != null) {
            this.spongecakeBeingDragged = spongecake;
            spongecakeObj.IsDragging = true;
        }

        foreach (GameObject obj in this.prepareModeDraggingObjects) {
            obj.SetActive(true);
        }
    }

    public void EndSpongecakePlacement() {
        if (this.spongecakeBeingDragged != null) {
            Spongecake spongecakeObj = (Spongecake)this.spongecakeBeingDragged.GetComponent(typeof(Spongecake));
            spongecakeObj.IsDragging = false;
            this.spongecakeBeingDragged = null;

            DefenseModeGlobals.Instance.HideObstacleGUI();
        }

        foreach (GameObject obj in this.prepareModeDraggingObjects) {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Human drags are only recorded for IsDragging; no flag is set on the Human and the dragging
    /// objects are not toggled.
    /// </summary>
    public void BeginHumanPlacement(Human human) {
        this.humanBeingDragged = human.gameObject;
    }

    public void EndHumanPlacement() {
       this.humanBeingDragged = null;
    }

    /// <summary>
    /// Deletes only the first dragged item found, checking obstacle, then bomb, then spongecake; a
    /// dragged human is ignored. Each component is fetched before its End call because that call
    /// clears the field. If the item was already deducted from the stock, its count goes up by one,
    /// so 3 sandbags left become 4.
    /// </summary>
    public void HandleDeleteDragTarget() {
        if (this.obstacleBeingDragged != null) {
            Obstacle obstacleObj = (Obstacle)this.obstacleBeingDragged.GetComponent(typeof(Obstacle));
            this.EndObstaclePlacement();
            obstacleObj.DestroyIncludingTools();
            if (obstacleObj.HasBeenDeducted) {
                Globals.Instance.NumSandbagsToPlace = Globals.Instance.NumSandbagsToPlace + 1;
            }
        }
        else if (this.bombBeingDragged != null) {
            Bomb bombObj = (Bomb)this.bombBeingDragged.GetComponent(typeof(Bomb));
            this.EndBombPlacement();
            if (bombObj.HasBeenDeducted) {
                Globals.Instance.NumBombsToPlace = Globals.Instance.NumBombsToPlace + 1;
            }
            // Bombs and spongecakes are unregistered from the defense-mode globals before their
            // GameObject is destroyed, while obstacles are removed through DestroyIncludingTools.
            DefenseModeGlobals.Instance.UnregisterBomb(bombObj);
            Destroy(bombObj.gameObject);
        }
        else if (this.spongecakeBeingDragged != null) {
            Spongecake spongecakeObj = (Spongecake)this.spongecakeBeingDragged.GetComponent(typeof(Spongecake));
            this.EndSpongecakePlacement();
            if (spongecakeObj.HasBeenDeducted) {
                Globals.Instance.NumSpongecakesToPlace = Globals.Instance.NumSpongecakesToPlace + 1;
            }
            DefenseModeGlobals.Instance.UnregisterSpongecake(spongecakeObj);
            Destroy(spongecakeObj.gameObject);
        }
    }
}
