/*
 * Holds the shared state of a defense level as a scene singleton reached through Instance. It
 * keeps registries of humans, zombies, generators, obstacles, bombs and spongecakes, plus the
 * pathfinder and the obstacle placement markers. Awake spawns the equipped survivors and
 * subscribes to game mode changes. Start loads the environment additively, rebuilds the recorded
 * placements and moves the survivors. Update drives the molotov and help button UI, camera shake
 * and taps, and it ends a defend round once the generator is finished and no zombies remain.
 * HandleGameModeChanged switches the level between its modes.
 */
using UnityEngine;
using System.Collections;

public class DefenseModeGlobals : MonoBehaviour
{
	/// <summary>
	/// These are Unity layer indices. Each mask below shifts 1 by its index, so LayerZombie 10
	/// gives mask 1024.
	/// </summary>
	public const int LayerGround = 8, LayerObstacle = 9, LayerZombie = 10, LayerHuman = 11, LayerVoid = 13, LayerBomb = 15, LayerSpongecake = 17;
	
	public const int LayerMaskGround = 1 << LayerGround, LayerMaskZombie = 1 << LayerZombie, LayerMaskObstacle = 1 << LayerObstacle, LayerMaskBomb = 1 << LayerBomb,
		LayerMaskVoid = 1 << LayerVoid, LayerMaskHuman = 1 << LayerHuman, LayerMaskSpongecake = 1 << LayerSpongecake;

	/// <summary>
	/// This mask lets raycasts hit ground, obstacles or zombies; the tap raycast in Update adds
	/// LayerMaskHuman to it.
	/// </summary>
	public const int LayerMaskZombieAndObstacleAndGround = LayerMaskGround | LayerMaskObstacle | LayerMaskZombie;

	/// <summary>
	/// Set in Awake and cleared in OnDisable, so Instance is null outside the enabled lifetime of
	/// the component.
	/// </summary>
	private static DefenseModeGlobals instance;
	
	public GameObject validObstacleGUIPrefab, invalidObstacleGUIPrefab;
	public GameObject sandbagsObstaclePrefab, bombPrefab, spongecakePrefab, molotovPrefab;
	public GameObject loadingText;
	public GameObject helpButton;
	public GameObject molotovButton;
	public GameObject reticlePrefab;
	public GameObject molotovParticleEmitterPrefab;
	public GameObject molotovEffectEmitter;
	public GUIText numMolotovsText;
	public GameObject obstaclesRoot;
	
	/// <summary>
	/// Holds the GameObjects added through RegisterHuman, which drive targeting, path checks and
	/// the loss check. instantiatedHumans is separate: it holds the Human components spawned in
	/// Awake, for lookup by name.
	/// </summary>
	private ArrayList humans = new ArrayList();
	private ArrayList zombies = new ArrayList();
	private ArrayList instantiatedHumans = new ArrayList();
	/// <summary>
	/// A value of -1 means no loading text is showing; otherwise it counts the frames since
	/// ShowLoading.
	/// </summary>
	private int elapsedFramesSinceLoadingShown = -1;
	private GameObject validObstacleGUIInstance, invalidObstacleGUIInstance;
	private ArrayList zombieGenerators = new ArrayList();
	private ArrayList obstacles = new ArrayList();
	private ArrayList bombs = new ArrayList();
	private ArrayList spongecakes = new ArrayList();
	/// <summary>
	/// Caches a combined list of spongecakes and humans for FindRandomTarget. It is set to null
	/// whenever either set changes and is rebuilt on demand.
	/// </summary>
	private ArrayList zombieTargets = new ArrayList();
	/// <summary>
	/// Per-frame cache for FindMostDangerousZombie, cleared on each Update while the round is
	/// running.
	/// </summary>
	private Zombie mostDangerousZombie = null;
	private bool isGuiActive = false;
	private bool isAStarDirty = false;
	private Pathfinder pathfinder;
	private Globals.GameModeChangeHandler gameModeChangedHandler;
	private bool hasEndedGameMode = false;
	public bool isMolotovLit = false;
	/// <summary>
	/// Shake strength: ShakeCamera sets it to 1 and Update decays it to 0.
	/// </summary>
	private float shakeAmount = 0;
	private Vector3 originalCamPos;
	private ZombieGenerator zombieGenerator = null;
	private float previousMolotovThrownTime = -1;
	private Color origHelpButtonColor;
	/// <summary>
	/// True when a computed path from a generator to a human crosses an obstacle; while it is set,
	/// the help button pulses.
	/// </summary>
	private bool isBlocked = false;
	
