/*
 * Runs the daytime search screen. The player picks how many of the 12 daylight hours to spend
 * searching, either by dragging anywhere or with a slider, and the rest of the hours become
 * barricade setup time. The first button press rolls the finds through ResolveSearch, then pages
 * through a list of what was found. The second press starts the night. OnGUI only sets the isDone
 * flag, and Update acts on it on the next frame, so the button works as a two-step state machine
 * driven by isShowingSearchResults.
 */
using UnityEngine;
using System.Collections;

public class SearchGUI : MonoBehaviour {

	private float hoursToSearch = 1;
	private int wholeHoursToSearch = 1;
	private Vector2 beginDragPos;
	private float beginHoursToSearch;
	private Color moonColor = new Color(1, 1, 1, 1);
	private Color sunColor = new Color(1, 1, 1, 1);
	private Color maskColor = new Color(0.74f, 0.30f, 0.01f, 0);
	public GUITexture moonImage;
	public GUITexture sunImage;
	public GUITexture backgroundMask;
	public Texture2D cakeTexture;
	public Texture2D bombTexture;
	public Texture2D molotovTexture;
	private GameObject helpButton;
	public GUIText searchHoursText;
	public GUIText setupHoursText;
	public GUIText searchResultsHeader;
	public GUIText searchResultText;
	public GUITexture searchResultImage;
	private bool isShowingSearchResults;
	private ArrayList itemsFound;
	private bool isDone;
	/// <summary>
	/// Counts captured in Start. The number found is worked out later as the global count minus
	/// these.
	/// </summary>
	private int initialNumberOfBombs;
	private int initialNumberOfSpongecakes;
	private int initialNumberOfMolotovs;
	private int resultViewIndex;
	/// <summary>
	/// Holds the string keys "Bombs", "Spongecakes" and "Molotovs" first, then Weapon objects.
	/// UpdateViewedItem tells them apart by type.
	/// </summary>
	private ArrayList viewItems;
	private int numBombsFound;
	private int numSpongecakesFound;
	private int numMolotovsFound;

	public void Start() {
		beginDragPos.x = -1;
		// Goes through the setter, so the labels, sky colours and sandbag count are set from the
		// start. The text and image fields must already be assigned.
		HoursToSearch = 8;
		isShowingSearchResults = false;

		if (Globals.Instance != null) {
			initialNumberOfBombs = Globals.Instance.NumBombsToPlace;
			initialNumberOfSpongecakes = Globals.Instance.NumSpongecakesToPlace;
			initialNumberOfMolotovs = Globals.Instance.NumMolotovsToThrow;
		}

		helpButton = GameObject.Find("/HelpButton");
	}

	private float HoursToSearch {
		get { return hoursToSearch; }
		// Clamps to 1–12, rounds to whole hours for the labels and the sandbag count, and keeps
		// the unrounded value for the find odds and the fade. Example at 8 hours: setup is 4
		// hours, giving 16 sandbags. The fade value is t = (7/12)^3 ≈ 0.199, so the moon alpha is
		// about 0.199, the sun alpha about 0.801 and the mask alpha about 0.089.
		set {
			hoursToSearch = value;
			hoursToSearch = Mathf.Clamp(hoursToSearch, 1, 12);

			wholeHoursToSearch = Mathf.RoundToInt(hoursToSearch);
			int hoursToSetUpDefense = 12 - wholeHoursToSearch;

			searchHoursText.text = "Search time: " + wholeHoursToSearch + (wholeHoursToSearch > 1 ? " hours" : " hour");

			if (hoursToSetUpDefense == 0) {
				setupHoursText.text = "Setup defense time: none";
			} else {
				setupHoursText.text = "Setup defense time: " + hoursToSetUpDefense + (hoursToSetUpDefense > 1 ? " hours" : " hour");
			}

			float t = (hoursToSearch - 1) / 12;
			t = t * t * t;

			moonColor.a = t;
			sunColor.a = 1 - t;
			moonImage.color = moonColor;
			sunImage.color = sunColor;
			maskColor.a = t * 0.45f;
			backgroundMask.color = maskColor;

			if (Globals.Instance != null) {
				Globals.Instance.NumSandbagsToPlace = (12 - wholeHoursToSearch) * 4;
			}
		}
	}

