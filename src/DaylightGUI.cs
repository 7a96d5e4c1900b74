/*
 * Runs the daytime screen: each living survivor gets a search-hours slider, the screen shows what
 * the search found, and then it credits supplies and starts the night. OnGUI draws the sliders and
 * the Done/OK button. Pressing Done sets a time one second ahead, and Update switches to the
 * results view once that time passes, so the loading text gets a frame to show first. Update then
 * calls ResolveSearch once and fades the found items in one after another. After OK it writes the
 * supply counts and slider hours to Globals a single time, guarded by hasCredited.
 */
using UnityEngine;
using System.Collections;

public class DaylightGUI : MonoBehaviour {
	public GUIText numBombsText;
	public GUIText numSpongecakesText;
	public GUIText numSandbagsText;
	public GUIText numMolotovsText;
	public GUIText tobySearchHoursText;
	public GUIText zedSearchHoursText;
	public GUIText candiSearchHoursText;
	public GUIText omaSearchHoursText;
	public GUITexture searchResultImage;
	public GUIText searchResultText;
	public GUIText searchResultsHeader;
	public GUIText prepareText;
	public GUIText searchText;
	public GUIText searchingText;
	
	public GameObject candi;
	public GameObject oma;
	public GameObject zed;
	public GameObject toby;
	public GameObject bombIcon;
	public GameObject sandbagIcon;
	public GameObject molotovIcon;
	public GameObject spongecakeIcon;
	public GameObject[] foundItemImages;
	
	public GUIText loadingText;
	
	/// <summary>
	/// The four build counts are recomputed from the sliders on each OnGUI pass before results, and
	/// Update reads them once when crediting.
	/// </summary>
	private int numSandbagsToBuild;
	private int numBombsToBuild;
	private int numSpongecakesToBuild;
	private int numMolotovsToBuild;
	private bool isDone = false;
	private bool isShowingResults = false;
	/// <summary>
	/// Null until ResolveSearch runs; Update tests for null so that the results setup happens only
	/// once.
	/// </summary>
	private ArrayList itemsFound;
	/// <summary>
	/// Index of the found item shown large in the centre; it only moves forward, one item per
	/// four-second fade cycle.
	/// </summary>
	private int resultViewIndex = 0;
	private bool hasCredited = false;
	
	// Visibility booleans (dataStore)
	private bool isTobyAlive;
	private bool isOmaAlive;
	private bool isZedAlive;
	private bool isCandiAlive;
	
	// Sliders
	private float tobySearchHours = 8.0f;
	private float zedSearchHours = 8.0f;
	private float candiSearchHours = 8.0f;
	private float omaSearchHours = 8.0f;
	
	/// <summary>
	/// Objects are kept here because FindGameObjectsWithTag only finds active objects, and these
	/// are deactivated in Start.
	/// </summary>
	private ArrayList resultsObjects = new ArrayList();
	
	/// <summary>
	/// While true, the Done/OK button is hidden. It is cleared once the last item has faded out, or
	/// at once when nothing was found.
	/// </summary>
	private bool isPresentingResults = false;
	// This is used to control the delay for calculating the results so that the loading text can be displayed first.
	private float showResultsTime = -1;
	private bool isTransitioningToResults = false;
	
	/// <summary>
	/// These three arrays run parallel to foundItemImages: the target alpha, the current alpha and
	/// the SmoothDamp velocity of each thumbnail.
	/// </summary>
	private float[] foundItemTargetAlphas;
	private float[] foundItemCurrentAlphas;
	private float[] foundItemAlphaSpeeds;
	private float previousItemFadeInTime = 0.0f;
	
	// For iOS
	Rect doneButtonRect;
	
