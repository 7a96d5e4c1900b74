/*
 * Runs one zombie from spawn to corpse. Start randomises its speed, scales its hit points by
 * difficulty, hooks the Biped obstacle event and registers with DefenseModeGlobals. Each Update
 * applies burn damage, keeps or replaces the target, steers the Biped and chooses between the
 * climb, maul and move animations. At zero hit points the death work runs once: the zombie
 * unregisters, sinks and is destroyed after 10 seconds. An obstacle in the way is either climbed,
 * timed by climbOverTime and climbFinishTime, or mauled until its destroyed event clears
 * obstacleToDestroy.
 */
using UnityEngine;

public class Zombie : MonoBehaviour 
{
	/// <summary>
	/// Static, so it switches off damage for every zombie at once; TakeDamage checks it.
	/// </summary>
	public static bool areInvincible = false;
	
	public GameObject overpenetrationParticlePrefab;
	public GameObject fireParticlePrefab;
	
	public GameObject hitEffectEmitter;
	
	public float targetHeight;
	/// <summary>
	/// ZombieGenerator uses this as the spawn height for this prefab.
	/// </summary>
	public float elevation = 0.8f;				
	public int hitPoints;
	public float maulFrequency;
	public int maulDamage;
	public bool climbsObstacles = false;
	/// <summary>
	/// ZombieGenerator only spawns a prefab whose minDifficulty is at or below its own difficulty.
	/// </summary>
	public float minDifficulty;
	/// <summary>
	/// Subtracted from a wave's remaining budget each time this prefab spawns; zero is treated as
	/// 1.
	/// </summary>
	public float difficultyCost;
	public bool isBurning = false;
	public bool hitEffectEmitterOn = false;
	
	private float previousBurnDeductDamageTime;
	
	private bool isTargetSpongecake = false;		
	private Obstacle obstacleToDestroy = null;
	private Obstacle.ObstacleDestroyedHandler obstacleDestroyedHandler;
	
	private Biped biped;
	private BillboardAnimationManager animationManager;

	private float previousMaulTime;
	private bool hasDied;
	private bool isMauling;
	/// <summary>
	/// -1 means inactive; any other value is the Time.time at which that step runs.
	/// </summary>
	private float fakeDownPositionBeginTime;	
	private float climbOverTime;				
	private float climbFinishTime;				
	
	private GameObject targetObject;
	
	
	public void Start()
	{
		// Kept in a field so that every subscribe and unsubscribe uses this same delegate.
		obstacleDestroyedHandler = new Obstacle.ObstacleDestroyedHandler(HandleObstacleDestroyed);

		// Default difficulty value is 1.
		if (difficultyCost == 0f)
		{
			difficultyCost = 1f;
		}

		// Use the biped pathfinder to find a way to the destination.
		biped = (Biped)this.GetComponent(typeof(Biped));
		
		// The speed factor is 1 + (r - 0.3) * 0.85, which spans 0.745 to 1.595 of the prefab
		// speed; for example, r = 0.5 gives 1.17.
		biped.maxSpeed = biped.maxSpeed + (Random.value - 0.3f) * biped.maxSpeed * 0.85f;
		
		biped.OnObstacleEncountered += HandleObstacleEncountered;
		
		animationManager = this.GetComponent(typeof(BillboardAnimationManager)) as BillboardAnimationManager;

		DefenseModeGlobals.Instance.RegisterZombie(this);

		fakeDownPositionBeginTime = -1f;
		climbOverTime = -1f;
		climbFinishTime = -1f;

		isBurning = false;
		
		// Below 0.9 the zombie keeps 60% of its hit points, from 0.9 up to below 1.1 it keeps 80%,
		// and above that it keeps the full amount; for example, 100 at 1.0 becomes 80.
		if(Globals.Instance.Difficulty < 0.9f)
		{
			hitPoints = (int)(hitPoints * 0.6f);
		}
		else if(Globals.Instance.Difficulty < 1.1f)
		{
			hitPoints = (int)(hitPoints * 0.8f);
		}
	}

	
	public void OnDisable()
	{
		// Unsubscribing stops the obstacle from calling back into a disabled zombie.
		if (obstacleToDestroy != null)
		{
			obstacleToDestroy.OnObstacleDestroyed -= obstacleDestroyedHandler;
		}		
	}
	
