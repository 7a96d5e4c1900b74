/*
 * Spawns zombies at this object's position while the game is in Defend mode. Awake loads the
 * prefab list, and Start derives a difficulty from nights survived, environment heat and the
 * difficulty setting, and also scales the total count. Update runs Generate and then
 * ScheduleNextGeneration whenever the scheduled time comes. Perlin noise sets the interval between
 * spawns and can start one wave, which spawns quickly until a difficulty budget is spent. The
 * generator finishes when the count is reached outside a wave.
 */
using UnityEngine;

public class ZombieGenerator : MonoBehaviour 
{
	public Zombie[] zombiePrefabs;
	public string[] zombieResourceNames;
	
	public int totalNumberToGenerate;
	public float generationFrequency;
	
	private int numGenerated = 0;
	private float nextGenerationTime;
	private bool isFinished = false;
	
	private float perlinSpeed;
	private float perlinPosition;
	private PerlinNoise perlinNoiseGenerator = new PerlinNoise();
	
	private float difficulty;
	
	// Rogues and waves.
	private bool isWave = false;
	private bool hasWaved = false;
	private float waveEndTime;
	private float waveDifficultyRemaining;
	private float rogueBeginTime;
	private float rogueEndTime;
	private float previousSoldierTime;
	
	// For adjusting quality.
	private int elapsedFrames;

	
	public void Awake() 
	{
		System.Collections.Generic.List<string> resourceNames = new System.Collections.Generic.List<string>();
		foreach (string resourceName in zombieResourceNames)
		{
			// Non-HD builds drop names containing FemaleZombie, while HD builds keep every name
			// and load it with HD appended.
			if (Globals.Instance.IsHD || !resourceName.Contains("FemaleZombie"))
			{
				resourceNames.Add(resourceName);
			}
		}
		
		zombiePrefabs = new Zombie[resourceNames.Count];
		for (int i = 0; i < resourceNames.Count; i++)
		{
			GameObject prefab = null;
			if (Globals.Instance.IsHD)
			{
				prefab = Resources.Load(resourceNames[i] + "HD") as GameObject;				
			}
			else
			{
				prefab = Resources.Load(resourceNames[i]) as GameObject;				
			}
			
			zombiePrefabs[i] = prefab.GetComponent<Zombie>();
		}
	}
	
	
	public void Start() 
	{
		previousSoldierTime = -1f;
		rogueBeginTime = -1f;
		waveEndTime = -1f;
		
		// For example, 2 nights, heat 1 and Difficulty 1.2 give 3 + 1 * 3 * 2.5 = 10.5, which the
		// multiplier below raises to 12.6.
		difficulty = Globals.Instance.NightsSurvived + 1;
		
		if(Globals.Instance.Difficulty < 0.9f)
		{
			difficulty += Globals.Instance.CurrentEnvironmentHeat * 1.5f * 1.2f;
		}
		else
		{
			difficulty += Globals.Instance.CurrentEnvironmentHeat * 3f * 2.5f;
		}
		
		if(Globals.Instance.Difficulty > 1f)
		{
			difficulty *= Globals.Instance.Difficulty;
		}
		
		perlinSpeed = 0.1f;
		
		// This adds nights * 2 * base * Difficulty to the base count; for example, base 10, 2
		// nights and Difficulty 1 give 10 + 40 = 50.
		totalNumberToGenerate += (int)(Globals.Instance.NightsSurvived * 2f * totalNumberToGenerate * Globals.Instance.Difficulty);
		
		DefenseModeGlobals.Instance.RegisterZombieGenerator(this);
		isFinished = false;
	}

	
	public void Update() 
	{
		if (!isWave)
		{
			// The noise position only advances outside waves, so after a wave it resumes where the
			// wave began.
			perlinPosition += Time.deltaTime * perlinSpeed;
		}
		
		if (!isFinished && Globals.Instance.CurrentGameMode == Globals.GameMode.Defend)
		{
			// nextGenerationTime starts at 0, so the first Defend frame schedules a spawn rather
			// than spawning at once.
			if (nextGenerationTime == 0)
			{
				ScheduleNextGeneration();
			}
			
			if (Time.time >= nextGenerationTime)	
			{
				Generate();
				ScheduleNextGeneration();

				numGenerated++;
				// During a wave, spawns continue past the total, so finishing waits until the
				// wave's budget is spent.
				if (!isWave && numGenerated >= totalNumberToGenerate)
				{
					isFinished = true;
				}
			}
		}
    }

	
	public bool IsFinished
	{
		get { return isFinished; }
	}
	
	
	private void ScheduleNextGeneration()
	{
		float perlinValue = perlinNoiseGenerator.Function(perlinPosition);

		// Bring out rogues and waves.
		if (!isWave && waveEndTime < 0)
		{	// only do this if we're not already in an active wave state
			// A wave starts when the noise drops below -0.6, or on the last counted spawn if no
			// wave has run yet. Once a wave ends, waveEndTime stays at or above 0, so each
			// generator runs at most one wave.
			if (perlinValue < -0.6f || (numGenerated == totalNumberToGenerate - 1 && !hasWaved))
			{
				isWave = true;
				hasWaved = true;
				// Rogues may spawn during a 12-second window that opens 0 to 10 seconds from now.
				rogueBeginTime = Time.time + Random.value * 10f;
				rogueEndTime = rogueBeginTime + 12f;
				// The budget is 9 times the difficulty, and each spawn during the wave spends that
				// prefab's difficultyCost.
				waveDifficultyRemaining = difficulty * 9f;
			}
		}
		
		if (isWave)
		{
			// Space out zombies a little in a wave.
			nextGenerationTime = Time.time + 0.3f + Random.value * 0.5f;
		}
		else
		{
			// The interval is base * (0.5 + noise) clamped to between 0.3 and base; for example,
			// base 4 with noise 0.2 gives 2.8, and noise -0.5 gives 0, which is raised to 0.3.
			float chosenGenerationFrequency = Mathf.Clamp(generationFrequency * 0.5f + generationFrequency * perlinValue,
															0.3f,
															generationFrequency);
			nextGenerationTime = Time.time + chosenGenerationFrequency;
		}
	}

	
	private void Generate()
	{
		// Loop through randomly selected zombies until we find one that is valid 
		// given our current difficulty.
		GameObject nextZombie = null;
		// Random picks are retried until one is accepted. A pick must meet minDifficulty, rogues
		// are allowed only inside the rogue window, and soldiers at most once every 20 seconds.
		while (nextZombie == null) 
		{
			int index = (int)(Random.value * (float)(zombiePrefabs.Length));
			// Random.value can return 1, which would index one past the end, so the index is
			// capped at the last slot.
			if (index >= zombiePrefabs.Length - 1){
				index = zombiePrefabs.Length - 1;
			}
			
			Zombie zombie = (Zombie)(zombiePrefabs[index].GetComponent(typeof(Zombie)));
			if (zombie.minDifficulty <= difficulty) {
				nextZombie = zombiePrefabs[index].gameObject;
				if (zombie.gameObject.name == "Rogue" || zombie.gameObject.name == "RogueHD")
				{
					if (rogueBeginTime < 0 || Time.time < rogueBeginTime || Time.time > rogueEndTime)
					{
						nextZombie = null;
					}
				}
				else if (zombie.gameObject.name == "SoldierZombie" || zombie.gameObject.name == "SoldierZombieHD")
				{
					if (Time.time - previousSoldierTime < 20f)
					{
						nextZombie = null;
					}
					else
					{
						previousSoldierTime = Time.time;
					}
				}
			}
		}
		
		Zombie newZombieScript = (Zombie)(nextZombie.GetComponent(typeof(Zombie)));
		
		// The spawn height comes from the prefab's elevation, and every zombie spawns with the
		// same fixed rotation.
		UnityEngine.Object.Instantiate(nextZombie, new Vector3(transform.position.x, newZombieScript.elevation, transform.position.z), Quaternion.Euler(59.16105f, 121.5693f, 358.3414f));
		
		if (isWave)
		{
			float value = newZombieScript.difficultyCost;
			// A zero cost counts as 1, the same default that Zombie.Start applies.
			if (value == 0f)
			{
				value = 1f;
			}
			
			waveDifficultyRemaining -= value;
			if (waveDifficultyRemaining <= 0)
			{
				isWave = false;
				waveEndTime = Time.time;
			}
		}
	}
}