	public void Update() {
		// The flag is cleared straight away, so one button press advances exactly one step.
		if (isDone) {
			isDone = false;
			if (!isShowingSearchResults) {
				isShowingSearchResults = true;
				helpButton.SetActive(false);

				moonColor.a = 0;
				moonImage.color = moonColor;
				// The sun is also given the moon colour, which now has zero alpha, so both images
				// disappear behind the results.
				sunImage.color = moonColor;

				ResolveSearch();
				// ResolveSearch changes the global counts, so these differences must be taken
				// after it runs.
				numBombsFound = Globals.Instance.NumBombsToPlace - initialNumberOfBombs;
				numSpongecakesFound = Globals.Instance.NumSpongecakesToPlace - initialNumberOfSpongecakes;
				numMolotovsFound = Globals.Instance.NumMolotovsToThrow - initialNumberOfMolotovs;

				// When nothing was found, viewItems stays null, so the result panel below is never
				// shown and only the header text appears.
				if (itemsFound.Count == 0 && numBombsFound == 0 && numSpongecakesFound == 0 && numMolotovsFound == 0) {
					searchResultsHeader.text = "You found no useful items in the day's search";
				} else {
					searchResultsHeader.text = "You found:";
					searchResultsHeader.transform.position = new Vector3(searchResultsHeader.transform.position.x, 0.9f, searchResultsHeader.transform.position.z);
					resultViewIndex = 0;
					viewItems = new ArrayList();

					if (numBombsFound > 0) {
						viewItems.Add("Bombs");
					}

					if (numSpongecakesFound > 0) {
						viewItems.Add("Spongecakes");
					}

					if (numMolotovsFound > 0) {
						viewItems.Add("Molotovs");
					}

					foreach (Weapon w in itemsFound) {
						viewItems.Add(w);
					}
				}
			} else {
				Globals.Instance.BeginNight();
				Globals.Instance.EndCurrentGameMode();
			}
		}

		if (Globals.Instance != null) {
			bool visible = !Globals.Instance.IsHelpVisible && !isShowingSearchResults;
			searchHoursText.gameObject.SetActive(visible);
			setupHoursText.gameObject.SetActive(visible);
		}

		if (!isShowingSearchResults) {
			searchResultsHeader.enabled = searchResultImage.enabled = searchResultText.enabled = false;

			if (Input.GetMouseButtonDown(0)) {
				beginDragPos = Input.mousePosition;
				beginHoursToSearch = hoursToSearch;
			}

			if (Input.GetMouseButton(0)) {
				float dragDist = Input.mousePosition.x - beginDragPos.x;
				// The drag is measured from where the press began and scaled so that one full
				// screen width equals 18 hours. Example: dragging half the screen to the right
				// from 8 hours gives 8 + 9 = 17, which is clamped to 12.
				HoursToSearch = beginHoursToSearch + (dragDist / Screen.width) * 18;
			}
		} else {
			if (viewItems != null) {
				searchResultsHeader.enabled = searchResultImage.enabled = searchResultText.enabled = true;

				// Keeps the index inside the list before it is used, because OnGUI may change it
				// between frames.
				if (resultViewIndex < 0) {
					resultViewIndex = 0;
				}

				if (resultViewIndex >= viewItems.Count) {
					resultViewIndex = viewItems.Count - 1;
				}

				UpdateViewedItem(resultViewIndex);
			}
		}
	}

	/// <summary>
	/// Sets the caption and image for one entry. Weapons are drawn at 128 pixels and the consumable
	/// counts at 64, centred through pixelInset. The transform is zeroed so that only the pixel
	/// inset places the image. Example on a 1280×720 screen: a weapon has its inset at (576, 296).
	/// </summary>
	public void UpdateViewedItem(int index) {
		object resultItem = viewItems[index];
		int imageSize = 64;

		if (resultItem is Weapon) {
			searchResultText.text = ((Weapon) resultItem).weaponName;
			searchResultImage.texture = ((Weapon) resultItem).panelTexture;
			imageSize = 128;
		} else if (resultItem is string && (string) resultItem == "Bombs") {
			if (numBombsFound == 1) {
				searchResultText.text = "A radio detonated bomb";
			} else {
				searchResultText.text = numBombsFound + " radio detonated bombs";
			}
			searchResultImage.texture = bombTexture;
		} else if (resultItem is string && (string) resultItem == "Spongecakes") {
			if (numSpongecakesFound == 1) {
				searchResultText.text = "A cream filled sponge cake";
			} else {
				searchResultText.text = numSpongecakesFound + " cream filled sponge cakes";
			}
			searchResultImage.texture = cakeTexture;
		} else if (resultItem is string && (string) resultItem == "Molotovs") {
			if (numMolotovsFound == 1) {
				searchResultText.text = "A molotov cocktail";
			} else {
				searchResultText.text = numMolotovsFound + " molotov cocktails";
			}
			searchResultImage.texture = molotovTexture;
		}

		searchResultImage.gameObject.transform.position = new Vector3(0, 0, 3);
		searchResultImage.gameObject.transform.localScale = Vector3.zero;
		searchResultImage.pixelInset = new Rect(Screen.width / 2 - imageSize / 2, Screen.height / 2 - imageSize / 2, imageSize, imageSize);
	}