    public void Update()
    {
        if (isBurning)
        {
        // Sets IsFire on every frame that the zombie burns; nothing in this class clears it.
        Globals.Instance.IsFire = true;
			if(hitPoints > 0)
			{
				if (hitEffectEmitter == null)
				{
					// The fire emitter is created once and parented so that it follows the zombie.
					hitEffectEmitter = Instantiate(fireParticlePrefab, transform.position, Quaternion.identity) as GameObject;
					hitEffectEmitter.transform.parent = this.transform;  
				}

				if (Time.time - previousBurnDeductDamageTime >= 1f)
				{
					// Once per second, burning takes 15 + 10 * (r - 0.5) hit points, which is 10
					// to 20 truncated.
					hitPoints = hitPoints - (int)(15f + 10f * (Random.value - 0.5f));
					previousBurnDeductDamageTime = Time.time;
				}

				if (hitPoints <= 0)
				{
					if (obstacleToDestroy != null)
					{
						obstacleToDestroy.OnObstacleDestroyed -= obstacleDestroyedHandler;
					}
					hitPoints = 0;
					gameObject.layer = 0;
					// A burn kill scores the kill point as a shot kill does in TakeDamage.
					Globals.Instance.ScoreManager.HandleZombieKilled();
				}
			}
		}

		// Half a second after death the corpse is lowered 0.5 units once, and then the timer is
		// cleared.
		if (0 <= fakeDownPositionBeginTime && fakeDownPositionBeginTime <= Time.time)
		{
			fakeDownPositionBeginTime = -1f;
			this.transform.position = new Vector3(transform.position.x,
													transform.position.y - 0.5f,
													transform.position.z);

		}
		
		// Cleared every frame and set again by Maul, so the Move check at the end sees only this
		// frame's attack.
		isMauling = false;

		if (hitPoints <= 0 )  {									
			animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Dead;

			// This branch runs every frame until the object is destroyed, so hasDied keeps the
			// death work to a single run.
			if (!hasDied)
			{
				Globals.Instance.HandleZombieKilled(this);

				// We died, so make the skeleton face a random direction (for natural looking corpses).
				Vector3 facing = new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f);
				biped.Facing = facing.normalized;

				hasDied = true;
				animationManager.PlayOnce(BillboardAnimation.AnimationName.Die);

				DefenseModeGlobals.Instance.UnregisterZombie(this);

				fakeDownPositionBeginTime = Time.time + 0.5f;

				Object.Destroy(gameObject, 10f);
				
				// Detaching the emitter keeps it from being destroyed with the corpse, and leaves
				// it where the zombie fell.
				if( hitEffectEmitter != null )
				{
					hitEffectEmitter.transform.parent = null;
					hitEffectEmitter.transform.position = transform.position;
				}
			}

			// Don't allow the zombie pathfinder to run.
			((Biped)this.GetComponent(typeof(Biped))).enabled = false;
		}
		else {	// (hitPoints > 0)
			
			// A new target is chosen when none is held or Globals no longer counts the held one as
			// alive.
			if (targetObject == null || !Globals.Instance.IsAlive(targetObject))
			{
				targetObject = DefenseModeGlobals.Instance.FindRandomTarget();
				
				isTargetSpongecake = (targetObject != null) && (targetObject.GetComponent(typeof(Spongecake)) != null);
			}			

			if (targetObject == null) {
				animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Move;
			}
			else {
				biped.DesiredLocation = targetObject.transform.position;
				
				// HandleObstacleEncountered sets climbOverTime 0.5 s ahead, and movement stays
				// blocked until then. The zombie is then ethereal for 1 s to pass through the
				// obstacle before turning solid again.
				if (climbOverTime > 0)
				{
					biped.IsMovementAllowed = false;

					if (Time.time >= climbOverTime)
					{
						biped.IsMovementAllowed = true;
						animationManager.PlayOnce(BillboardAnimation.AnimationName.ClimbOver);
						biped.IsEthereal = true;
						climbFinishTime = Time.time + 1f;
						climbOverTime = -1f;
					}
				}
				else if (climbFinishTime > 0) 
				{
					if (Time.time >= climbFinishTime)
					{
						biped.IsEthereal = false;
						climbFinishTime = -1f;
					}
				}
				else
				{
					if (!biped.IsMoving) 
					{
						// Get within melee range of the target object.
						Vector3 delta = targetObject.transform.position - transform.position;
						delta.y = 0;
						// Melee range is 0.95 units measured on the ground plane, compared squared
						// to avoid a square root.
						if (delta.sqrMagnitude <= 0.95f * 0.95f) {
							Maul(targetObject.transform.position, targetObject);
						}
						else if (obstacleToDestroy == null) {
							animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Move;
						}
					}
				}				
			}			
			
			// The Move animation is not forced while the zombie is mauling or has an obstacle to
			// destroy.
			if (biped.IsMoving && !isMauling && obstacleToDestroy == null) {
				animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Move;
			}
		}
	}
	

	public void TakeDamage(int damage) 
	{
		Globals.Instance.PlayZombieHurtClip();
		
		// The hurt clip always plays, but damage is skipped for invincible zombies and for
		// corpses, so a kill is scored only once.
		if (!Zombie.areInvincible && hitPoints > 0) {
			hitPoints -= damage;

			if (hitPoints <= 0) {
				if (obstacleToDestroy != null)
				{
					obstacleToDestroy.OnObstacleDestroyed -= obstacleDestroyedHandler;
				}

				hitPoints = 0;
				gameObject.layer = 0;	// Remove the firing ray collider.

				// The score is updated here at the moment of the kill, while
				// Globals.HandleZombieKilled runs later from Update.
				Globals.Instance.ScoreManager.HandleZombieKilled();
			}
		}
	}
		
	public int HitPoints {
		get { return hitPoints; }
	}
	
	
	/// <summary>
	/// True only while a target is held and that target has a Spongecake component.
	/// </summary>
	public bool IsSeekingSpongecake {
		get { return targetObject != null && isTargetSpongecake; }
	}
	
	
	private void HandleObstacleEncountered(Vector3 obstaclePosition, GameObject obstacle)
	{
		if (climbsObstacles)
		{
			// Repeat encounters are ignored while a climb is already pending.
			if (climbOverTime < 0)
			{
				animationManager.PlayOnce(BillboardAnimation.AnimationName.PrepareToClimb);
				climbOverTime = Time.time + 0.5f;
			}
		}
		else
		{
			Maul(obstaclePosition, obstacle);
			
			Obstacle theObstacle = obstacle.GetComponent(typeof(Obstacle)) as Obstacle;
			if (theObstacle != null)
			{
				if (obstacleToDestroy != null)
				{
					obstacleToDestroy.OnObstacleDestroyed -= obstacleDestroyedHandler;
				}
				// When the obstacle falls, HandleObstacleDestroyed clears obstacleToDestroy, which
				// lets the Move animation resume.
				theObstacle.OnObstacleDestroyed += obstacleDestroyedHandler;
				
				obstacleToDestroy = theObstacle;			
			}
		}
	}
	
	
	private void HandleObstacleDestroyed(Obstacle obstacle)
	{
		obstacle.OnObstacleDestroyed -= obstacleDestroyedHandler;
		obstacleToDestroy = null;
	}
	
	
	private void Maul(Vector3 targetPosition, GameObject target)
	{
		isMauling = true;		
		animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Maul;
		// The Maul animation shows on every call, but damage lands at most once every
		// maulFrequency seconds.
		if (Time.time - previousMaulTime >= maulFrequency)
		{
			previousMaulTime = Time.time;
			
			// The factor ranges from 0.9 to 1.1; for example, maulDamage 20 with r = 0.75 gives
			// 1.05 * 20 = 21.
			float factor = 1f + (Random.value - 0.5f) * 0.2f;
			int finalMaulDamage = (int)(factor * maulDamage);
			
			// The target is checked as an Obstacle first, then a Human, then a Spongecake.
			Obstacle obstacle = target.GetComponent(typeof(Obstacle)) as Obstacle;
			if (obstacle != null)
			{
				Globals.Instance.PlayZombieAttackObstacleClip();
				obstacle.TakeDamage(finalMaulDamage);
			}
			else
			{
				Human human = target.GetComponent(typeof(Human)) as Human;
				if (human != null)
				{
					Globals.Instance.PlayZombieAttackHumanClip();
					human.TakeDamage(finalMaulDamage);
				}
				else
				{ 
					Spongecake cake = target.GetComponent(typeof(Spongecake)) as Spongecake;
					
					Globals.Instance.PlayZombieAttackHumanClip();
					cake.TakeDamage(finalMaulDamage);
				}
			}
		}		
	}
	
	
	public int NodesRemainingToGoal {
		get { return biped.NodesRemainingToGoal; }
	}
}