	public void OnDisable()
	{
		instance = null;
		Globals.Instance.OnGameModeChanged -= gameModeChangedHandler;
	}
	
	public void Awake()
	{
		instance = this;
		loadingText.SetActive(false);
		pathfinder = (Pathfinder) GetComponent(typeof(Pathfinder));
	
		// The delegate is kept in a field so that OnDisable and the final mode branch can remove
		// exactly this subscription.
		gameModeChangedHandler = new Globals.GameModeChangeHandler(HandleGameModeChanged);
        Globals.Instance.OnGameModeChanged += gameModeChangedHandler;
		
        // Survivors are lined up from this point. Each next one is placed 1.5 further along z, and
        // its x drifts by up to ±0.5, with the drift accumulating.
        Vector3 nextPosition = new Vector3(13f, 0.5f, 4.3f);
		foreach (EquippedSurvivor survivor in Globals.Instance.EquippedSurvivors)
		{
		    GameObject survivorObj = Globals.Instance.InstantiateSurvivor(survivor.SurvivorName);
		    // Survivors that fail to instantiate are skipped and leave no gap in the line.
		    if (survivorObj != null)
		    {
		        Human human = (Human) survivorObj.GetComponent(typeof(Human));
		        human.Weapon = survivor.Weapon;
		        human.SurvivorName = survivor.SurvivorName;
				
				survivorObj.transform.position = nextPosition;
				nextPosition.x += (Random.value - 0.5f) * 1f;
				nextPosition.z += 1.5f;
				
				instantiatedHumans.Add(human);
		    }
		}
		previousMolotovThrownTime = -1;
	}
	
	public Human FindHuman(string survivorName)
	{
		Human foundHuman = null;
		// Does a linear search by name over the survivors spawned in Awake and returns the first
		// match, or null.
		foreach (Human possibleSurvivor in instantiatedHumans)
		{
			if (possibleSurvivor.SurvivorName == survivorName)
			{
				foundHuman = possibleSurvivor;
				break;
			}
		}
		return foundHuman;
	}
	
	private bool LevelHasAccent { get 
	{
		// Only these environment names have an Accent scene for Start to load.
		return Globals.Instance.SelectedEnvironmentName == "Alley" || 
			Globals.Instance.SelectedEnvironmentName == "Attic" || 
			Globals.Instance.SelectedEnvironmentName == "Basement" || 
			Globals.Instance.SelectedEnvironmentName == "Gym" || 
			Globals.Instance.SelectedEnvironmentName == "Intersection" || 
			Globals.Instance.SelectedEnvironmentName == "PostOffice" || 
			Globals.Instance.SelectedEnvironmentName == "PowerPlant" || 
			Globals.Instance.SelectedEnvironmentName == "RailYard" || 
			Globals.Instance.SelectedEnvironmentName == "Warehouse";
	} }


