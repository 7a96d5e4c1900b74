/*
 * Runs one survivor through the game's modes. In Equip it keeps the survivor facing along +x and
 * shows the name and weapon on a label. In Prepare the player can drag the survivor to a new spot,
 * which is checked against obstacles, voids and other humans. In Defend, Update works as a
 * per-frame state machine: if dead, the survivor is deactivated; if throwing, the molotov is
 * released on a timer; otherwise the aim reticle is moved, reloading is counted down, targets are
 * chosen and bursts are fired. Shoot adds shots to pendingShots with future times, and Update
 * later fires each due shot through SendBullet as a raycast. Timers use Time.time, with -1 or 0
 * meaning a timer is not active.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Human subclasses represent our lovable survivors. We track their stats, such as
/// characteristics, weapons, and hit points.
/// </summary>
[RequireComponent(typeof(Biped))]
[RequireComponent(typeof(BillboardAnimationManager))]
public class Human : MonoBehaviour
{
    /// <summary>
    /// One bullet waiting to be fired at a given Time.time, with its target captured when the burst
    /// was scheduled.
    /// </summary>
    internal class ScheduledShot
    {
        internal float scheduledTime;
        internal Zombie targetZombie;
    }

    #region Fields
    public string survivorName;
    public float shotOriginHeight;

    /// <summary>
    /// Static, so it is shared by every human. While it is set, TakeDamage ignores all damage and
    /// the help panel shows an invincibility notice.
    /// </summary>
    public static bool areInvincible = false;

    public void Awake()
    {
        // The delegate is created only once, so the same instance can later be removed from
        // OnGameModeChanged.
        if(modeChangeHandler == null)
        {
            modeChangeHandler = new Globals.GameModeChangeHandler(HandleGameModeChanged);
        }
        // Makes the next Defend-mode Update initialise the desired location and mojo.
        isFirstDefenseFrame = true;
    }

    public void OnDisable()
    {
        // Unsubscribes so Globals does not keep calling a disabled survivor.
        Globals.Instance.OnGameModeChanged -= modeChangeHandler;
    }

    // Use this for initialization
    public void Start()
    {
        audioSource = GetComponent(typeof(AudioSource)) as AudioSource;

        // -1 means no reload is in progress.
        reloadFinishTime = -1.0f;
        biped = GetComponent(typeof(Biped)) as Biped;
        animationManager = GetComponent(typeof(BillboardAnimationManager)) as BillboardAnimationManager;
        // In Equip mode the survivor stands idle facing +x. Otherwise it registers with the
        // defense globals so other code can find it.
        if(Globals.Instance.CurrentGameMode == Globals.GameMode.Equip)
        {
            // Arming survivors
            animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Idle;
            biped.Facing = new Vector3(1, 0, 0);
            // Removing the handler before adding it keeps at most one subscription, even if Start
            // runs again.
            Globals.Instance.OnGameModeChanged -= modeChangeHandler;
            Globals.Instance.OnGameModeChanged += modeChangeHandler;
        }
        else
        {
            meshRenderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;

            // Tell the DefenseModeGlobals instance about us.
            if(DefenseModeGlobals.Instance != null)
            {
                DefenseModeGlobals.Instance.RegisterHuman(this.gameObject);
            }
        }

        // Gives the animation manager the weapon category, because a Weapon set before Start
        // skipped that step while animationManager was still null.
        if(weapon != null)
        {
            // Make sure that the animationManager knows our weapon type.
            animationManager.WeaponCategory = weapon.category;
        }
    }
    #endregion

    public void HandleInstantiatedForArming()
    {
        // The label is the first GUIText found under the parent object, so the parent is expected
        // to hold exactly the label meant for this survivor.
        label = this.transform.parent.gameObject.GetComponentInChildren(typeof(GUIText)) as GUIText;
        UpdateLabel();
    }

    private void UpdateLabel()
    {
        if (label != null)
        {
            if (weapon != null)
            {
                // The label shows "name: weapon", or only the name when the survivor has no
                // weapon.
                label.text = survivorName + ": " + weapon.weaponName;
            }
            else
            {
                label.text = survivorName;
            }
        }
    }

    private void HandleGameModeChanged(Globals.GameMode newGameMode)
    {
        
    }

    // Update is called once per frame
	public void Update ()
    {
        // Movement is turned off every frame, so a biped never walks on its own.
        biped.IsMovementAllowed = false;

        if(nextShootBurstTime < 0)
        {
            // Sets the first burst time to shootFrequency ahead, plus or minus a quarter of it.
            // For example, with a frequency of 2, the first burst comes 1.5 to 2.5 seconds later.
            nextShootBurstTime = Time.time + shootFrequency + ((UnityEngine.Random.value - 0.5f) * 0.5f * shootFrequency);
        }

        if(Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare)
        {
            // Locate the survivor GameObject where we're hovering the mouse cursor when we
            // drag the survivor.
            if(IsDragging && Input.GetMouseButton(0))
            {
                RaycastHit hit = new RaycastHit();
                // Casts from the mouse's viewport position onto the ground layer only. Frames
                // where the cursor is off the ground leave the survivor and the validity flag
                // unchanged.
                if(Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width,
                                                                              Input.mousePosition.y / Screen.height,
                                                                              0)),
                                   out hit,
                                   float.PositiveInfinity,
                                   DefenseModeGlobals.LayerMaskGround))
                {

                    // Display a point for the GUI location that's on the terrain and in the defended area
                    // (to the left of 20)
                    Vector3 guiLoc = hit.point;
                    guiLoc.y = 0;

                    // To determine whether to display the invalid or valid icon, we'll check if there's
                    // anything in the vertical column at the placement point. If there is, we'll display the
                    // invalid icon.
                    bool isPlacementInvalid, isInWaterPipe, isOnOtherHuman;
                    // Each check tests a vertical capsule from y 0 to y 20 at the drop point. The
                    // radii differ by layer: 0.51 for obstacles, 0.85 for voids and 0.35 for other
                    // humans.
                    isPlacementInvalid = Physics.CheckCapsule(new Vector3(hit.point.x, 0, hit.point.z), 
                                                             new Vector3(hit.point.x, 20, hit.point.z), 
                                                             0.51f, 
                                                             DefenseModeGlobals.LayerMaskObstacle);

                    isInWaterPipe = Physics.CheckCapsule(new Vector3(hit.point.x, 0, hit.point.z), 
                                                             new Vector3(hit.point.x, 20, hit.point.z), 
                                                             0.85f, 
                                                             DefenseModeGlobals.LayerMaskVoid);

                    isOnOtherHuman = Physics.CheckCapsule(new Vector3(hit.point.x, 0, hit.point.z), 
                                                             new Vector3(hit.point.x, 20, hit.point.z), 
                                                             0.35f, 
                                                             DefenseModeGlobals.LayerMaskHuman);

                    // A drop point with x greater than 20, or one that touches any of the three
                    // layers, is invalid. The survivor is then hidden and left at its last valid
                    // spot.
                    if (guiLoc.x > 20 || isPlacementInvalid || isInWaterPipe || isOnOtherHuman)
                    {
                        DefenseModeGlobals.Instance.ShowInvalidObstacleGUI(guiLoc);
                        meshRenderer.enabled = false;
                        isValidDragDestination = false;
                    }
                    else
                    {
                        DefenseModeGlobals.Instance.ShowValidObstacleGUI(guiLoc);
                        meshRenderer.enabled = true;

                        // Position the obstacle at the mouse position.
                        transform.position = new Vector3(hit.point.x, transform.position.y, hit.point.z);
                        isValidDragDestination = true;
                    }
                }
            }
            // When the mouse button is released, the drag ends. If the last checked spot was
            // invalid, the survivor goes back to where the drag began and is shown again.
            if(IsDragging && Input.GetMouseButton(0) == false)
            {
                IsDragging = false;
                if(isValidDragDestination == false)
                {
                    transform.position = preDragPosition;
                    meshRenderer.enabled = true;
                }

                DefenseModeGlobals.Instance.HideObstacleGUI();

                // This is dodgy code because there's no guarantee that we're the only human being dragged into position.
                DefenseModeGlobals.Instance.EndSurvivorPlacement();
            }
        }
        else if(Globals.Instance.CurrentGameMode == Globals.GameMode.Defend)
        {
            // Runs once per Defend session. It pins the biped's desired location to where the
            // survivor was placed, and copies its mojo from the global stats by name. Any other
            // name keeps the default of 50.
            if(isFirstDefenseFrame)
            {
                biped.DesiredLocation = transform.position;

                // Initialize mojo based on global survivor's statistics.
                if(survivorName == "Zed")
                {
                    mojo = Globals.Instance.ZedMojo;
                }
                else if(survivorName == "Token")
                {
                    mojo = Globals.Instance.TokenMojo;
                }
                else if(survivorName == "Candi")
                {
                    mojo = Globals.Instance.CandiMojo;
                }
                else if(survivorName == "Oma")
                {
                    mojo = Globals.Instance.OmaMojo;
                }

                isFirstDefenseFrame = false;
            }

            // A dead survivor is deactivated along with its reticle, so Update stops running on
            // it.
            if(hitPoints <= 0)
            {
                this.gameObject.SetActive(false);
                if(reticle != null)
                {
                    reticle.SetActive(false);
                }
            }
            else if(isThrowing)
            {
                // At the release time the molotov is sent to its target. Resetting the release
                // time to 0 makes this happen only once, and the throw animation then ends 0.2
                // seconds later.
                if(molotovReleaseTime > 0 && Time.time >= molotovReleaseTime)
                {
                    HandleMolotovThrown();
                    molotovReleaseTime = 0;
                    finishThrowAnimationTime = Time.time + 0.20f;
                }

                if(finishThrowAnimationTime > 0 && Time.time >= finishThrowAnimationTime)
                {
                    isThrowing = false;
                    finishThrowAnimationTime = -1;
                    // Clears the lit flag, which lets Oma leave the Throw branch below and return
                    // to shooting.
                    DefenseModeGlobals.Instance.isMolotovLit = false;
                    animationManager.ClearPendingAnimation();
                }

            }
            else // Alive to capability
            {
                if(IsAiming && Input.GetMouseButton(0))
                {
                    // Move the target location if the user drags it
                    RaycastHit hit = new RaycastHit();
                    // While the aim button is held, the reticle follows the ground point under the
                    // cursor.
                    if(Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width,
                                                                                  Input.mousePosition.y / Screen.height,
                                                                                  0)),
                                       out hit,
                                       float.PositiveInfinity,
                                       DefenseModeGlobals.LayerMaskGround))
                    {

                        // Display a point for the GUI location that's on the terrain
                        reticle.transform.position = hit.point;
                    }
                }

                // Releasing the button ends aiming. The IsAiming setter may then remove the
                // reticle if the mouse hardly moved.
                if(IsAiming & Input.GetMouseButton(0) == false)
                {
                    IsAiming = false;
                }

                // Animate the reticle if we aren't displaying the target yet.
                if(reticle != null)
                {
                    if(IsAiming)
                    {
                        reticle.GetComponent<Renderer>().material.color = origReticleColor;
                    }
                    else
                    {
                        // Pulses the reticle's alpha between 0.2 and 0.8. The sine maps to 0 to 1
                        // and is then scaled: for example, a sine of 0 gives 0.5, which becomes
                        // 0.5. One full cycle takes about 1.57 seconds.
                        float transparency = (Mathf.Sin(Time.time * 4) + 1) / 2;
                        transparency = 0.2f + 0.6f * transparency;
                        Color targetColor = new Color(origReticleColor.r,
                                                      origReticleColor.g,
                                                      origReticleColor.b,
                                                      transparency);
                        reticle.GetComponent<Renderer>().material.color = targetColor;
                    }

                }

                // While reloading, the survivor shows the Reload animation and neither fires
                // pending shots nor starts bursts. Reaching the finish time refills the clip.
                if(reloadFinishTime > 0)
                {
                    animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Reload;
                    if(reloadFinishTime <= Time.time)
                    {
                        // Done reloading.
                        shotsRemaining = weapon.numBurstsPerClip;
                        reloadFinishTime = -1;
                    }
                }
                else if(survivorName == "Oma" && DefenseModeGlobals.Instance.isMolotovLit)
                {
                    // Cancel shooting animation.
                        animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Idle;
                    animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Throw;
                }
                else
                {
                    // Send out bullets if sufficient time has passed since the last bullet was scheduled.
                    finishedShots.Clear();

                    foreach(ScheduledShot shot in pendingShots)
                    {
                        if(shot.scheduledTime <= Time.time)
                        {
                            SendBullet(shot.targetZombie, false);
                            finishedShots.Add(shot);
                        }
                    }

                    foreach(ScheduledShot shot in finishedShots)
                    {
                        pendingShots.Remove(shot);
                    }

                    // If we're currently firing at a zombie, make sure we turn to face it.
                    if(shootTargetZombie != null)
                    {
                        FaceZombie(shootTargetZombie);
                    }

                    // Find something to shoot.
                    if(shootTargetZombie == null || Time.time >= previousTargetDecisionTime + 5)
                    {
                        previousTargetDecisionTime = Time.time;

                        animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Idle;

                        Zombie targetZombie = ChooseTargetZombie();

                        if(targetZombie != null)
                        {
                            // shotsRemaining counts bursts, not bullets, because it is refilled
                            // from numBurstsPerClip. An empty clip starts a reload instead of a
                            // burst.
                            if(shotsRemaining <= 0)
                            {
                                Reload();
                            }
                            else if(Time.time >= nextShootBurstTime)
                            {
                                Shoot(targetZombie);
                                // Later bursts vary by only plus or minus an eighth of
                                // shootFrequency. For example, with a frequency of 2, the gap is
                                // 1.75 to 2.25 seconds.
                                nextShootBurstTime = Time.time + shootFrequency + ((UnityEngine.Random.value - 0.5f) * 0.25f * shootFrequency);
                                shotsRemaining--;
                            }
                        }
                    }
                }
            }
        }
        else if(Globals.Instance.CurrentGameMode == Globals.GameMode.Equip)
        {
            // In Equip mode the survivor is turned to face +x every frame.
            biped.Facing = new Vector3(1, 0, 0);
        }
	}

    /// <summary>
    /// Holds a molotov that has been spawned but not yet sent toward its target.
    /// </summary>
    Molotov litMolotov;
    private void LightMolotov()
    {
        GameObject molotovObj = Instantiate(DefenseModeGlobals.Instance.molotovPrefab) as GameObject;
        // Spawns the bottle 0.1 left of the survivor and 0.5 up, then pushes it 0.5 along the
        // current facing so it appears in front of the survivor.
        Vector3 initLoc = new Vector3(this.transform.position.x - 0.1f, 
                                      this.transform.position.y + 0.5f, 
                                      this.transform.position.z);
        initLoc += biped.Facing * 0.5f;
        molotovObj.transform.position = initLoc;
        litMolotov = molotovObj.GetComponent(typeof(Molotov)) as Molotov;
    }

    private void HandleMolotovThrown()
    {
        // Creates the molotov on demand if none is held, then sends it off and lets go of the
        // reference.
        if(litMolotov == null)
        {
            LightMolotov();
        }
        litMolotov.SetTargetPoint(molotovTargetPoint);
        litMolotov = null;
    }

    /// <summary>
    /// Starts the throw: the Throw animation plays at once, and the bottle is released one second
    /// later by Update. The survivor turns toward the target using only x and z, so it never tilts.
    /// </summary>
    public void ThrowMolotov(Vector3 targetPoint)
    {
        animationManager.PlayOnce(BillboardAnimation.AnimationName.Throw, null, 0, true);
        molotovReleaseTime = Time.time + 1f;

        Vector3 facing = targetPoint - this.transform.position;
        facing.y = 0;
        facing = facing.normalized;
        biped.Facing = facing;
        molotovTargetPoint = targetPoint;
        isThrowing = true;
    }

    /// <summary>
    /// If a reticle exists, picks the living zombie closest to it in x and z, but only within 3
    /// units (squared distance below 9). For example, zombies at distances 2 and 2.5 give 4 and
    /// 6.25, so the first is chosen. If none qualifies or there is no reticle, the most dangerous
    /// zombie is chosen instead.
    /// </summary>
    private Zombie ChooseTargetZombie()
    {
        Zombie targetZombie = null;

        // If there is a reticle, prefer to shoot at something near the reticle.
        if (reticle != null)
        {
            // x maximum
            float xRange = 3.0f;
            // Does not include the reticle Y dimension, just X between the zombie and reticle.
            float xDistSqrd = xRange * xRange;
            // Starts above the 3-unit limit, so the first zombie inside the range always replaces
            // it.
            float minDistSqrd = xDistSqrd + 1;

            foreach (Zombie zombie in DefenseModeGlobals.Instance.Zombies)
            {
                if (zombie.HitPoints > 0)
                {
                    // Exclude the reticle Y dimension.
                    Vector3 zombiePos = zombie.transform.position;
                    zombiePos.y = 0;

                    Vector3 distVec = new Vector3(zombiePos.x - reticle.transform.position.x,
                                                  0,
                                                  zombiePos.z - reticle.transform.position.z);

                    float distSqrd = distVec.sqrMagnitude;
                    if (distVec.sqrMagnitude < xDistSqrd && distSqrd < minDistSqrd)
                    {
                        targetZombie = zombie;
                        minDistSqrd = distSqrd;
                    }
                }
            }
        }

        // Otherwise, find the most dangerous zombie.
        if (targetZombie == null)
        {
            targetZombie = DefenseModeGlobals.Instance.FindMostDangerousZombie();
        }

        return targetZombie;
    }

    public Weapon Weapon
    {
        get{return weapon;}
        set
        {
            // Outside Prepare and Defend, swapping weapons keeps the inventory counts in step. For
            // example, if A has 2 and B has 0, a survivor holding B who switches to A leaves B at
            // 1 and A at 1.
            if(weapon != value)
            {
                // If the game is in the right mode, return the old weapon to the inventory.
                if(Globals.Instance.CurrentGameMode != Globals.GameMode.Prepare &&
                   Globals.Instance.CurrentGameMode != Globals.GameMode.Defend &&
                   weapon != null)
                {
                    weapon.NumInInventory = weapon.NumInInventory + 1;
                }
                weapon = value;
                if(weapon != null)
                {
                    // A new weapon resets the clip, burst period and base damage. Setting null
                    // keeps the old values.
                    shotsRemaining = weapon.numBurstsPerClip;
                    shootFrequency = weapon.normalShotPeriod;
                    averageShotDamage = weapon.shotDamage;
                }

                // If the game is in the right mode, remove the new weapon from the inventory.
                if(Globals.Instance.CurrentGameMode != Globals.GameMode.Prepare &&
                   Globals.Instance.CurrentGameMode != Globals.GameMode.Defend &&
                   weapon != null)
                {
                    weapon.NumInInventory = weapon.NumInInventory - 1;
                }

                UpdateLabel();

                // Make sure that the animationManager knows our weapon type.
                if(animationManager != null)
                {
                    // A null weapon is animated as fists.
                    animationManager.WeaponCategory = this.weapon == null ? 
                                        Weapon.WeaponCategory.Fists :
                                        this.weapon.category;
                }
            }
        }
    }

    public string SurvivorName
    {
        get { return survivorName; }
        set { survivorName = value;}
    }

    #region Fight computations

    /// <summary>
    /// Public method called by zombies to hurt the human.
    /// </summary>
    public void TakeDamage(int damage)
    {
        // Hit points are clamped at zero. Reaching zero unregisters the survivor and reports its
        // death to Globals, and Update deactivates it on its next Defend frame.
        if (!areInvincible)
        {
            hitPoints -= damage;
            
            if (hitPoints < 0)
                hitPoints = 0;

            if (hitPoints == 0)
            {
                DefenseModeGlobals.Instance.UnregisterHuman(this.gameObject);
                // Tell the parent that we're dead.
                Globals.Instance.HandleHumanKilled(this);
            }
        }
    }

#endregion

#region Interactivity

    public bool IsAiming {
        get { return isAiming; }
        set {
            if (isAiming != value) {
                isAiming = value;
                if (isAiming)
                {
                    // The reticle is created once, on the ground under the survivor, and its
                    // original colour is saved for the alpha pulse. While aiming it is drawn at
                    // scale 6, and afterwards at scale 3.
                    if (reticle == null)
                    {
                        reticle = DefenseModeGlobals.Instance.CreateReticle();
                        reticle.transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
                        origReticleColor = reticle.GetComponent<Renderer>().material.color;
                    }
                    reticle.SetActive(true);
                    reticle.transform.localScale = new Vector3(6, 6, 6);
                }
                else
                {
                    // Cancel aim if we don't move beyond a slight threshold.
                    Vector2 distVec = new Vector2(beginAimPos.x - Input.mousePosition.x, beginAimPos.y - Input.mousePosition.y);
                    reticle.transform.localScale = new Vector3(3.0f, 3.0f, 3.0f);

                    float minDist = Screen.width > 800 ? 20.0f : 4.0f;
                    if (distVec.magnitude < minDist)
                    {
                        Object.Destroy(reticle);
                        reticle = null;
                    }
                }
            }
        }
    }

    public bool IsDragging
    {
        get{return isDragging;}
        set
        {
            if(isDragging != value)
            {
                isDragging = value;
                if(isDragging)
                {
                    // Disable collision management for the dragged object.
                    gameObject.layer = 0;

                    // Saved so that an invalid drop can return the survivor here.
                    preDragPosition = this.transform.position;
                    DefenseModeGlobals.Instance.PrepareGUI.BeginHumanPlacement(this);
                }
                else
                {

                    // Re-enable collision management for the dragged object.
                    gameObject.layer = DefenseModeGlobals.LayerHuman;

                   DefenseModeGlobals.Instance.PrepareGUI.EndHumanPlacement();
                }
            }
        }
    }

    public void OnMouseDown()
    {
        if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare)
        {
            // A new drag starts only if the prepare GUI is not already dragging something. In any
            // mode other than Prepare, pressing on the survivor starts aiming.
            if (!DefenseModeGlobals.Instance.PrepareGUI.IsDragging)
            {
                IsDragging = true;
            }
        }
        else
        {
            IsAiming = true;
            beginAimPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }
    }
#endregion

    /// <summary>
    /// Directly set the AI to turn us to face the zombie, then send off bullet(s).
    /// </summary>
    private void SendBullet(Zombie targetZombie, bool isMolotov)
    {
        // Fires one hitscan shot from shotOriginHeight toward the zombie's targetHeight, and turns
        // the survivor to face that line.
        Vector3 locus = this.transform.position;
        locus.y = shotOriginHeight;

        Vector3 target = targetZombie.transform.position;
        target.y = targetZombie.targetHeight;
        Vector3 shotVector = target - locus;
        shotVector = shotVector.normalized;
        biped.Facing = shotVector;

        // Mojo scales the random deviation: 50 gives a factor of 1.0 and 100 gives 1.5. Each axis
        // gets a symmetric random offset scaled by that factor, shotAccuracy and the weapon's
        // accuracy, plus a non-negative offset of up to burstShotSpread.
        float mojoFactor = this.mojo / 100.0f + 0.5f;
        float deviationFactor = mojoFactor * shotAccuracy;
        shotVector.x = (shotVector.x + (deviationFactor * weapon.accuracy * ((UnityEngine.Random.value) - 0.5f)) + (UnityEngine.Random.value * weapon.burstShotSpread));
        shotVector.y = (shotVector.y + (deviationFactor * weapon.accuracy * ((UnityEngine.Random.value) - 0.5f)) + (UnityEngine.Random.value * weapon.burstShotSpread));
        shotVector.z = (shotVector.z + (deviationFactor * weapon.accuracy * ((UnityEngine.Random.value) - 0.5f)) + (UnityEngine.Random.value * weapon.burstShotSpread));

        Ray shotRay = new Ray(locus, shotVector);
        RaycastHit shootHit = new RaycastHit();

        // Test for hit.
        if (Physics.Raycast(shotRay,
                            out shootHit,
                            float.PositiveInfinity,
                            DefenseModeGlobals.LayerMaskZombieAndObstacleAndGround | DefenseModeGlobals.LayerMaskVoid))
        {
            Zombie zombie = shootHit.transform.GetComponent(typeof(Zombie)) as Zombie;
            if (zombie != null)
            {
                // Display an overpenetration particle effect, if applicable.
                if (zombie.overpenetrationParticlePrefab != null)
                {
                    Vector3 instantiationPoint = shootHit.point;
                    // Shoot through the current zombie target, but we don't want to blow particles through the zombie.
                    if ((instantiationPoint - zombie.transform.position).sqrMagnitude > 0.25f * 0.25f)
                    {
                        Vector3 offset = (instantiationPoint - zombie.transform.position).normalized;
                        instantiationPoint = zombie.transform.position + offset * 0.25f;
                    }

                    System.Object instantiatedObject = null;
                    if (!isMolotov)
                    {
                        instantiatedObject = Instantiate(zombie.overpenetrationParticlePrefab,
                                                             instantiationPoint,
                                                             Quaternion.identity);
                    }
                    else
                    {
                        instantiatedObject = Instantiate(zombie.fireParticlePrefab,
                                                             instantiationPoint,
                                                             Quaternion.identity);
                        // The molotov path marks the zombie as burning and uses its fire effect
                        // instead of the overpenetration effect.
                        zombie.isBurning = true;
                    }
                    GameObject shotParticle = instantiatedObject as GameObject;

                    // Put the object between the zombie and the thing that was hit.
                    if (shotParticle != null)
                    {
                        shotParticle.transform.LookAt(this.transform);
                    }
                    // Parenting the effect to the zombie makes it move with the zombie.
                    shotParticle.transform.parent = zombie.transform;
                }

                // Damage is the average plus or minus 12.5 %, truncated to an int. For example, an
                // average of 20 gives 17.5 to 22.5, which becomes 17 to 22.
                zombie.TakeDamage((int)(averageShotDamage + ((UnityEngine.Random.value - 0.5f) * averageShotDamage * 0.25f)));
            }
            else if (obstacleImpactParticlePrefab != null)
            {
                // Add an obstacle impact particle effect.
                Instantiate(obstacleImpactParticlePrefab, shootHit.point, Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// Does nothing while a molotov is being thrown. Otherwise it plays the burst sound and
    /// animation and queues numShotsPerBurst shots spaced by burstShotTimePeriod. For example, 3
    /// shots with a period of 0.1 at t = 10 fire at 10, 10.1 and 10.2.
    /// </summary>
    private void Shoot(Zombie zombie)
    {
        if (isThrowing == false)
        {
            FaceZombie(zombie);

            shootTargetZombie = zombie;
            // Start shot animation.
            audioSource.PlayOneShot(weapon.fireBurstAudioClip);
            animationManager.PlayOnce(BillboardAnimation.AnimationName.Shoot);

            if (shootTargetZombie != null)
            {
                // Schedule bullets for the appropriate moments in time.
                float burstShotTime = Time.time;
                for (int i = 0; i < weapon.numShotsPerBurst; i++)
                {
                    ScheduledShot shot = new ScheduledShot();
                    shot.scheduledTime = burstShotTime;
                    shot.targetZombie = shootTargetZombie;
                    pendingShots.Add(shot);

                    burstShotTime += weapon.burstShotTimePeriod;
                }

                // The target is cleared once the shots are queued, and each queued shot keeps its
                // own zombie.
                shootTargetZombie = null;
            }
        }
    }

    /// <summary>
    /// Uses the same origin and target heights as SendBullet, so the survivor faces along the line
    /// the shot will follow.
    /// </summary>
    private void FaceZombie(Zombie zombie)
    {
        Vector3 locus = this.transform.position;
        locus.y = shotOriginHeight;

        Vector3 target = zombie.transform.position;
        target.y = zombie.targetHeight;
        Vector3 shotVector = target - locus;
        shotVector = shotVector.normalized;
        biped.Facing = shotVector;
    }

    public void Reload()
    {
        // The reload sound plays on every call, but an active reload timer is never restarted.
        audioSource.PlayOneShot(weapon.reloadAudioClip);
        if (reloadFinishTime < 0)
        {
            // Mojo shortens the reload: the factor is (1.5 - mojo / 100) times
            // reloadSkillCoefficient. For example, with a coefficient of 1 and a 2-second reload,
            // mojo 50 takes 2 seconds and mojo 80 takes 1.4 seconds.
            float reloadSpeed = (1 - ((float)this.mojo) / 100.0f + 0.5f) * reloadSkillCoefficient;

            reloadFinishTime = Time.time + (weapon.reloadTime * reloadSpeed);
        }
    }

    #region Fields
    private Biped biped;
    private BillboardAnimationManager animationManager;
    public float shootFrequency;
    public GameObject obstacleImpactParticlePrefab;

    /// <summary>
    /// The human's primary stat. A breakdown of a human's hit points and Mojo is
    /// below:
    /// <LI>Survivor capability
    ///     <UL><LI>Hit Points &gt; 0</LI>
    ///         <LI>Mojo &gt;= 50</LI></UL>
    /// </LI>
    /// <LI>Not yet infected; vulnerable to becoming infected (have the potential to become
    ///     an infected survivor)
    ///     <UL><LI>Hit Points &gt; 0</LI>
    ///         <LI>Mojo &lt; 50</LI></UL>
    /// </LI>
    /// </summary>
    public int hitPoints;

    private bool isDragging;
    // Temporarily store the drag position in case the user 
    private Vector3 preDragPosition;
    private bool isValidDragDestination;

    // Defense mode globals
    private MeshRenderer meshRenderer;
    /// <summary>
    /// The default of 50 gives neutral factors for accuracy and reload. It is replaced from the
    /// global stats on the first Defend frame.
    /// </summary>
    private int mojo = 50;
    public float reloadSkillCoefficient;
    private int shotsRemaining;
    /// <summary>
    /// A negative value means the first burst time has not been chosen yet, and Update picks it.
    /// </summary>
    private float nextShootBurstTime = -1;
    private Zombie shootTargetZombie;
    private BillboardAnimation shootAnimation;
    private float reloadFinishTime;
    private Weapon weapon;
    public float shotAccuracy;

    /// <summary>
    /// pendingShots holds ScheduledShot entries waiting for their time. finishedShots is scratch
    /// space for removing them after they fire.
    /// </summary>
    private ArrayList pendingShots = new ArrayList();
    private ArrayList finishedShots = new ArrayList();

    private GUIText label;
    Globals.GameModeChangeHandler modeChangeHandler;
    private float averageShotDamage;
    AudioSource audioSource;
    bool isFirstDefenseFrame;
    /// <summary>
    /// Time of the last target decision, used for the five-second retarget interval.
    /// </summary>
    float previousTargetDecisionTime;
    GameObject reticle;
    Color origReticleColor;

    private bool isAiming;

    // Molotov logic
    bool isThrowing;
    Vector2 beginAimPos;
    Vector3 molotovTargetPoint;
    /// <summary>
    /// 0 means no release is pending. finishThrowAnimationTime uses -1 to mean the throw is not
    /// ending.
    /// </summary>
    float molotovReleaseTime;
    private float finishThrowAnimationTime = -1;
    
    #endregion

}