	public void OnGUI() {
		if (Globals.Instance != null) {
			GUI.skin = Globals.Instance.zombieDefenseSkin;
		}

		bool visible = Globals.Instance == null || !Globals.Instance.IsHelpVisible;

		if (visible) {
			if (!isShowingSearchResults) {
				// The setter runs on every OnGUI call, so the slider and the drag both write the
				// same value.
				HoursToSearch = GUI.HorizontalSlider(new Rect(Screen.width * 0.5f - 200, Screen.height * 0.312f, 400, 50), HoursToSearch, 1, 12);
			}

			if (GUI.Button(new Rect(Screen.width * 0.5f - (60 / 2), Screen.height * 0.81f, 60, 42), !isShowingSearchResults ? "SEARCH" : "DONE")) {
				isDone = true;
			}

			if (isShowingSearchResults && viewItems != null) {
				// The arrow buttons are only drawn when there is an entry to move to, which keeps
				// the index within the list.
				if (resultViewIndex > 0 && GUI.Button(new Rect(30, Screen.height * 0.5f - 21, 60, 42), "<")) {
					resultViewIndex--;
				}

				if (resultViewIndex < viewItems.Count - 1 && GUI.Button(new Rect(Screen.width - 60, Screen.height * 0.5f - 21, 58, 42), ">")) {
					resultViewIndex++;
				}
			}
		}
	}

	/// <summary>
	/// Rolls for weapons until the result is acceptable, then rolls once each for a bomb, a cake
	/// and a firebomb, and saves the game. Inventory counts are recorded first so that every retry
	/// starts from the same inventory.
	/// </summary>
	private void ResolveSearch() {
		Hashtable originalNumbersOfEachWeapon = new Hashtable();
		
		foreach (Weapon w in Globals.Instance.Weapons) {
			originalNumbersOfEachWeapon[w] = w.NumInInventory;
		}
		
		bool repeat = true;
		while(repeat) {
			foreach (Weapon w in Globals.Instance.Weapons) {
				w.NumInInventory = (int) originalNumbersOfEachWeapon[w];
			}

			itemsFound = new ArrayList();
			
			foreach (Weapon w in Globals.Instance.Weapons) {
				if (Globals.Instance.NightsSurvived >= w.minFindDay) {
					// Eight hours gives tod = 1.333, so a weapon with a daily find chance of 0.3
					// is found with probability 0.4. When IsPaid is false, tod has a floor of
					// 0.166.
					float tod = (hoursToSearch / 12) * 2;
					if (!Globals.Instance.IsPaid && tod < 0.166f) {
						tod = 0.166f;
					}
					float chanceOfFind = w.findChancePerDay * tod;
					
					// A weapon is never found once four are already held, and at most four weapons
					// are found in one search.
					if (Random.value <= chanceOfFind && w.NumInInventory < 4) {
						itemsFound.Add(w);
						w.NumInInventory++;
					}
				}
				
				if (itemsFound.Count == 4) {
					break;
				}
			}

			// When IsPaid is false, the rolls are repeated until the result is something other
			// than nothing or that one named weapon on its own.
			repeat = !Globals.Instance.IsPaid && (itemsFound.Count == 0 || (itemsFound.Count == 1 && ((Weapon) itemsFound[0]).weaponName == "9mm Glock 17"));
		}
		
		// Each consumable is found at most once per search. Before night 8 the base odds are 1.0,
		// so the chance equals the searched fraction of the day. Example on night 10 with 6 hours:
		// 0.35 × 0.5 = 0.175.
		float bombChance = 0.35f;
		if (Globals.Instance.NightsSurvived < 8) {
			bombChance = 1.0f;
		}
		
		if (Random.value <= bombChance * (hoursToSearch / 12)) {
			Globals.Instance.NumBombsToPlace++;
		}

		float cakeChance = 0.55f;

		if (Random.value <= cakeChance * (hoursToSearch / 12)) {
			Globals.Instance.NumSpongecakesToPlace++;
		}
		
		float molotovChance = 0.35f;
		if (Globals.Instance.NightsSurvived < 8) {
			molotovChance = 1.0f;
		}
		
		if (Random.value <= molotovChance * (hoursToSearch / 12)) {
			Globals.Instance.NumMolotovsToThrow++;
		}

		Globals.Instance.SaveGame();
	}
}