	private void Start() {
		prepareText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.Prepare);
		searchText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.Search);
		searchingText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.Searching);
		
		// For iOS
		float buttonWidth = 120;
		// The base 120x70 button grows in proportion above 1024x768, so at 2048 wide the width
		// becomes 240. The rect sits 10 pixels in from the bottom-right corner.
		if (Screen.width > 1024) {
			buttonWidth = buttonWidth * Screen.width / 1024;
		}
		float buttonHeight = 70;
		if (Screen.height > 768) {
			buttonHeight = buttonHeight * Screen.height / 768;
		}
		doneButtonRect = new Rect(Screen.width - buttonWidth - 10, Screen.height - buttonHeight - 10.0f, buttonWidth, buttonHeight);	
		// End for iOS
		
		GameObject[] resultsObjectsArray = GameObject.FindGameObjectsWithTag("Results");
		foreach (GameObject resultsObject in resultsObjectsArray) {
			resultsObjects.Add(resultsObject);
			resultsObject.SetActive(false);
		}
		
		// If Globals.Instance is missing, every survivor counts as alive.
		isTobyAlive = Globals.Instance == null ? true : Globals.Instance.IsAlive("Token");
		isOmaAlive = Globals.Instance == null ? true : Globals.Instance.IsAlive("Oma");
		isCandiAlive = Globals.Instance == null ? true : Globals.Instance.IsAlive("Candi");
		isZedAlive = Globals.Instance == null ? true : Globals.Instance.IsAlive("Zed");
		
		// On screens wider than 900 pixels the four portraits are drawn at double scale.
		if (Screen.width > 900) {
			candi.transform.localScale = new Vector3(2.0f, 2.0f, 1);
			oma.transform.localScale = new Vector3(2.0f, 2.0f, 1);
			zed.transform.localScale = new Vector3(2.0f, 2.0f, 1);
			toby.transform.localScale = new Vector3(2.0f, 2.0f, 1);
		}
		
		// A survivor's portrait, item icon, hours text and count text are all shown or hidden
		// together.
		toby.SetActive(isTobyAlive);
		bombIcon.SetActive(isTobyAlive);
		tobySearchHoursText.gameObject.SetActive(isTobyAlive);
		numBombsText.gameObject.SetActive(isTobyAlive);
		
		zed.SetActive(isZedAlive);
		sandbagIcon.SetActive(isZedAlive);
		zedSearchHoursText.gameObject.SetActive(isZedAlive);
		numSandbagsText.gameObject.SetActive(isZedAlive);
		
		candi.SetActive(isCandiAlive);
		spongecakeIcon.SetActive(isCandiAlive);
		candiSearchHoursText.gameObject.SetActive(isCandiAlive);
		numSpongecakesText.gameObject.SetActive(isCandiAlive);
		
		oma.SetActive(isOmaAlive);
		molotovIcon.SetActive(isOmaAlive);
		omaSearchHoursText.gameObject.SetActive(isOmaAlive);
		numMolotovsText.gameObject.SetActive(isOmaAlive);
		
		// Sliders resume the hours chosen on the previous day; otherwise they stay at 8.
		if (Globals.Instance != null) {
			tobySearchHours = Globals.Instance.previousTobySearchHours;
			omaSearchHours = Globals.Instance.previousOmaSearchHours;
			zedSearchHours = Globals.Instance.previousZedSearchHours;
			candiSearchHours = Globals.Instance.previousCandiSearchHours;
		}
		
		// Thumbnails start as fully transparent grey, which matches the zeroed alpha arrays
		// created below.
		Color foundItemColor = new Color(0.5f, 0.5f, 0.5f, 0);
		foreach (GameObject foundItemImage in foundItemImages) {
			foundItemImage.GetComponent<GUITexture>().color = (foundItemColor);
		}
		foundItemCurrentAlphas = new float[foundItemImages.Length];
		foundItemTargetAlphas = new float[foundItemImages.Length];
		foundItemAlphaSpeeds = new float[foundItemImages.Length];
		
		loadingText.enabled = false;
	}
	
	private void Update() {
		// Runs on the first frame after the Done delay ends. After that, itemsFound is no longer
		// null, so this block is skipped.
		if (isShowingResults && itemsFound == null) {
			previousItemFadeInTime = Time.time;
			foreach (GameObject go in resultsObjects) {
				go.SetActive(true);
			}
			
			// Planning objects are not stored, so they are not reactivated by this class.
			GameObject[] planningObjectsArray = GameObject.FindGameObjectsWithTag("Planning");
			foreach (GameObject planningObject in planningObjectsArray) {
				planningObject.SetActive(false);
			}
			
			ResolveSearch();
			// ResolveSearch returns at most 4 items, so foundItemImages needs at least that many
			// entries.
			for (int i = 0; i < itemsFound.Count; ++i) {
				foundItemImages[i].GetComponent<GUITexture>().texture = ((Weapon) itemsFound[i]).panelTexture;
			}
			
			// With no results to cycle through, both flags are cleared so the OK button appears
			// straight away.
			if (!Globals.Instance.IsGenuine) {
				searchResultsHeader.text = "No items found because this install\ndoes not appear to be purchased\nor because the Google Market\ncan't be reached";
				searchResultText.enabled = false;
				searchResultImage.enabled = false;
				isPresentingResults = isTransitioningToResults = false;
			} else if (itemsFound.Count == 0) {
				searchResultsHeader.text = Globals.Instance.localization.GetString(Localization.ResourceKey.FoundNothing);
				searchResultText.enabled = false;
				searchResultImage.enabled = false;
				isPresentingResults = isTransitioningToResults = false;
			} else {
				searchResultsHeader.text = Globals.Instance.localization.GetString(Localization.ResourceKey.YouFound);
				// Only the first thumbnail starts fading in; the rest follow as resultViewIndex
				// advances.
				foundItemTargetAlphas[0] = 1f;
			}
		}
		
		// hasCredited makes this run once, even though isDone stays true. Sandbags replace the
		// stored count, while the other three items add to what is carried over. Hours are
		// truncated to whole numbers.
		if (isDone && !hasCredited) {
			hasCredited = true;
			Globals.Instance.NumSandbagsToPlace = numSandbagsToBuild;
			Globals.Instance.NumMolotovsToThrow += numMolotovsToBuild;
			Globals.Instance.NumSpongecakesToPlace += numSpongecakesToBuild;
			Globals.Instance.NumBombsToPlace += numBombsToBuild;
			
			Globals.Instance.previousTobySearchHours = (int)tobySearchHours;
			Globals.Instance.previousOmaSearchHours = (int)omaSearchHours;
			Globals.Instance.previousZedSearchHours = (int)zedSearchHours;
			Globals.Instance.previousCandiSearchHours = (int)candiSearchHours;
			
			Globals.Instance.BeginNight();
			Globals.Instance.EndCurrentGameMode();
		} else if (itemsFound != null && itemsFound.Count > 0) {
			// Each item gets a four-second cycle: its alpha rises from 0 to 1 over two seconds,
			// then falls back to 0. For example, 3 seconds in, the alpha is 1 - (3 - 2) / 2 = 0.5.
			// After four seconds the next item begins, and the last item stays at alpha 0.
			float searchResultImageAlpha = 0f;
			if (Time.time - previousItemFadeInTime <= 2f) {
				searchResultImageAlpha = Mathf.Clamp((Time.time - previousItemFadeInTime) / 2f, 0, 1);
			} else if (Time.time - previousItemFadeInTime <= 4f) {
				searchResultImageAlpha = Mathf.Clamp(1 - (Time.time - previousItemFadeInTime - 2f) / 2f, 0, 1);
			} else {
				if (resultViewIndex < itemsFound.Count - 1) {
					++resultViewIndex;
					foundItemTargetAlphas[resultViewIndex] = 1f;
					previousItemFadeInTime = Time.time;
				}
			}
			searchResultImage.color = new Color(0.5f, 0.5f, 0.5f, searchResultImageAlpha);
			if (resultViewIndex < 0) {
				resultViewIndex = 0;
			}
			if (resultViewIndex >= itemsFound.Count) {
				resultViewIndex = itemsFound.Count - 1;
			}
			
			// Once the last item has faded, its name is hidden and isPresentingResults is cleared
			// so that OK shows.
			if (resultViewIndex == itemsFound.Count - 1 && Time.time - previousItemFadeInTime > 4f) {
		        // We've already faded out again, so hide the GUIText
				searchResultText.enabled = false;
				isPresentingResults = false;
			}
			
			UpdateViewedItem(resultViewIndex);
			
			// Cross-fade the found items list
			for (int i = 0; i < itemsFound.Count; ++i) {
				if (foundItemTargetAlphas[i] != foundItemCurrentAlphas[i]) {
					foundItemCurrentAlphas[i] = Mathf.SmoothDamp(foundItemCurrentAlphas[i], foundItemTargetAlphas[i], ref foundItemAlphaSpeeds[i], 1.0f);
					foundItemImages[i].GetComponent<GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, foundItemCurrentAlphas[i]);
				}
			}
		}
		// The loading text stays on from the Done press until UpdateViewedItem, or the no-results
		// branch, clears the flag.
		loadingText.enabled = isTransitioningToResults;
		// showResultsTime starts at -1, so this fires only after Done sets it.
		if (showResultsTime > 0f && Time.time >= showResultsTime) {
			isShowingResults = true;
		}
	}
	
	/// <summary>
	/// Zero scale and position z 0.5 leave the GUITexture placed by pixelInset alone, as a
	/// 128-pixel square in the centre of the screen. At 1024x768 the inset starts at (448, 320).
	/// Clearing isTransitioningToResults here hides the loading text.
	/// </summary>
	public void UpdateViewedItem(int index) {
		Weapon viewedWeapon = (Weapon) itemsFound[index];
		
		searchResultText.text = viewedWeapon.weaponName;
		searchResultImage.texture = viewedWeapon.panelTexture;
		
		int spriteSize = 128;
		
		searchResultImage.gameObject.transform.position = new Vector3(0, 0, 0.5f);
		searchResultImage.gameObject.transform.localScale = Vector3.zero;
		searchResultImage.pixelInset = new Rect(Screen.width / 2 - spriteSize / 2, Screen.height / 2 - spriteSize / 2, spriteSize, spriteSize);
		
		isTransitioningToResults = false;
	}
	
	private void OnGUI() {
		if (!Globals.Instance.IsMenuVisible) {
			GUI.skin = Globals.Instance.zombieDefenseSkin;
			if (Globals.Instance == null || !Globals.Instance.IsHelpVisible) {
				if (isShowingResults) {
					
				} else if (!isTransitioningToResults) {
					// A dead survivor's hours are forced to 0.
					if (isTobyAlive) {
		    			tobySearchHours = GUI.HorizontalSlider(new Rect(Screen.width * 0.32f, Screen.height * (0.180f), Screen.width * 0.5f, Screen.height * 0.15f), tobySearchHours, 0f, 12f);
					} else {
						tobySearchHours = 0;
					}
					
					if (isZedAlive) {
		    			zedSearchHours = GUI.HorizontalSlider(new Rect(Screen.width * 0.32f, Screen.height * (0.380f), Screen.width * 0.5f, Screen.height * 0.15f), zedSearchHours, 0f, 12f);
					} else {
						zedSearchHours = 0;
					}
		
					if (isCandiAlive) {
		    			candiSearchHours = GUI.HorizontalSlider(new Rect(Screen.width * 0.32f, Screen.height * 0.580f, Screen.width * 0.5f, Screen.height * 0.15f), candiSearchHours, 0f, 12f);
					} else {
						candiSearchHours = 0;
					}

					if (isOmaAlive) {
		    			omaSearchHours = GUI.HorizontalSlider(new Rect(Screen.width * 0.32f, Screen.height * (0.780f), Screen.width * 0.5f, Screen.height * 0.15f), omaSearchHours, 0f, 12f);
					} else {
						omaSearchHours = 0;
					}
					
					// Calculate the number of bricks that need to be built and add them to our total
					numSandbagsToBuild = isZedAlive ? (int) ((12 - (int)zedSearchHours) / 1.3f) : 0;
					numBombsToBuild = isTobyAlive ? (int) ((12 - (int)tobySearchHours) / 6.0f) : 0;
					numSpongecakesToBuild = isCandiAlive ? (int) ((12 - (int)candiSearchHours) / 6.0f) : 0;
					numMolotovsToBuild = isOmaAlive ? (int) ((12 - (int)omaSearchHours) / 6.0f) : 0;
					
					UpdateHoursText(tobySearchHoursText, (int)tobySearchHours);
					UpdateHoursText(zedSearchHoursText, (int)zedSearchHours);
					UpdateHoursText(candiSearchHoursText, (int)candiSearchHours);
					UpdateHoursText(omaSearchHoursText, (int)omaSearchHours);
					UpdateNumToBuildText(numSandbagsText, numSandbagsToBuild);
					UpdateNumToBuildText(numBombsText, numBombsToBuild);
					UpdateNumToBuildText(numSpongecakesText, numSpongecakesToBuild);
					UpdateNumToBuildText(numMolotovsText, numMolotovsToBuild);
				}
				
				// The first press starts the one-second delay before results. The second press,
				// labelled OK, sets isDone.
				if (!isTransitioningToResults && !isPresentingResults) {
					if (GUI.Button(doneButtonRect, isShowingResults ? Globals.Instance.localization.GetString(Localization.ResourceKey.OK) : Globals.Instance.localization.GetString(Localization.ResourceKey.Done))) {
						if (!isShowingResults) {
							isTransitioningToResults = true;
							showResultsTime = Time.time + 1f;
							isPresentingResults = true;
						} else {
							isDone = true;
						}
					}
				}
			}
		}
	}
	
	private void UpdateNumToBuildText(GUIText text, int numToBuild) {
		// The value 11 is written with its digits spaced apart; any other count is shown as "x N".
		if (numToBuild == 11) {
			text.text = "x 1 1";
		} else {
			text.text = "x " + numToBuild;
		}
	}

	private void UpdateHoursText(GUIText text, int numHours) {
		// Besides the spaced 11, counts above 1 use the plural word, 1 uses the singular and 0
		// uses the localized "None" string.
		if (numHours == 11) {
			text.text = "1 1 " + Globals.Instance.localization.GetString(Localization.ResourceKey.Hours);
		} else if (numHours > 1) {
			text.text = string.Format("{0:d} {1}", numHours, Globals.Instance.localization.GetString(Localization.ResourceKey.Hours));
		} else if (numHours == 1) {
			text.text = string.Format("1 " + Globals.Instance.localization.GetString(Localization.ResourceKey.Hour));
		} else {
			text.text = string.Format(Globals.Instance.localization.GetString(Localization.ResourceKey.None));
		}
	}
	
	private void ResolveSearch() {
		itemsFound = new ArrayList();
		if (Globals.Instance.IsGenuine) {
			// This is to balance how quickly these items appear so that the riot shotgun and T-Mac
			// don't always show up before other items after one day of searching
			float searchTime = tobySearchHours * 1.2f + zedSearchHours * 0.8f + omaSearchHours * 1.5f + candiSearchHours * 0.5f;
			searchTime *= 1.0f/4.0f; // Items take longer to appear now
			searchTime = Mathf.Clamp(searchTime, 0, 12); // Can't search for more than 12 hours at a time
			
			// Backup current Weapon NumInInventories in case the random search keeps consuming them
			Hashtable ownedBackup = new Hashtable();
			foreach (Weapon weapon in Globals.Instance.Weapons) {
				ownedBackup[weapon] = weapon.NumInInventory;
			}
			// Whether a search can find more than a lone Glock, so that the retries below can end
			bool canFindMore = false;
			// The search repeats only for unpaid players with positive search time and something
			// findable. It goes again while nothing was found, or only a lone Glock.
			do {
				// Restore backup ownership list, and forget what the discarded search found
				foreach (Weapon weapon in Globals.Instance.Weapons) {
					weapon.NumInInventory = (int) ownedBackup[weapon];
				}
				itemsFound.Clear();
				
				// Get new items
				foreach (Weapon weapon in (Globals.Instance.Weapons)) {
					if (Globals.Instance.NightsSurvived >= weapon.minFindDay) {
						// Once set, this stays true across retries, since it is never reset.
						canFindMore |= weapon.NumInInventory < 4 && weapon.weaponName != "9mm Glock 17";
						float numHoursForOneDay = 2;
						// The scale is searchTime / 6, so a searchTime of 8 gives 1.333. Unpaid
						// players get at least 0.166.
						float probabilityForCurrentHour = searchTime / 12f * numHoursForOneDay;
						if (!Globals.Instance.IsPaid && probabilityForCurrentHour < 0.166f) {
							probabilityForCurrentHour = 0.166f;
						}
						// Multiplying by the weapon's findChancePerDay gives the chance of finding
						// it, so 0.3 × 1.333 gives 0.4. Each weapon is capped at 4 in inventory.
						float upperProb = weapon.findChancePerDay * probabilityForCurrentHour;
						if (Random.value <= upperProb && weapon.NumInInventory < 4) {
							itemsFound.Add(weapon);
							weapon.NumInInventory = weapon.NumInInventory + 1;
						}
					}
					// A single search yields at most four items.
					if (itemsFound.Count == 4) {
						break;
					}
				}
			} while (searchTime > 0 && !Globals.Instance.IsPaid && canFindMore && (itemsFound.Count == 0 || (itemsFound.Count == 1 && ((Weapon)itemsFound[0]).weaponName == "9mm Glock 17"))); // Only for those who haven't bought/rated the app yet.
		}
		
		// Lock it in
		Globals.Instance.SaveGame();
	}
}