    public void Start()
    {
		isBlocked = false;
		origHelpButtonColor = helpButton.GetComponent<GUITexture>().color;
		// An additive load keeps this scene's objects alive. The environment's ZombieGenerator1 is
		// looked up in Update once loading ends.
		Application.LoadLevelAdditive(Globals.Instance.SelectedEnvironmentName);
		
		// The accent scene is loaded only on screens wider than 900 pixels.
		if (Screen.width > 900 && LevelHasAccent)
		{
			Application.LoadLevelAdditive(Globals.Instance.SelectedEnvironmentName + "Accent");
		}
		
		// Captured before any shake, so Update can return the camera here.
		originalCamPos = Camera.main.transform.position;
		hasEndedGameMode = false;
		
		validObstacleGUIInstance = (GameObject) Instantiate(validObstacleGUIPrefab);
		validObstacleGUIInstance.SetActive(false);
		
		invalidObstacleGUIInstance = (GameObject) Instantiate(invalidObstacleGUIPrefab);
		invalidObstacleGUIInstance.SetActive(false);
		
		// Applies the current mode right away, because the subscription made in Awake only sees
		// later changes.
		HandleGameModeChanged(Globals.Instance.CurrentGameMode);

		PrepareStandModeGUI prepareGUI = (PrepareStandModeGUI) GetComponent(typeof(PrepareStandModeGUI));
		
		// Create bombs
		foreach (Globals.RecordedBomb recordedBomb in Globals.Instance.GetRecordedBombs())
		{
			GameObject bombObject = (GameObject) Instantiate(bombPrefab);
			bombObject.transform.position = recordedBomb.position;
			Bomb bomb = (Bomb) bombObject.GetComponent(typeof(Bomb));
			// Restored items are flagged as already deducted.
			bomb.HasBeenDeducted = true;
			RegisterBomb(bomb);
		}
		
		// Create sandbags
		foreach (Globals.RecordedObstacle recordedObstacle in Globals.Instance.GetRecordedObstacles())
		{
			GameObject obstacleObject = prepareGUI.CreateObstacle(sandbagsObstaclePrefab, recordedObstacle.position);
			Obstacle obstacle = (Obstacle) obstacleObject.GetComponent(typeof(Obstacle));
			obstacle.HasBeenDeducted = true;
			obstacle.Orient();
			RegisterObstacle(obstacle);
		}
		
		// Create spongecakes
		foreach (Globals.RecordedSpongecake recordedSpongecake in Globals.Instance.GetRecordedSpongecakes())
		{
			GameObject spongecakeObject = (GameObject) Instantiate(spongecakePrefab);
			spongecakeObject.transform.position = recordedSpongecake.position;
			Spongecake spongecake = (Spongecake) spongecakeObject.GetComponent(typeof(Spongecake));
			spongecake.HasBeenDeducted = true;
			RegisterSpongecake(spongecake);
		}
		
		// Position survivors
		foreach (Globals.RecordedHuman recordedHuman in Globals.Instance.GetRecordedHumans())
		{
			// Recorded positions are matched to spawned survivors by name; a record with no
			// matching survivor is ignored.
			Human human = FindHuman(recordedHuman.survivorName);
			if (human != null)
			{
				human.transform.position = recordedHuman.position;
			}
		}
    } 
	
	public void ShowLoading()
	{
		loadingText.SetActive(true);
		// Update hides the text again after 60 frames.
		elapsedFramesSinceLoadingShown = 0;
	}
	
	/// <summary>
	/// Holds -1 until the first molotov is thrown by a tap in Update, and after that the Time.time
	/// of the latest throw.
	/// </summary>
	public float PreviousMolotovThrownTime { get { return previousMolotovThrownTime; } }
	
