/*
 * Keeps the game's state alive across scene loads as one Unity component: who is alive, the
 * obstacles, survivors, bombs and spongecakes placed in each environment, weapon stock, item
 * counts, mojo values and night counts. Play advances as a state machine: EndCurrentGameMode
 * starts a one-second fade, Update then calls EndGameModeImmediate to pick the next GameMode, and
 * the CurrentGameMode setter raises OnGameModeChanged and loads the matching scene. SaveGame and
 * LoadGame store this state in PlayerPrefs as numbered keys, which must be read back in exactly
 * the order they were written. Sound effects use small pools of sources, background music fades
 * with the mode, and a license file is checked against a value derived from the device identifier.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class Globals : MonoBehaviour {
	
	/// <summary>
	/// Each Recorded* class holds only a world position (plus a name for survivors), so placements
	/// outlive scene reloads and save as three floats each.
	/// </summary>
	internal class RecordedBomb
	{
		internal Vector3 position;
	}
	
	internal class RecordedObstacle
	{
		internal Vector3 position;
	}
	
	internal class RecordedSpongecake
	{
		internal Vector3 position;
	}
	
	internal class RecordedHuman
	{
		internal string survivorName;
		internal Vector3 position;
	}
		
	/// <summary>
	/// Start always overwrites the inspector value with MobileDeployment.
	/// </summary>
	public enum DeploymentType
	{
		None,
		DesktopDeployment,
		MobileDeployment,
		Mac,
		AmazonKindle
	}
	
	/// <summary>
	/// The order of play is set by EndGameModeImmediate, not by the order of these values: Search,
	/// Equip, PickLocation, Prepare, Defend, Victory, then Search again.
	/// </summary>
	public enum GameMode
	{
		Search,
		Equip,
		PickLocation,
		Prepare,
		Defend,
		Victory,
		Defeat,
		PleasePurchase,
		NewOrLoad
	}
	
	/// <summary>
	/// Handlers get the new mode before the scene for that mode is requested.
	/// </summary>
	public delegate void GameModeChangeHandler(GameMode newGameMode);
	
	public DeploymentType deployment;
	/// <summary>
	/// Each object needs a Weapon component, because BuildWeapons casts GetComponent's result and
	/// reads weaponName from it.
	/// </summary>
	public GameObject[] weaponObjects;
	public AudioClip[] audioClips;
	
	/// <summary>
	/// Each zombie sound group plays a random clip from its clip array on the first idle source in
	/// its source array, so the source count caps how many sounds can overlap.
	/// </summary>
	public AudioClip[] zombieHurtClips;
	public AudioSource[] zombieHurtSources;
	
	public AudioClip[] zombieAttackObstacleClips;
	public AudioSource[] zombieAttackObstacleSources;
	
	public AudioClip[] zombieAttackHumanClips;
	public AudioSource[] zombieAttackHumanSources;
	
	public AudioSource backMusic;
	public AudioSource bombExplodeSource;
	public AudioSource molotovExplodeSource;
	public AudioSource fireBurningSource;
	public AudioClip fireBurningClip;
	public AudioClip bombExplodeClip;
	public AudioClip molotovExplodeClip;
	public Texture2D fadeTexture;
	public bool isFullVersion = false;
	public GUISkin zombieDefenseSkin;
	public event GameModeChangeHandler OnGameModeChanged;
	
	public GameObject tokenPrefab;
	public GameObject candiPrefab;
	public GameObject omaPrefab;
	public GameObject zedPrefab;
	public Localization localization;
	
	public bool useAds = false;
    
    public Font smallFont;
    public Font largeFont;
    public Font largeRedFont;
    public GUIStyle centerLabelStyle;
    public GUIStyle leftLabelStyle;
	
	/// <summary>
	/// Opacity of the full-screen fade overlay drawn in OnGUI, from 0 to 1.
	/// </summary>
	private float fadeAlpha = 0.0f;
	/// <summary>
	/// -1 means no fade is running, 1 means the overlay is darkening and 0 means it is clearing;
	/// Update moves fadeAlpha toward it.
	/// </summary>
	private float targetFade = -1.0f;
	
	private float difficulty = 1.0f;
	/// <summary>
	/// Time.time at which the pending mode change fires. Update acts only on positive values, and
	/// EndCurrentGameMode schedules only while it is negative, so Start's -1 means nothing is
	/// pending.
	/// </summary>
	private float endGameModeTime = 0.0f;
    private string selectedEnvironmentName;
	
	private GameMode gameMode = GameMode.NewOrLoad;
	private bool isHelpVisible = false;
	/// <summary>
	/// Each placed* table maps an environment name to an ArrayList of Recorded* entries for that
	/// environment.
	/// </summary>
	private ArrayList equippedSurvivors = new ArrayList();
	private Hashtable placedBombs = new Hashtable();
	private Hashtable placedObstacles = new Hashtable();
	private Hashtable placedSurvivors = new Hashtable();
	private Hashtable placedSpongecakes = new Hashtable();
	/// <summary>
	/// The mode code read by LoadGame: 0 if the game was saved in Defend, 1 in Search, 2 otherwise.
	/// </summary>
	private int loadedGameMode = 0;
	private ArrayList survivorPrefabs = new ArrayList();
	/// <summary>
	/// Maps environment name to the number of nights spent there.
	/// </summary>
	private Hashtable nightsStayed = new Hashtable();
	/// <summary>
	/// Maps environment name to the nightsSurvived value at the end of the last night spent there.
	/// </summary>
	private Hashtable nightLastStayed = new Hashtable();
	/// <summary>
	/// Maps environment name to a float that EndNight raises by 1 for the current environment and
	/// lowers by 0.33 for every other one, with a floor of 0.
	/// </summary>
	private Hashtable environmentHeat = new Hashtable();
	/// <summary>
	/// The public properties clamp these to 0..100; EndNight writes 50 to the fields directly.
	/// </summary>
	private int zedMojo = 50;
	private int candiMojo = 50;
	private int omaMojo = 50;
	private int tokenMojo = 50;
	public int previousTobySearchHours = 6;
	public int previousOmaSearchHours = 6;
	public int previousCandiSearchHours = 6;
	public int previousZedSearchHours = 6;
	private bool isFirstStart = true;
	/// <summary>
	/// Set in Awake; Instance returns null before that.
	/// </summary>
	private static Globals instance;
	/// <summary>
	/// Set by callers through IsFire and cleared at the end of every LateUpdate, so the fire loop
	/// keeps playing only while something sets it each frame.
	/// </summary>
	private bool isFire = false;
	/// <summary>
	/// -1 means no music change is pending, 0 asks Update to fade out, and 1 asks it to bring the
	/// music up.
	/// </summary>
	private float targetMusicVolume = -1.0f;
	/// <summary>
	/// Index of the next PlayerPrefs key. Every Read and Write uses it as the key, in decimal text,
	/// and then increments it.
	/// </summary>
	private int savedCursorPos;
	
	private bool isGenuine;
	
	private AdManager adManager;
	private ScoreManager scoreManager;
	
	private ArrayList weapons;
	private ArrayList foundItems;
	private int nightsSurvived = 0;
	private ArrayList livingSurvivors;
	private int numSandbagsToPlace = 0;
	private int numBombsToPlace = 0;
	private int numSpongecakesToPlace = 0;
	private int numMolotovsToThrow = 0;
	
	public bool FoundCigarettes;
	public bool FoundSoda;
	public bool FoundEnergyDrink;
	public bool FoundBeefJerky;
	public bool FoundHairCare;
	public bool FoundChocolate;
	public bool FoundVeggies;
	private int totalZombiesKilled = 0;
	
	private string loadingText = string.Empty;
	
	/// <summary>
	/// Start sets these from a 480x320 layout: a 960x640 screen gives 2.0 for both, and the mouse
	/// factors are the reciprocals, 0.5.
	/// </summary>
	private float screenWidthFactor;
	private float screenHeightFactor;
	private float mouseWidthFactor;
	private float mouseHeightFactor;
	
	private bool isMenuVisible = false;
	/// <summary>
	/// Set in Awake when the screen is wider than 1400 pixels; it makes AdjustRectForFont double
	/// rectangles.
	/// </summary>
	private bool isHD = false;														
	
	public bool bombSelected;
	public string version;
	
	public static Globals Instance {
		get {
			return instance;
		}
	}
	
	public AdManager AdManager {
		get {
			return adManager;
		}
	}
	
	public ScoreManager ScoreManager {
		get {
			return scoreManager;
		}
	}
	
	public bool IsGenuine {
		get {
			return isGenuine;
		}
	}
	
	public float ScreenWidthFactor {
		get {
			return screenWidthFactor;
		}
	}
	
	public float ScreenHeightFactor {
		get {
			return screenHeightFactor;
		}
	}
	
	public float MouseWidthFactor {
		get {
			return mouseWidthFactor;
		}
	}
	
	public float MouseHeightFactor {
		get {
			return mouseHeightFactor;
		}
	}
	
	public int ZedMojo {
		get {
			return zedMojo;
		}	
		
		// The setter clamps the value: 130 is stored as 100 and -5 as 0. The other three mojo
		// properties work the same way.
		set {
			zedMojo = value;
			
			if (zedMojo < 0) {
				zedMojo = 0;
			}
			
			if (zedMojo > 100) {
				zedMojo = 100;
			}
		}
	}
	
	public int CandiMojo {
		get {
			return candiMojo;
		}
		
		set {
			candiMojo = value;
			
			if (candiMojo < 0) {
				candiMojo = 0;
			}
			
			if (candiMojo > 100) {
				candiMojo = 100;
			}
		}
	}
	
	public int OmaMojo {
		get {
			return omaMojo;
		}
		
		set {
			omaMojo = value;
			
			if (omaMojo < 0) {
				omaMojo = 0;
			}
			
			if (omaMojo > 100) {
				omaMojo = 100;
			}
		}
	}
	
	public int TokenMojo {
		get {
			return tokenMojo;
		}
		
		set {
			tokenMojo = value;
			if (tokenMojo < 0) {
				tokenMojo = 0;
			}
			
			if (tokenMojo > 100) {
				tokenMojo = 100;
			}
		}
	}
	
	private string LicenseFilename {
		get {
			return SaveDataPath + "license.dat";
		}
	}
	
	/// <summary>
	/// Directory that holds license.dat and the older save filenames.
	/// </summary>
	private string SaveDataPath {
		get {
			string saveDataPath = null;
			
			// In the editor a fixed directory is used.
			if (Application.isEditor) {
				saveDataPath = "/Users/jdoe/";
			} else {
				// Drops the last five characters of dataPath and then everything from the last '/'
				// on, and appends "/Documents/". For example "/a/b/App/Data" becomes "/a/b/App",
				// then "/a/b", then "/a/b/Documents/".
				saveDataPath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
				saveDataPath = saveDataPath.Substring(0, saveDataPath.LastIndexOf('/'));
				saveDataPath += "/Documents/";
			}
			return saveDataPath;
		}
	}
	
    private string ObsoleteSavedGameFilename {
		get {
			return SaveDataPath + "saved.dat";
		}
	}
	
	private string SavedGameFilename {
		get {
			return SaveDataPath + "saved.dat3";
		}
	}
	
	/// <summary>
	/// A number derived from the device identifier, so a license file only matches the device that
	/// wrote it. Character codes are weighted 3, 5, 7 and so on, then 12 is added and the total is
	/// integer-divided by 11.
	/// </summary>
	private long DeviceSignature {
		get
		{
		long val = 0;
		int mult = 1;
		
		string udid = SystemInfo.deviceUniqueIdentifier;
		for(int i = 0; i < udid.Length; i++)
		{
			char c = udid[i];
			// mult is raised before it is used, so the first weight is 3. For "AB": 65*3 + 66*5 =
			// 525, then (525 + 12) / 11 = 48.
			val += c * (mult += 2);
		}
		val += 12;
		val /= 11;
		return val;
		}
	}
	
	public float Difficulty 
	{
		get {
			return difficulty;
		}
		
		set {
			difficulty = value;
		}
	}
	
    /// <summary>
    /// Loads the Menu scene on top of the current one at most once, until HandleMenuDismissed
    /// clears the flag. It does nothing in the NewOrLoad, Victory and Defeat modes.
    /// </summary>
    private void PresentMenu()
	{
		if(!isMenuVisible && gameMode != GameMode.NewOrLoad && gameMode != GameMode.Victory && gameMode != GameMode.Defeat)
		{
			isMenuVisible = true;
			Application.LoadLevelAdditive("Menu");
		}
	}
	
	public void HandleMenuDismissed()
	{
		isMenuVisible = false;
	}
	
	public bool IsMenuVisible 
	{
		get 
		{
			return isMenuVisible;	
		}
	}
	
    /// <summary>
    /// Resets everything for a new run: empty placements and history, default weapon stock, 8
    /// sandbags, 1 bomb, 1 spongecake, 2 molotovs and all four survivors alive. It then switches to
    /// NewOrLoad, which loads that scene, and resets the score.
    /// </summary>
    public void PlayAgain()
	{
		placedObstacles = new Hashtable();
		placedSurvivors = new Hashtable();
		placedBombs = new Hashtable();
		placedSpongecakes = new Hashtable();
		nightsStayed = new Hashtable();
		nightLastStayed = new Hashtable();
		environmentHeat = new Hashtable();
		equippedSurvivors = new ArrayList();
		BuildWeapons();
		totalZombiesKilled = 0;
		nightsSurvived = 0;
		numSandbagsToPlace = 8;
		numBombsToPlace = 1;
        numSpongecakesToPlace = 1;
		numMolotovsToThrow = 2;
        SetDefaults();
        CurrentGameMode = GameMode.NewOrLoad;
		scoreManager.Reset();
	}
	
	/// <summary>
	/// Creates or overwrites the license file with 91 Int64 values. Only the one at index 73 is the
	/// real signature; the rest are the signature scaled by random factors between -0.5 and 0.5.
	/// </summary>
	public void MarkAsPaid()
	{
		FileStream fs = new FileStream(LicenseFilename, FileMode.Create);
		BinaryWriter writer = new BinaryWriter(fs);
		
		for(int i = 0; i < 73; i++)
		{
			writer.Write((long)(DeviceSignature * (UnityEngine.Random.value - 0.5f)));	
		}
	
		// IsPaid reads this value after skipping exactly 73, so the 73 and 17 counts must match
		// the loops in IsPaid.
		writer.Write(DeviceSignature);
				
		for(int i = 0; i < 17; i++)
		{
			writer.Write((long)(DeviceSignature * (UnityEngine.Random.value - 0.5f)));	
		}
		
		writer.Close();
		fs.Close();
	}
	
	public void UnmarkAsPaid()
	{
		if(!Application.isEditor)
		{
			File.Delete(LicenseFilename);
		}
	}
	
	/// <summary>
	/// Returns true at once in the editor or when isFullVersion is set; Start sets isFullVersion to
	/// true, so after Start the file is not read. Without a license file the result is false.
	/// </summary>
	public bool IsPaid
	{
		get
		{
			bool paid = Application.isEditor || isFullVersion;
			
			if(!paid && File.Exists(LicenseFilename))
			{			
				FileStream fs = new FileStream(LicenseFilename, FileMode.Open);
				BinaryReader reader = new BinaryReader(fs);
				
				long l = 0;
				// Skips the 73 filler values so the next read lands on the signature.
				for(int i = 0; i < 73; i++)
				{
					l = reader.ReadInt64();
				}
				
				l = reader.ReadInt64();
				
				paid = (l == DeviceSignature);
				
				for(int i = 0; i < 17; i++)
				{
					l = reader.ReadInt64();
				}
				
				reader.Close();
				fs.Close();
			}
			
			return paid;
		}
	}
	
	public bool IsAlive(string survivorName)
	{
		return livingSurvivors.Contains(survivorName);
	}
	
	/// <summary>
	/// A GameObject with a Human component is alive if its name is in livingSurvivors; one with a
	/// Spongecake is alive while its hitPoints are above zero. Any other object counts as dead.
	/// </summary>
	public bool IsAlive(GameObject inObject)
	{
		Human human = inObject.GetComponent(typeof(Human)) as Human;
	
		if(human != null) {
			return livingSurvivors.Contains(human.SurvivorName);
		}
		
		Spongecake spongecake = inObject.GetComponent(typeof(Spongecake)) as Spongecake;
		
		if(spongecake != null) {
			return spongecake.hitPoints > 0;
		}
		
		return false;
	}
	
	/// <summary>
	/// Removes only the version key. The numbered value keys stay, but SavedGameExists turns false,
	/// so LoadGame falls back to PlayAgain.
	/// </summary>
	public void DeleteSavedGame() {
		PlayerPrefs.DeleteKey("SavedVersion");
	}
	
	/// <summary>
	/// Writes state as a flat sequence of PlayerPrefs keys "0", "1", "2" and so on. Each collection
	/// is written as a count followed by its entries, and LoadGame depends on exactly this order.
	/// </summary>
	public void SaveGame()
	{
		savedCursorPos = 0;
		Write(scoreManager.Score);
		
		// The mode code, which LoadGame maps to the mode the game resumes in.
		if(CurrentGameMode == GameMode.Defend)
		{
			Write(0);
		}
		else if(CurrentGameMode == GameMode.Search)
		{
			Write(1);
		}
		else
		{
			Write(2);
		}
		
		Write(selectedEnvironmentName);
		Write(nightsSurvived);
		Write(livingSurvivors.Count);
		foreach(string survivorName in livingSurvivors)
		{
			Write(survivorName);
		}
		
		Write(placedObstacles.Count);
		
		foreach(string environmentName in placedObstacles.Keys)
		{
			Write(environmentName);
			
			ArrayList recordedObstacles = placedObstacles[environmentName] as ArrayList;
			Write(recordedObstacles.Count);
			
			foreach(RecordedObstacle recordedObstacle in recordedObstacles)
			{
				Write(recordedObstacle.position.x);
				Write(recordedObstacle.position.y);
				Write(recordedObstacle.position.z);
			}			
		}
		
		Write(placedSurvivors.Count);
		foreach(string environmentName in placedSurvivors.Keys)
		{
			Write(environmentName);
			
			ArrayList recordedHumans = placedSurvivors[environmentName] as ArrayList;
			Write(recordedHumans.Count);
			
			foreach(RecordedHuman recordedHuman in recordedHumans)
			{
				Write(recordedHuman.survivorName);
				Write(recordedHuman.position.x);
				Write(recordedHuman.position.y);
				Write(recordedHuman.position.z);
			}			
		}
		
		Write(placedBombs.Count);
		foreach(string environmentName in placedBombs.Keys)
		{
			Write(environmentName);
			
			ArrayList recordedBombs = placedBombs[environmentName] as ArrayList;
			Write(recordedBombs.Count);
			foreach(RecordedBomb recordedBomb in recordedBombs)
			{
				Write(recordedBomb.position.x);
				Write(recordedBomb.position.y);
				Write(recordedBomb.position.z);
			}			
		}
		
		Write(placedSpongecakes.Count);
		foreach(string environmentName in placedSpongecakes.Keys)
		{
			Write(environmentName);
			
			ArrayList recordedSpongecakes = placedSpongecakes[environmentName] as ArrayList;
			Write(recordedSpongecakes.Count);
			foreach(RecordedSpongecake recordedSpongecake in recordedSpongecakes)
			{
				Write(recordedSpongecake.position.x);
				Write(recordedSpongecake.position.y);
				Write(recordedSpongecake.position.z);
			}			
		}
		
		Write(nightsStayed.Count);
		foreach(string environmentName in nightsStayed.Keys)
		{
			Write(environmentName);
			Write((int)nightsStayed[environmentName]);
		}
		
		Write(nightLastStayed.Count);
		foreach(string environmentName in nightLastStayed.Keys)
		{
			Write(environmentName);
			Write((int)nightLastStayed[environmentName]);
		}
		
		Write(environmentHeat.Count);
		foreach(string environmentName in environmentHeat.Keys)
		{
			Write(environmentName);
			Write((float)environmentHeat[environmentName]);
		}
		
		Write(weapons.Count);
		foreach(Weapon weapon in weapons)
		{
			Write(weapon.weaponName);
			Write(weapon.NumInInventory);
		}
		
		Write(equippedSurvivors.Count);
		foreach(EquippedSurvivor equippedSurvivor in equippedSurvivors)
		{
			Write(equippedSurvivor.SurvivorName);
			Write(equippedSurvivor.Weapon.weaponName);
		}
		
		Write(totalZombiesKilled);		
		// nightsSurvived is written a second time here; LoadGame reads both copies in order.
		Write(nightsSurvived); 
		Write(numSandbagsToPlace);
		Write(numBombsToPlace);		
		Write(numSpongecakesToPlace);
		Write(numMolotovsToThrow);
		Write(difficulty);
		
		// The version key is written last, so SavedGameExists becomes true only once every value
		// key has been written.
		PlayerPrefs.SetString("SavedVersion", version);
	}
	
	/// <summary>
	/// A save counts only if it was made under exactly the current version string; otherwise
	/// LoadGame starts a new game.
	/// </summary>
	public bool SavedGameExists
	{
		get {
			return PlayerPrefs.HasKey("SavedVersion") && PlayerPrefs.GetString("SavedVersion") == version;
		}
	}
	
	/// <summary>
	/// Read helpers mirror the Write helpers. A key that is missing gives PlayerPrefs' default of
	/// 0, 0.0 or an empty string.
	/// </summary>
	private int ReadInt32()
	{
		return PlayerPrefs.GetInt((savedCursorPos++).ToString());
	}
	
	private float ReadSingle()
	{
		return PlayerPrefs.GetFloat((savedCursorPos++).ToString());
	}
	
	private string ReadString()
	{
		return PlayerPrefs.GetString((savedCursorPos++).ToString());
	}
	
	private void Write(int val)
	{
		PlayerPrefs.SetInt((savedCursorPos++).ToString(), val);
	}
	
	private void Write(float val)
	{
		PlayerPrefs.SetFloat((savedCursorPos++).ToString(), val);
	}
	
	private void Write(string val)
	{
		PlayerPrefs.SetString((savedCursorPos++).ToString(), val);
	}
	
	/// <summary>
	/// Reads values in the same order SaveGame wrote them and rebuilds each table. If no save
	/// exists for this version it calls PlayAgain instead.
	/// </summary>
	public void LoadGame()
	{	
		if(SavedGameExists)
		{
			savedCursorPos = 0;
			int score = ReadInt32();
			loadedGameMode = ReadInt32();
			selectedEnvironmentName = ReadString();
			nightsSurvived = ReadInt32();
			
			int count = ReadInt32();		
			
			livingSurvivors = new ArrayList();
			
			for(int i = 0; i < count; i++)
			{
				livingSurvivors.Add(ReadString());
			}
			
			count = ReadInt32();
			
			placedObstacles = new Hashtable();
			for(int i = 0; i < count; i++)
			{
				string environmentName = ReadString();
				int numObstacles = ReadInt32();
				
				ArrayList recordedObstacles = new ArrayList();
				
				for(int j = 0; j < numObstacles; j++)
				{
					Vector3 position = new Vector3();
					position.x = ReadSingle();
					position.y = ReadSingle();
					position.z = ReadSingle();
					
					RecordedObstacle recordedObstacle = new RecordedObstacle();
					recordedObstacle.position = position;
					
					recordedObstacles.Add(recordedObstacle);
				}
				
				placedObstacles[environmentName] = recordedObstacles;
			}
			
			count = ReadInt32();
			
			placedSurvivors = new Hashtable();
			for(int i = 0; i < count; i++)
			{
				string environmentName = ReadString();
				int numHumans = ReadInt32();
				
				ArrayList recordedHumans = new ArrayList();
				
				for(int j = 0; j < numHumans; j++)
				{
					string survivorName = ReadString();
					Vector3 position = new Vector3();
					position.x = ReadSingle();
					position.y = ReadSingle();
					position.z = ReadSingle();
					
					RecordedHuman recordedHuman = new RecordedHuman();
					recordedHuman.survivorName = survivorName;
					recordedHuman.position = position;
					
					recordedHumans.Add(recordedHuman);
				}
				
				placedSurvivors[environmentName] = recordedHumans;
			}
			
			count = ReadInt32();
			
			placedBombs = new Hashtable();
			for(int i = 0; i < count; i++)
			{
				string environmentName = ReadString();
				int numBombs = ReadInt32();
				
				ArrayList recordedBombs = new ArrayList();
				
				for(int j = 0; j < numBombs; j++)
				{
					Vector3 position = new Vector3();
					position.x = ReadSingle();
					position.y = ReadSingle();
					position.z = ReadSingle();
					
					RecordedBomb recordedBomb = new RecordedBomb();
					recordedBomb.position = position;
					
					recordedBombs.Add(recordedBomb);
				}
				
				placedBombs[environmentName] = recordedBombs;
			}
			
			count = ReadInt32();
			
			placedSpongecakes = new Hashtable();
			for(int i = 0; i < count; i++)
			{
				string environmentName = ReadString();
				int numSpongecakes = ReadInt32();
				
				ArrayList recordedSpongecakes = new ArrayList();
				
				for(int j = 0; j < numSpongecakes; j++)
				{
					Vector3 position = new Vector3();
					position.x = ReadSingle();
					position.y = ReadSingle();
					position.z = ReadSingle();
					
					RecordedSpongecake recordedSpongecake = new RecordedSpongecake();
					recordedSpongecake.position = position;
					
					recordedSpongecakes.Add(recordedSpongecake);
				}
				
				placedSpongecakes[environmentName] = recordedSpongecakes;
			}
			
			count = ReadInt32();
			nightsStayed = new Hashtable();
			
			for(int i = 0; i < count; i++)
			{
				string environmentName = ReadString();
				int nights = ReadInt32();
				
				nightsStayed[environmentName] = nights;
			}
			
			count = ReadInt32();
			nightLastStayed = new Hashtable();
			
			for(int i = 0; i < count; i++)
			{
				string environmentName = ReadString();
				int nights = ReadInt32();
				
				nightLastStayed[environmentName] = nights;
			}
			
			count = ReadInt32();
			
			for(int i = 0; i < count; i++)
			{
				string environmentName = ReadString();
				float heat = ReadSingle();
				
				environmentHeat[environmentName] = heat;
			}
			
			// Rebuilding first resets every weapon to its default stock, so a weapon missing from
			// the save keeps that default.
			BuildWeapons();
			
			count = ReadInt32();
			for(int i = 0; i < count; i++)
			{
				string weaponName = ReadString();
				int numInInventory = ReadInt32();
				
				// A saved weapon name with no match in weaponObjects is read and then ignored.
				Weapon weapon = GetWeapon(weaponName);
				
				if(weapon != null)
				{
					weapon.NumInInventory = numInInventory;
				}
			}
			
			count = ReadInt32();
			for(int i = 0; i < count; i++)
			{
				EquippedSurvivor equippedSurvivor = new EquippedSurvivor();
				equippedSurvivor.SurvivorName = ReadString();
				// GetWeapon returns null when the saved weapon name is not found.
				equippedSurvivor.Weapon = GetWeapon(ReadString());
				
				equippedSurvivors.Add(equippedSurvivor);
			}
			
			totalZombiesKilled = ReadInt32();
			nightsSurvived = ReadInt32();
			numSandbagsToPlace = ReadInt32();
			numBombsToPlace = ReadInt32();
			numSpongecakesToPlace = ReadInt32();
			numMolotovsToThrow = ReadInt32();
			difficulty = ReadSingle();			
			
			// A game saved during Defend resumes in Prepare, so the night restarts from setup. One
			// saved during Search resumes in Equip, and any other goes to Victory. Each assignment
			// loads the scene for that mode.
			if(loadedGameMode == 0)
			{
				CurrentGameMode = GameMode.Prepare;
			}
			else if(loadedGameMode == 1)
			{
				CurrentGameMode = GameMode.Equip;
			}
			else
			{
				CurrentGameMode = GameMode.Victory;
			}
			scoreManager.Score = score;
		}
		else 
		{
			PlayAgain();	
		}
	}
	
	public void BeginNight()
	{

		
	}
	
	/// <summary>
	/// Runs once per completed night in the selected environment. It adds one to that environment's
	/// stay count and records the night number before nightsSurvived is raised. It updates heat and
	/// resets all four mojo values to 50.
	/// </summary>
	public void EndNight()
	{
		int nights = 0;
		if(nightsStayed.ContainsKey(selectedEnvironmentName)) {
			nights = (int)nightsStayed[selectedEnvironmentName];	
		}
		nights++;
		
		nightsStayed[selectedEnvironmentName] = nights;
		
		nightLastStayed[selectedEnvironmentName] = nightsSurvived;

		// The keys are copied first because assigning a Hashtable entry while enumerating its Keys
		// throws InvalidOperationException.
		ArrayList keys = new ArrayList();
		foreach(string key in environmentHeat.Keys) {
			keys.Add(key);
		}
		
		// Other environments cool down: a heat of 0.5 becomes 0.17, and 0.2 drops to 0.
		foreach(string key in keys) {
			if(key != selectedEnvironmentName) {
				float heat = (float)environmentHeat[key];
				heat -= 0.33f;
				if(heat < 0.0) {
					heat = 0.0f;
				}
				environmentHeat[key] = heat;
			}
		}
		
		// The current environment gains 1, starting from 0 if it had no entry, so a first night
		// there leaves it at 1.0.
		float val = 0.0f;
		if(environmentHeat.ContainsKey(selectedEnvironmentName)) {
			val = (float)environmentHeat[selectedEnvironmentName];	
		}
		val += 1.0f;
		
		environmentHeat[selectedEnvironmentName] = val;
		
		zedMojo = 50;
		candiMojo = 50;
		omaMojo = 50;
		tokenMojo = 50;
		
		nightsSurvived++;
	}
	
	public float CurrentEnvironmentHeat {
		get {
			float val = 0.0f;
			if(environmentHeat.ContainsKey(selectedEnvironmentName)) {
				val = (float)environmentHeat[selectedEnvironmentName];	
			}
			return val;	
		}		
	}
	
	public int NightsStayedInCurrentEnvironment {
		get {
			int nights = 0;
			if(nightsStayed.ContainsKey(selectedEnvironmentName)) {
				nights = (int)nightsStayed[selectedEnvironmentName];	
			}
			return nights;	
		}
	}
	
	/// <summary>
	/// Returns -1 when the selected environment has never been stayed in.
	/// </summary>
	public int NightLastStayedInCurrentEnvironment {
		get {
			int result = -1;
			if(nightLastStayed.ContainsKey(selectedEnvironmentName)) {
				result = (int)nightLastStayed[selectedEnvironmentName];	
			}
			return result;	
		}
	}
	
	public bool IsFire {
		set {
			isFire = value;
		}
		
		get {
			return isFire;
		}
	}
	
	public void PlayBombExplodeClip()
	{
		bombExplodeSource.PlayOneShot(bombExplodeClip);
	}
	
	public void PlayMolotovExplodeClip()
	{
		molotovExplodeSource.PlayOneShot(molotovExplodeClip);
	}
	
	public void StopAllZombieHurtClips()
	{
		foreach(AudioSource source in zombieHurtSources) {
			source.Stop();
		}
	}
	
	/// <summary>
	/// Plays on the first source that is not playing. If every source is busy the sound is dropped.
	/// </summary>
	public void PlayZombieHurtClip()
	{
		foreach(AudioSource source in zombieHurtSources)
		{
			if(!source.isPlaying)
			{
				source.PlayOneShot(PickRandomClip(zombieHurtClips));
				break;	
			}
		}
	}
	
	public void PlayZombieAttackObstacleClip()
	{
		foreach(AudioSource source in zombieAttackObstacleSources)
		{
			if(!source.isPlaying)
			{
				source.PlayOneShot(PickRandomClip(zombieAttackObstacleClips));
				break;	
			}
		}
	}
	
	public void PlayZombieAttackHumanClip()
	{
		foreach(AudioSource source in zombieAttackHumanSources)
		{
			if(!source.isPlaying)
			{
				source.PlayOneShot(PickRandomClip(zombieAttackHumanClips));
				break;	
			}
		}
	}
	
	/// <summary>
	/// Random.value can return exactly 1.0, which would give clips.Length as the index. For 3
	/// clips, 0.999 gives index 2, while 1.0 gives 3 and is clamped back to 2.
	/// </summary>
	private AudioClip PickRandomClip(AudioClip[] clips)
	{
		int clipIndex = (int)(UnityEngine.Random.value * clips.Length);
		if(clipIndex >= clips.Length) {
			clipIndex = clips.Length - 1;	
		}
		return clips[clipIndex];
	}
	
	/// <summary>
	/// Replaces this environment's recorded obstacles with the current positions. The table entry
	/// is set before the loop, but the list it points to is the one being filled.
	/// </summary>
	public void RecordObstacles(ArrayList obstacles)
	{
		ArrayList result = new ArrayList();
		placedObstacles[selectedEnvironmentName] = result;
		
		foreach(Obstacle obstacle in obstacles)
		{
			RecordedObstacle recordedObstacle = new RecordedObstacle();
			recordedObstacle.position = obstacle.transform.position;
			result.Add(recordedObstacle);
		}
	}
	
	/// <summary>
	/// The Get* enumerators yield nothing when the selected environment has no entry. They are
	/// lazy, so they use whatever environment is selected when enumeration starts.
	/// </summary>
	public IEnumerable GetRecordedObstacles()
	{
		if(placedObstacles.Contains(selectedEnvironmentName))
		{
			ArrayList recordedObstacles = (ArrayList)placedObstacles[selectedEnvironmentName];
			foreach(RecordedObstacle rec in recordedObstacles) {
				yield return rec;	
			}
		}
	}
	public void RecordSpongecakes(ArrayList spongecakes)
	{
		ArrayList result = new ArrayList();
		
		foreach(Spongecake spongecake in spongecakes)
		{
			RecordedSpongecake recordedSpongecake = new RecordedSpongecake();
			recordedSpongecake.position = spongecake.transform.position;
			result.Add(recordedSpongecake);
		}
		
		placedSpongecakes[selectedEnvironmentName] = result;
	}
	
	/// <summary>
	/// Puts unused spongecakes back into stock and drops this environment's recorded spongecake
	/// placements. CreditUnusedBombs does the same for bombs.
	/// </summary>
	public void CreditUnusedSpongecakes(ArrayList spongecakes)
	{
		numSpongecakesToPlace += spongecakes.Count;
		
		if(placedSpongecakes.Contains(selectedEnvironmentName)) {
			placedSpongecakes.Remove(selectedEnvironmentName);
		}
	}
	
	public IEnumerable GetRecordedSpongecakes()
	{
		if(placedSpongecakes.Contains(selectedEnvironmentName))
		{
			ArrayList recordedSpongecakes = (ArrayList)placedSpongecakes[selectedEnvironmentName];
			foreach(RecordedSpongecake rec in recordedSpongecakes) {
				yield return rec;	
			}
		}
	}
	
	/// <summary>
	/// Molotovs are only returned to stock; no positions are recorded for them.
	/// </summary>
	public void CreditUnusedMolotovs(ArrayList molotovs)
	{
		numMolotovsToThrow += molotovs.Count;
	}
	
	public void RecordBombs(ArrayList bombs)
	{
		ArrayList result = new ArrayList();
		
		foreach(Bomb bomb in bombs)
		{
			RecordedBomb recordedBomb = new RecordedBomb();
			recordedBomb.position = bomb.transform.position;
			result.Add(recordedBomb);
		}
		
		placedBombs[selectedEnvironmentName] = result;
	}
	
	public void CreditUnusedBombs(ArrayList bombs)
	{
		numBombsToPlace += bombs.Count;
		
		if(placedBombs.Contains(selectedEnvironmentName)) {
			placedBombs.Remove(selectedEnvironmentName);
		}
	}
	
	public IEnumerable GetRecordedBombs()
	{
		if(placedBombs.Contains(selectedEnvironmentName))
		{
			ArrayList recordedBombs = (ArrayList)placedBombs[selectedEnvironmentName];
			foreach(RecordedBomb rec in recordedBombs) {
				yield return rec;	
			}
		}
	}
	
	/// <summary>
	/// Each object must have a Human component; its position and survivor name are stored.
	/// </summary>
	public void RecordSurvivors(ArrayList humans)
	{
		ArrayList result = new ArrayList();
		placedSurvivors[selectedEnvironmentName] = result;
		
		foreach(GameObject human in humans)
		{
			Human h = (Human)human.GetComponent(typeof(Human));
			RecordedHuman recordedHuman = new RecordedHuman();
			recordedHuman.position = h.transform.position;
			recordedHuman.survivorName = h.SurvivorName;
			result.Add(recordedHuman);
		}
	}
	
	public IEnumerable GetRecordedHumans()
	{
		if(placedSurvivors.Contains(selectedEnvironmentName))
		{
			ArrayList recordedHumans = (ArrayList)placedSurvivors[selectedEnvironmentName];
			foreach(RecordedHuman rec in recordedHumans) {
				yield return rec;	
			}
		}
	}

	public string SelectedEnvironmentName {
		get {
			return selectedEnvironmentName;	
		}
		
		set {
			selectedEnvironmentName = value;
		}
	}
	
	public int NumSandbagsToPlace {
		get {
			return numSandbagsToPlace;	
		}
		
		set {
			numSandbagsToPlace = value;	
		}
	}
	
	public int NumBombsToPlace {
		get {
			return numBombsToPlace;	
		}
		
		set {
			numBombsToPlace = value;	
		}
	}
	
	public int NumSpongecakesToPlace {
		get {
			return numSpongecakesToPlace;	
		}
		
		set {
			numSpongecakesToPlace = value;	
		}
	}
	
	public int NumMolotovsToThrow {
		get {
			return numMolotovsToThrow;	
		}
		
		set {
			numMolotovsToThrow = value;	
		}
	}
	
	public int NightsSurvived {
		get {
			return nightsSurvived;	
		}
	}
	
	public AudioClip GetAudioClip(string name)
	{
		AudioClip result = null;
		
		foreach(AudioClip audioClip in audioClips)
		{
			if(audioClip.name == name) {
				result = audioClip;
				break;
			}	
		}
		
		return result;
	}
	
	public bool IsHelpVisible {
		get {
			return isHelpVisible;	
		}
		
		set {
			isHelpVisible = value;	
		}
	}
	
	/// <summary>
	/// Returns a new instance of the survivor's prefab, or null when that survivor is dead or no
	/// prefab name matches.
	/// </summary>
	public GameObject InstantiateSurvivor(string name)
	{
		GameObject result = null;
		
		// The prefab list is filled on the first call and never refreshed, so it holds the prefabs
		// loaded in Awake.
		if(survivorPrefabs.Count == 0) {		       
			survivorPrefabs.Add(tokenPrefab);
			survivorPrefabs.Add(candiPrefab);
			survivorPrefabs.Add(omaPrefab);
			survivorPrefabs.Add(zedPrefab);
		}
		
		if(IsAlive(name))
		{	
			foreach(GameObject survivorPrefab in survivorPrefabs)
			{
				// Prefab names are compared with "HD" removed, so "OmaHD" matches "Oma".
				if(survivorPrefab.name.Replace("HD", string.Empty) == name) {
					result = (GameObject)UnityEngine.Object.Instantiate(survivorPrefab);
					break;	
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// The setter is private and drives all scene changes. It resets Billboard.centeringOffset,
	/// notifies subscribers and loads the scene for the new mode; Defend loads no scene. Last it
	/// sets the music target.
	/// </summary>
	public GameMode CurrentGameMode 
	{
		get {
			return gameMode;
		}
		
		private set {
			gameMode = value;
			
            Billboard.centeringOffset = Vector3.zero;
			
			if(OnGameModeChanged != null) {
				OnGameModeChanged(gameMode);	
			}
			
			if(gameMode == GameMode.PickLocation) {
				Application.LoadLevel("ChooseLocation");
			}
			else if(gameMode == GameMode.Prepare) {

				Application.LoadLevel("Night");
			}
			else if(gameMode == GameMode.NewOrLoad) {
				Application.LoadLevel("NewOrLoad");
			}
			else if(gameMode == GameMode.Equip)
			{
				Application.LoadLevel("Equip");	
			}
			else if(gameMode == GameMode.Search)
			{
				// An interstitial is shown only when entering Search after more than one night
				// survived.
				if(nightsSurvived > 1) {
					adManager.ShowInterstitial();
				}
				Application.LoadLevel("Daylight");	
			}
			else if(gameMode == GameMode.Victory)
			{
				// At 19 or more nights survived, Victory loads the final victory scene instead of
				// the nightly one.
				if(nightsSurvived >= 19)
				{
					Application.LoadLevel("VictoryMobilePlatforms");				
				}
				else 
				{
					Application.LoadLevel("Survived");	
				}
			}
			else if(gameMode == GameMode.Defeat)
			{
				Application.LoadLevel("DefeatMobilePlatforms");	
			}
			else if(gameMode == GameMode.PleasePurchase)
			{
				Application.LoadLevel("PleasePurchase");	
			}
			
			// Music fades out only during Defend and is brought up for every other mode.
			if(gameMode == GameMode.Defend) {
				FadeOutMusic();	
			}
			else {
				FadeInMusic();	
			}
		}
	}
	
	private void FadeOutMusic()
	{
		targetMusicVolume = 0.0f;	
	}
	
	private void FadeInMusic()
	{
		targetMusicVolume = 1.0f;		
	}
	
	/// <summary>
	/// Carries out a mode change: it stops the fire and hurt sounds, clears the pending time and
	/// chooses the next mode from the current one. It then starts clearing the fade overlay.
	/// </summary>
	private void EndGameModeImmediate()
	{			

		if(fireBurningSource.isPlaying) {
			fireBurningSource.Stop();	
		}	
		
		StopAllZombieHurtClips();
		
		endGameModeTime = -1.0f;
	
		// With no survivors left, Defeat takes priority over every other transition.
		if(livingSurvivors.Count == 0) {
			CurrentGameMode = GameMode.Defeat;
		}
		else if(gameMode == GameMode.Search) {
			CurrentGameMode = GameMode.Equip;	
		}
		else if(gameMode == GameMode.NewOrLoad) {
			CurrentGameMode = GameMode.Equip;				
		}
		else if(gameMode == GameMode.Equip) {
			// Before any night has been survived, Equip always leads to PickLocation; after that,
			// an unpaid game goes to PleasePurchase.
			if(!IsPaid && NightsSurvived > 0) {
			  CurrentGameMode = GameMode.PleasePurchase;
			}
			else {
				CurrentGameMode = GameMode.PickLocation;
			}
		}
		else if(gameMode == GameMode.PickLocation) {
			CurrentGameMode = GameMode.Prepare;
		}
		else if(gameMode == GameMode.Prepare)
		{
			CurrentGameMode = GameMode.Defend;	
		}
		else if(gameMode == GameMode.Defend)
		{
			CurrentGameMode = GameMode.Victory;
		}
		else if(gameMode == GameMode.Victory)
		{
			CurrentGameMode = GameMode.Search;	
		}
		else if(gameMode == GameMode.PleasePurchase)
		{
			// Otherwise the mode stays PleasePurchase and no scene is loaded.
			if(IsPaid || nightsSurvived < 3) {
				CurrentGameMode = GameMode.PickLocation;
			}
		}
		else
		{
			// Reached only from Defeat while survivors are alive, and it leads to Search.
			CurrentGameMode = GameMode.Search;	
		}		
		
		targetFade = 0.0f;
	}
	
	/// <summary>
	/// In Prepare the switch happens at once. In any other mode it starts a fade to black and
	/// schedules the switch one second later. A call while a switch is already pending is ignored,
	/// which keeps Update's repeated calls from restarting it.
	/// </summary>
	public void EndCurrentGameMode()
	{	
		if(gameMode == GameMode.Prepare) {
			EndGameModeImmediate();	
		}
		else if(endGameModeTime < 0.0f) {						
			targetFade = 1.0f;
			fadeAlpha = 0.0f;
			endGameModeTime = Time.time + 1.0f;

		}
	}
	
	public bool IsHD {
		get {
			return isHD;	
		}
	}
	
	/// <summary>
	/// On HD screens the rectangle is doubled around its centre; otherwise it is returned
	/// unchanged. Rect(100, 50, 40, 20) becomes Rect(80, 40, 80, 40).
	/// </summary>
	public Rect AdjustRectForFont(Rect r)
	{
		float width = r.width;
		float height = r.height;
		float x = r.x;
		float y = r.y;
		
		if(isHD) {
			x -= ((width * 2) - width) * 0.5f;
			width *= 2;
			y -= ((height * 2) - height) * 0.5f;
			height *= 2;
		}
		
		return new Rect(x, y, width, height);
	}

    /// <summary>
    /// Runs before Start. It picks the fonts, builds the label styles, registers the singleton,
    /// keeps the object across scene loads, adds the ad and score components and sets the starting
    /// run state.
    /// </summary>
    public void Awake()
    {
        // Screens wider than 1400 pixels get the high-resolution fonts, and the skin uses the
        // small one.
        if(Screen.width > 1400) {
            smallFont = (Font)Resources.Load("ZITZHDHiRes");	
            largeFont = (Font)Resources.Load("ZITZLargeHiRes");
            largeRedFont = (Font)Resources.Load("ZITZLargeRedHiRes");
            zombieDefenseSkin.font = smallFont;
			isHD = true;
        }        
        
        // The styles are built after the font swap, so they use the high-resolution small font on
        // HD screens.
        centerLabelStyle = new GUIStyle();
        centerLabelStyle.alignment = TextAnchor.MiddleCenter;
        centerLabelStyle.font = smallFont;
        centerLabelStyle.normal.textColor = Color.white;
        
        leftLabelStyle = new GUIStyle();
        leftLabelStyle.alignment = TextAnchor.UpperLeft;
        leftLabelStyle.font = smallFont;
        leftLabelStyle.normal.textColor = Color.white;
        leftLabelStyle.wordWrap = true;
        
		Screen.sleepTimeout = 0;		
		instance = this;
		DontDestroyOnLoad(gameObject);
		adManager = (AdManager)gameObject.AddComponent(typeof(AdManager));
		scoreManager = (ScoreManager)gameObject.AddComponent(typeof(ScoreManager));
		
		numSandbagsToPlace = 8;
		numBombsToPlace = 1;
        numSpongecakesToPlace = 1;
		NumMolotovsToThrow = 2;
        SetDefaults();		
		
		// Prefabs loaded from Resources replace whatever was assigned in the inspector.
		omaPrefab = (GameObject)Resources.Load("OmaHD");
		tokenPrefab = (GameObject)Resources.Load("TokenHD");
		candiPrefab = (GameObject)Resources.Load("CandiHD");
		zedPrefab = (GameObject)Resources.Load("ZedHD");
		
	}
    
    /// <summary>
    /// Marks all four survivors as alive and the night count as zero; PlayAgain and Awake set the
    /// item counts separately.
    /// </summary>
    private void SetDefaults()
    {
        livingSurvivors = new ArrayList();
		livingSurvivors.Add("Candi");
		livingSurvivors.Add("Token");
		livingSurvivors.Add("Oma");
		livingSurvivors.Add("Zed");
		
		nightsSurvived = 0;
    }
	
	public Localization Localization {
		get {
			return localization;	
		}
	}

	// Use this for initialization
	public void Start () {
		
		// activate the play games platform. This will custom initialize
		// our platform by setting it as the default.
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
		
		// Authenticate the local user
		if (!Social.localUser.authenticated) {
			// The callback only logs the result; nothing else waits for sign-in.
			Social.localUser.Authenticate((bool success) => {
			    Debug.Log("Login success "+success);
			});
		}

		// Overrides the timeout value of 0 set in Awake.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		localization = GetComponent<Localization>();		
		// These overwrite the inspector values, so IsPaid returns true from now on.
		isGenuine = true;
		deployment = DeploymentType.MobileDeployment;
		isFullVersion = true;

		// Scale factors from the 480x320 layout to the real screen.
		screenWidthFactor = (float)Screen.width / 480.0f;
		screenHeightFactor = (float)Screen.height / 320.0f;
		mouseWidthFactor = 1.0f / screenWidthFactor;
		mouseHeightFactor = 1.0f / screenHeightFactor;
		
		if(isFirstStart) {
			FadeInMusic();
			isFirstStart = false;
		}
		
		// From here on EndCurrentGameMode can schedule a switch, because it requires a negative
		// value.
		endGameModeTime = -1.0f;
	}
	
	public void OnGUI()
	{	

		
		// The localized loading text is fetched on the first OnGUI call, after Start has set
		// localization.
		if(loadingText == string.Empty) {
			loadingText = Instance.localization.GetString(Localization.ResourceKey.Loading);
		}
		
		GUI.skin = zombieDefenseSkin;
		
		// The overlay is drawn only while fadeAlpha is above zero. It uses the current GUI colour
		// with the fade alpha.
		if(fadeAlpha > 0)
		{			
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, fadeAlpha);	
			GUI.depth = 0;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
			
			// During Prepare the loading text is shown over the dark overlay, with a smaller box
			// on screens narrower than 600 pixels.
			if(gameMode == GameMode.Prepare) {
			        if(Screen.width >= 600) {
						 GUI.Label(new Rect(Screen.width / 2f - 20, Screen.height / 2f - 40, 120, 120), loadingText);	
					}
					else {
   					 GUI.Label(new Rect(Screen.width / 2f - 40, Screen.height / 2f - 40, 68, 80), loadingText);	
					}
			}
		}
	}
	
	// Update is called once per frame
	public void Update () {
		// Runs every frame. The Escape key (which Unity also raises for the Android back button)
		// quits the app, and the Menu key opens the menu.
		if(Input.GetKeyUp(KeyCode.Escape)) {
			Application.Quit();
		}
		
		if(Input.GetKeyUp(KeyCode.Menu)) {
			PresentMenu();
		}
	
		// Requests a switch every frame while nobody is alive. EndCurrentGameMode ignores repeats
		// while one is pending, and EndGameModeImmediate then picks Defeat.
		if(livingSurvivors.Count == 0 && CurrentGameMode != GameMode.Defeat) {
			EndCurrentGameMode();
		}
		
		// With targetFade 1, alpha rises by deltaTime, so it takes about a second to reach full
		// black. The target then flips to 0 and alpha falls back over another second, with the
		// scheduled switch landing near the peak.
		if(targetFade >= 0) {
			if(targetFade == 0) {
				fadeAlpha -= Time.deltaTime;
				if(fadeAlpha < 0) {
					fadeAlpha = 0;
				}
			}
			else {
				fadeAlpha += Time.deltaTime;
				if(fadeAlpha >= 1.0) {
					fadeAlpha = 1.0f;
					targetFade = 0;	
				}
			}
		}
		
		// The scheduled switch fires once; EndGameModeImmediate sets endGameModeTime back to -1.
		if(endGameModeTime > 0 && Time.time >= endGameModeTime)
		{
			EndGameModeImmediate();	
		}
		
		// Raising the volume is instant, not gradual: the music starts if needed and jumps to full
		// volume.
		if(targetMusicVolume >= 0) {
			if(targetMusicVolume > backMusic.volume) {
				if(!backMusic.isPlaying) {
					backMusic.Play();	
				}
				
				backMusic.volume = 1;
				targetMusicVolume = -1;
			}
			else {
				// Fading out lowers the volume by 0.25 per second, so full volume reaches zero in
				// about four seconds, and the music then stops.
				backMusic.volume -= Time.deltaTime * 0.25f;
				if(backMusic.volume <= 0) {
					backMusic.volume = 0;						
					targetMusicVolume = -1;
					backMusic.Stop();
				}
			}
			

		}
	}
	
	// Called following the update loop
	public void LateUpdate() 
	{
		// LateUpdate runs after every Update, so IsFire values set during Update this frame decide
		// whether the fire loop keeps playing.
		if(isFire)
		{
			if(!fireBurningSource.isPlaying)
			{
				fireBurningSource.loop = true;
				fireBurningSource.clip = fireBurningClip;
				fireBurningSource.Play();
			}
		}		
		else
		{
			if(fireBurningSource.isPlaying) {
				fireBurningSource.Stop();
			}
		}
		
		// Cleared each frame, so the fire sound stops in the first frame in which nothing sets it.
		isFire = false;
	}
		
	/// <summary>
	/// Lazily yields the names in livingSurvivors. Removing a survivor while this is being
	/// enumerated would make ArrayList throw.
	/// </summary>
	public IEnumerable SurvivorNames {
		get {
			foreach(string survivorName in livingSurvivors) {
				yield return survivorName;	
			}
		}
	}
	
	/// <summary>
	/// Removes the survivor by name; once the list is empty, Update starts the change to Defeat.
	/// </summary>
	public void HandleHumanKilled(Human human)
	{
		livingSurvivors.Remove(human.survivorName);
	}
	
	public void HandleZombieKilled(Zombie zombie)
	{
		totalZombiesKilled++;
	}
	
	public int TotalZombiesKilled {
		get {
			return totalZombiesKilled;	
		}
	}
	
	/// <summary>
	/// Keeps one entry per survivor name. A new name is added; for a known name the object already
	/// in the list is kept and passed to CloneTo.
	/// </summary>
	public void RegisterEquippedSurvivor(EquippedSurvivor survivor)
	{
		EquippedSurvivor existingSurvivor = GetEquippedSurvivor(survivor.SurvivorName);
		
		if(existingSurvivor == null)
		{
			equippedSurvivors.Add(survivor);
		}
		else
		{
			survivor.CloneTo(existingSurvivor);
		}
	}
	
	public EquippedSurvivor GetEquippedSurvivor(string survivorName)
	{
		EquippedSurvivor equippedSurvivorResult = null;
		
		foreach(EquippedSurvivor survivor in equippedSurvivors)
		{
			if(survivor.SurvivorName == survivorName) {
				equippedSurvivorResult = survivor;
				break;
			}
		}
		
		return equippedSurvivorResult;
	}
	
	/// <summary>
	/// Rebuilds the list when it is missing or its size differs from weaponObjects. Rebuilding
	/// resets every stock count to its default.
	/// </summary>
	public IEnumerable Weapons {
		get {
			if(weapons == null || weapons.Count != weaponObjects.Length) {
				BuildWeapons();
			}
			
			foreach(Weapon weapon in weapons) {
				yield return weapon;	
			}
		}
	}
	
	/// <summary>
	/// Searches the list built by BuildWeapons and returns null when no weaponName matches.
	/// </summary>
	public Weapon GetWeapon(string name)
	{
		Weapon weaponResult = null;
		
		foreach(Weapon weapon in weapons)
		{
			if(weapon.weaponName == name) {
				weaponResult = weapon;
				break;
			}
		}
		
		return weaponResult;
	}
	
	public IEnumerable EquippedSurvivors {
		get {
			foreach(EquippedSurvivor survivor in equippedSurvivors) {
				yield return survivor;	
			}
		}
	}
	
	/// <summary>
	/// Builds the weapon list from the Weapon components on weaponObjects. It sets their stock on
	/// those same components: 4 of ".22 Pistol", 1 of "9mm Glock 17" and 0 of any other.
	/// </summary>
	private void BuildWeapons() {
		weapons = new ArrayList();
		
		foreach(GameObject weaponObject in weaponObjects) {
			
			Weapon weapon = (Weapon)weaponObject.GetComponent(typeof(Weapon));
			
			if(weapon.weaponName == ".22 Pistol") {
				weapon.NumInInventory = 4;
			}
			else if(weapon.weaponName == "9mm Glock 17") {
				weapon.NumInInventory = 1;
			}
			else {
				weapon.NumInInventory = 0;
			}
			weapons.Add(weapon);	
		}	
	}
}	