	public void Update()
	{		
		bool isOmaAlive = Globals.Instance.IsAlive("Oma");
		// The molotov button shows only while Oma is alive, the mode is Defend, molotovs remain
		// and none is already lit. The count text follows the button's state.
		molotovButton.SetActive(isOmaAlive && Globals.Instance.CurrentGameMode == Globals.GameMode.Defend && Globals.Instance.NumMolotovsToThrow > 0 && !isMolotovLit);

		numMolotovsText.enabled = molotovButton.activeSelf;
		if (numMolotovsText.enabled)
		{
			numMolotovsText.text = "x " + Globals.Instance.NumMolotovsToThrow;
		}

		if (isBlocked)
		{
			// The sine at 8 rad/s is mapped to 0..1 and then to 0.4..1. Green and blue dip to 40%
			// about every 0.79 s while red stays, which tints the button red. The three-argument
			// Color sets alpha to 1.
			float pulse = (Mathf.Sin(Time.time * 8f) + 1f) / 2f;
			pulse = 0.4f + 0.6f * pulse;
			helpButton.GetComponent<GUITexture>().color = new Color(origHelpButtonColor.r, origHelpButtonColor.g * pulse, origHelpButtonColor.b * pulse);
		}
		else
		{
			helpButton.GetComponent<GUITexture>().color = origHelpButtonColor;
		}
		
		if (elapsedFramesSinceLoadingShown >= 0)
		{
			elapsedFramesSinceLoadingShown++;
			if (elapsedFramesSinceLoadingShown >= 60)
			{
				loadingText.SetActive(false);
				elapsedFramesSinceLoadingShown = -1;
			}
		}
		// The generator lives in the additively loaded environment, so it can only be found after
		// loading ends.
		if (zombieGenerator == null && !Application.isLoadingLevel)
		{
			GameObject genObj = GameObject.Find("ZombieGenerator1");
			zombieGenerator = (ZombieGenerator)genObj.GetComponent(typeof(ZombieGenerator));
		}
		
		// A round counts as won only in Defend mode, once the generator reports it is finished and
		// every registered zombie has unregistered.
		bool hasKilledAllZombies = Globals.Instance.CurrentGameMode == Globals.GameMode.Defend &&
			zombieGenerator != null &&
			zombieGenerator.IsFinished && 
			zombies != null &&
			zombies.Count == 0;
		
		if (hasKilledAllZombies)
		{
			// hasEndedGameMode makes the end call happen once, even though the condition stays
			// true on later frames; shake and taps stop from then on.
			if (!hasEndedGameMode)
			{
				// This will take care of cleaning up scene resources and switching to StandGUI.
				Globals.Instance.EndCurrentGameMode();
				hasEndedGameMode = true;
			}
		}
		else
		{
			// Shake the main camera if it's shaking.
			if (shakeAmount > 0)
			{
				// Each axis is offset by up to ±2.5 × shakeAmount. Since shakeAmount decays by 2
				// per second, a shake starting at 1 lasts half a second before the camera snaps
				// back.
				Vector3 shakenCamPos = new Vector3(originalCamPos.x + (Random.value-0.5f) * 5 * shakeAmount,
							originalCamPos.y + (Random.value-0.5f) * 5 * shakeAmount,
							originalCamPos.z + (Random.value-0.5f) * 5 * shakeAmount);
				Camera.main.transform.position = shakenCamPos;
				shakeAmount -= Time.deltaTime * 2;
				if (shakeAmount <= 0)
				{
					shakeAmount = 0;
					Camera.main.transform.position = originalCamPos;
				}
			}
			
			// Reset the cached most dangerous zombie.
			mostDangerousZombie = null;
			
			// Allow touch
			if (Input.GetMouseButtonDown(0))
			{
				RaycastHit hit = new RaycastHit();
				// The mouse position is divided by the screen size to get viewport coordinates.
				// The ray can hit ground, obstacles, zombies or humans; a miss does nothing.
				if (Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0)), out hit, Mathf.Infinity, DefenseModeGlobals.LayerMaskZombieAndObstacleAndGround | DefenseModeGlobals.LayerMaskHuman))
				{
					if (hit.collider != null)
					{
						// While a molotov is lit, any hit throws it at the hit point and records
						// the time. Otherwise the tap goes to the tapped human, or to the obstacle
						// that owns the NodeCollider that was hit.
						if (isMolotovLit) {
							Human oma = FindHuman("Oma");
							oma.ThrowMolotov(hit.point);
							isMolotovLit = false;
							previousMolotovThrownTime = Time.time;
						}
						else
						{
							Human human = hit.collider.gameObject.GetComponent(typeof(Human)) as Human;
							if (human != null)
							{
								human.OnMouseDown();
							}
							else
							{
								NodeCollider nodeCollider = hit.collider.gameObject.GetComponent(typeof(NodeCollider)) as NodeCollider;
								if (nodeCollider != null)
								{
									nodeCollider.Obstacle.OnMouseDown();
								}
							}
						}
					}
				}
			}
		}
    }
	
	public void LateUpdate()
	{
		// Cleared after each frame's Update calls, so IsGuiActive stays true only in a frame where
		// something sets it again.
		IsGuiActive = false;
	}
	
	public void RegisterObstacle(Obstacle obstacle)
	{
		// Duplicates are ignored. Registered obstacles are parented under obstaclesRoot, and
		// UnregisterObstacle detaches them.
		if (!obstacles.Contains(obstacle))
		{
			obstacles.Add(obstacle);
			obstacle.transform.parent = obstaclesRoot.transform;
		}
	}
	
	public void UnregisterObstacle(Obstacle obstacle)
	{
		obstacles.Remove(obstacle);
		obstacle.transform.parent = null;
	}
	
	public void RegisterBomb(Bomb bomb)
	{
		// Null bombs and duplicate bombs are ignored.
		if (bomb != null && !bombs.Contains(bomb))
		{
			bombs.Add(bomb);
		}
	}

	public void UnregisterBomb(Bomb bomb)
	{
		bombs.Remove(bomb);
	}
	
	public void RegisterSpongecake(Spongecake spongecake)
	{
		if (!spongecakes.Contains(spongecake))
		{
			spongecakes.Add(spongecake);
			// The target cache is invalidated only when a new spongecake is added.
			zombieTargets = null;
		}
	}

	public void UnregisterSpongecake(Spongecake spongecake)
	{
		spongecakes.Remove(spongecake);
		zombieTargets = null;
	}
	
	public Pathfinder Pathfinder
	{
		get
		{
			return pathfinder;
		}
	}
		
	public void DirtyAStar()
	{
		pathfinder.DirtyNodes();
	}
	
	public void HandleAStarUpdated()
	{
		// The A* has been completely recalculated		
		isBlocked = false;
		
		foreach (GameObject human in humans)
		{
			foreach (ZombieGenerator generator in zombieGenerators)
			{
				Vector3 source = generator.transform.position;
				source.y = 0;
				Vector3 target = human.transform.position;
				target.y = 0;
				pathfinder.CalcPath(source, target, new Pathfinder.PathHandler(HandlePathCalculated), false);
			}
		}
	}
	
	private void HandlePathCalculated(ArrayList pathNodes)
	{
		// Can be called multiple times, but now this is fine.
		if (!isBlocked)
		{
			// Only interior nodes count. For a 5-node path, indices 1 to 3 are checked, so an
			// obstacle on the start or goal node does not block. Once the flag is set, later
			// results are skipped until HandleAStarUpdated resets it.
			for (int i = 0; i < pathNodes.Count; ++i)
			{
				PathResultNode node = (PathResultNode) pathNodes[i];
				if (i > 0 && i < pathNodes.Count - 1 && node.isObstacle)
				{
					isBlocked = true;
					break;
				}
			}
		}
	}
	
	public GameObject ValidObstacleGUI { get{ return validObstacleGUIInstance; } }
	public GameObject InvalidObstacleGUI { get{ return invalidObstacleGUIInstance; } }
	
	public bool IsGuiActive { get { return isGuiActive; } set { isGuiActive = value; } }
	
	public void RegisterZombieGenerator(ZombieGenerator generator)
	{
		// Generators are also handed to the pathfinder; duplicates are not checked.
		zombieGenerators.Add(generator);
		pathfinder.RegisterZombieGenerator(generator);
	}
	
	public IEnumerable ZombieGenerators 
	{
		get 
		{
			foreach (ZombieGenerator generator in zombieGenerators)
			{
				yield return generator;
			}
		}
	}

	public Zombie FindMostDangerousZombie()
	{
		Zombie ret = mostDangerousZombie;
		if (ret == null)
		{
			// Scores each zombie by its nodes left to the goal, adding 15 if it seeks a
			// spongecake. A seeker 10 nodes away scores 25 and ranks behind a plain zombie 20
			// away. The lowest score wins, with the first one winning ties. The result stays
			// cached until Update clears it, and with no zombies the method returns null.
			int mostDangerousDist = int.MaxValue;
			foreach (Zombie zombie in zombies)
			{
				int dist = zombie.IsSeekingSpongecake ? zombie.NodesRemainingToGoal + 15 : zombie.NodesRemainingToGoal;
				if (dist < mostDangerousDist) {
					mostDangerousDist = dist;
					mostDangerousZombie = zombie;
				}
			}
			ret = mostDangerousZombie;
		}
		return ret;
	}
	
	public bool IsValidNodePos(Vector3 pos)
	{
		return this.Pathfinder.IsValidNodePos(pos);
	}

	private void BuildZombieTargets()
	{
		zombieTargets = new ArrayList();
		foreach (Spongecake spongecake in spongecakes)
		{
			zombieTargets.Add(spongecake.gameObject);
		}
		foreach (GameObject human in humans)
		{
			zombieTargets.Add(human);
		}
	}

	public GameObject FindRandomTarget()
	{
		GameObject ret = null;
		// Returns null when no humans are registered, even if spongecakes exist. Otherwise each
		// spongecake and each human has an equal chance of being picked.
		if (humans != null && humans.Count > 0)
		{
			if (zombieTargets == null)
			{
				BuildZombieTargets();
			}
			
			// Starting at Count forces at least one draw. Random.value can return 1, which gives
			// index Count, so the draw repeats until it is in range. With 3 targets, a value of
			// 0.5 picks index 1.
			int randIndex = zombieTargets.Count;
			while (randIndex < 0 || randIndex >= zombieTargets.Count)
			{
				randIndex = (int) (Random.value * zombieTargets.Count);
			}
			ret = (GameObject) zombieTargets[randIndex];
		}
		return ret;
	}
	
	public GameObject FindRandomHuman()
	{
		GameObject ret = null;
		if (humans != null && humans.Count > 0)
		{
			// Uses the same retry draw as FindRandomTarget, over humans only.
			int randIndex = humans.Count;
			while (randIndex < 0 || randIndex >= humans.Count)
			{
				randIndex = (int) (Random.value * humans.Count);
			}
			ret = (GameObject) humans[randIndex];
		}
		return ret;
	}

	public GameObject FindClosestHuman(GameObject from)
	{
		GameObject closest = null;
		// Distance is measured on the x-z plane and compared squared. The first of equally close
		// humans wins, and with no humans the result is null.
		Vector2 fromPoint = new Vector2(from.transform.position.x, from.transform.position.z);
		float closestDistance = float.MaxValue;
		
		foreach (GameObject other in humans)
		{
			Vector2 otherPoint = new Vector2(other.transform.position.x, other.transform.position.z);
			Vector2 diff = otherPoint - fromPoint;
			float sqrMag = diff.sqrMagnitude;
			if (sqrMag < closestDistance)
			{
				closest = other;
				closestDistance = sqrMag;
			}
		}
		
		return closest;
	}
	
	public static DefenseModeGlobals Instance { get { return instance; } }
	
	public void ShakeCamera()
	{
		// Restarts the shake at full strength; Update decays it.
		shakeAmount = 1f;
	}
	
	public void RegisterHuman(GameObject human)
	{
		// Duplicates are not checked; the target cache is rebuilt on its next use.
		humans.Add(human);
		zombieTargets = null;
	}
	
	public void UnregisterHuman(GameObject human)
	{
		humans.Remove(human);
		zombieTargets = null;
		// Removing the last human calls Lose.
		if (humans.Count == 0)
		{
			Lose();
		}
	}

	public IEnumerable Humans
	{
		get {
			foreach (GameObject human in humans)
			{
				yield return human;
			}
		}
	}
	
	public void RegisterZombie(Zombie zombie)
	{
		zombies.Add(zombie);
	}
	
	public void UnregisterZombie(Zombie zombie)
	{
		zombies.Remove(zombie);
	}

	public IEnumerable Zombies
	{
		get {
			foreach (Zombie zombie in zombies)
			{
				yield return zombie;
			}
		}
	}
	
	public PrepareStandModeGUI PrepareGUI
	{
		get {
			// The component is looked up on every access rather than cached.
			return (PrepareStandModeGUI) GetComponent(typeof(PrepareStandModeGUI));
		}
	}
	
	private void HandleGameModeChanged(Globals.GameMode newGameMode)
	{
		// Prepare turns on the placement GUI and the objects tagged PrepareMode. Defend turns them
		// off, records and saves the placements and grows the bomb colliders. Any other mode
		// records placements, credits unused bombs and spongecakes and stops listening for mode
		// changes.
		if (newGameMode == Globals.GameMode.Prepare)
		{
			PrepareGUI.enabled = true;
			
			GameObject[] prepareModeObjects = GameObject.FindGameObjectsWithTag("PrepareMode");
			foreach (GameObject obj in prepareModeObjects)
			{
				obj.SetActive(true);
			}
		}
		else if (newGameMode == Globals.GameMode.Defend)
		{
			// Net effect is hiding all the personal item popups.
			PrepareGUI.EndBombPlacement();
			PrepareGUI.EndObstaclePlacement();
			PrepareGUI.EndSpongecakePlacement();
			PrepareGUI.enabled = false;
			
			GameObject[] prepareModeObjects = GameObject.FindGameObjectsWithTag("PrepareMode");
			foreach (GameObject obj in prepareModeObjects)
			{
				obj.SetActive(false);
			}
			
			Globals.Instance.RecordSurvivors(humans);
			Globals.Instance.RecordObstacles(obstacles);
			Globals.Instance.RecordBombs(bombs);
			Globals.Instance.RecordSpongecakes(spongecakes);
			Globals.Instance.SaveGame();
			
			// Make the bombs sticky.
			foreach (Bomb bomb in bombs)
			{
				// The bomb's collider must be a SphereCollider for this cast.
				SphereCollider sphere = (SphereCollider) bomb.GetComponent<Collider>();
				sphere.radius = 1f;
			}
		}
		else
		{
			// End of the current game mode is the begin of the Stand game mode.
			
			// Back-credit all the un-deployed bombs and spongecakes.
			foreach (GameObject humanObject in humans)
			{
			    Human human = (Human) humanObject.GetComponent(typeof(Human));
			    // Adds one to the weapon inventory of each registered survivor.
			    human.Weapon.NumInInventory = human.Weapon.NumInInventory + 1;
			}
			
			Globals.Instance.RecordSurvivors(humans);
			Globals.Instance.RecordObstacles(obstacles);
			Globals.Instance.RecordSpongecakes(spongecakes);
			Globals.Instance.CreditUnusedBombs(bombs);
			Globals.Instance.CreditUnusedSpongecakes(spongecakes);
			
			// After this, no later mode changes reach this object.
			Globals.Instance.OnGameModeChanged -= gameModeChangedHandler;
		}
		((PrepareStandModeGUI) GetComponent(typeof(PrepareStandModeGUI))).enabled = (newGameMode == Globals.GameMode.Prepare);
	}
	
	public void EndSurvivorPlacement()
	{
		// Rechecks paths once the survivors are placed, which updates IsBlocked.
		HandleAStarUpdated();
	}
	
	public float RoundToNode(float val)
	{
		// Snaps a value to the nearest node centre, half a node off the grid lines. With nodeSize
		// 1, 2.3 shifts to 2.8, its remainder 0.8 rounds it up to 3.0, and minus 0.5 gives 2.5;
		// 1.9 gives 1.5. In C#, % keeps the sign of the dividend, so a negative remainder always
		// takes the first branch.
		val += pathfinder.nodeSize/2;
		float nodeSize = pathfinder.nodeSize;
		float ret = val;
		float rem = val % nodeSize;
		if (rem < nodeSize/2) {
			ret = val - rem;
		} else {
			ret = val + (nodeSize - rem);
		}
		
		ret -= pathfinder.nodeSize/2;

		return ret;
	}
	
	public float RoundToNodeCorner(float val)
	{
		// Snaps a value to the nearest grid line. With nodeSize 1, 2.4 becomes 2.0 and 2.6 becomes
		// 3.0, and an exact half rounds up.
		float nodeSize = pathfinder.nodeSize;
		float ret = val;
		float rem = val % nodeSize;
		if (rem < nodeSize/2) {
			ret = val - rem;
		} else {
			ret = val + (nodeSize - rem);
		}
		
		return ret;
	}
	
	public void ShowValidObstacleGUI(Vector3 position)
	{
		// Only one of the two markers is visible at a time, and neither appears outside Prepare
		// mode.
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare)
		{
			invalidObstacleGUIInstance.SetActive(false);
			
			validObstacleGUIInstance.SetActive(true);
			validObstacleGUIInstance.transform.position = position;
		}
	}
	
	public void ShowInvalidObstacleGUI(Vector3 position)
	{
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare)
		{
			validObstacleGUIInstance.SetActive(false);
			
			invalidObstacleGUIInstance.SetActive(true);
			invalidObstacleGUIInstance.transform.position = position;
		}
	}
	
	public void HideObstacleGUI()
	{
		invalidObstacleGUIInstance.SetActive(false);
		validObstacleGUIInstance.SetActive(false);
	}

	public void Lose()
	{
	}
	
	public GameObject CreateReticle()
	{
		// Each call instantiates a new reticle and returns it to the caller.
		return (GameObject) Instantiate(reticlePrefab);
	}
	
	public bool IsBlocked { get { return isBlocked; } }
}
