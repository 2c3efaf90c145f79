/*
 * Holds the player's items as stacks in a fixed array and draws them as a collapsible, paged list
 * in the top right corner. New stacks are cloned by id from the inspector's templates; AddItem
 * fills existing stacks before opening new ones, and DeleteItem empties stacks in order and closes
 * the gaps. Choosing an entry makes it the selection, which builds a Usage from its UsageInfo and
 * renders its description as HTML for other GUI code to fetch through the GetSelected methods.
 */
using UnityEngine;

[System.Serializable]
public class ItemTemplate {
	public string id;	// should be URL-safe so if I ever find a need to transmit it, I can
	public string name;
	public string desc;
	public string iconName;
	public UsageInfo usageInfo;
	/// <summary>
	/// Copied by Clone, so a template's own count becomes the starting size of a stack made from
	/// it.
	/// </summary>
	private int _curStackSize = 1;
	public int maxStackSize = 1;

	public ItemTemplate Clone() {
		// MemberwiseClone shares the usage info object, so it is copied separately to keep
		// per-stack changes off the template.
		var copy = this.MemberwiseClone() as ItemTemplate;
		if (usageInfo != null)
			copy.usageInfo = usageInfo.Clone();
		return copy;
	}

	public int curStackSize {
		get { return _curStackSize; }
		set { _curStackSize = value; }
	}
}

public class Inventory : MonoBehaviour {
	public static Inventory instance;

	public GUISkin skin;
	public GUISkin extraStyles;
	public Texture downArrow, upArrow;
	/// <summary>
	/// Looked up by id in MakeItem; with duplicate ids the first wins.
	/// </summary>
	public ItemTemplate[] itemTemplates;
	private bool isOpen;
	private float openTimestamp;
	private Rect inventoryWindowPos;
	private Vector2 knownScreenSize = new Vector2(-1.0f, -1.0f);
	/// <summary>
	/// Absolute index into items, or -1 for none; the grid works with page-relative indices derived
	/// from it.
	/// </summary>
	private int selectedIdx = -1;
	private ItemTemplate[] items;
	/// <summary>
	/// Stacks in use, packed at the start of items.
	/// </summary>
	private int nItems;
	/// <summary>
	/// Reset in Update so one key press toggles the window once per frame, although OnGUI runs
	/// several times a frame and both OnGUI and the window callback test the shortcut.
	/// </summary>
	private bool usedShortcutKeyThisTime;
	private int curPage;
	private int maxIconsToShow = 10;
	private EHtml_Renderer htmlSelectedItem;
	private Usage selectedItemUsage;

	// Use this for initialization
	void Start() {
		instance = this;
		// Capacity is fixed; AddItem fails once all 64 stacks are held.
		items = new ItemTemplate[64];

		htmlSelectedItem = new EHtml_Renderer(GameObject.Find("Main Camera").GetComponent<EHtml_Config>());
		htmlSelectedItem.defaultFontName = "itemdesc";
		htmlSelectedItem.defaultBackgroundColor = Color.clear;
		htmlSelectedItem.imageLookup = GameObject.Find("Main Camera").GetComponent<MyGUI>();

		// Each time Start runs, one phone1 is added.
		instance.AddItem("phone1");
	}

	// Update is called once per frame
	void Update () {
		// Recomputed only on a screen size change; OnGUI overwrites the rect each pass, and the
		// mouse-over check gets whichever rect was set last.
		if (knownScreenSize.x != Screen.width || knownScreenSize.y != Screen.height) {
			inventoryWindowPos = new Rect(Screen.width - 200, 50, 200, 200);
			knownScreenSize = new Vector2(Screen.width, Screen.height);
		}
		MyGUI.CheckForMouseOverGUI(inventoryWindowPos);
		usedShortcutKeyThisTime = false;
	}

	void OnGUI() {
		if (Hero.instance.IsDead())
			return;
		if (PauseMenu.instance.IsGamePaused)
			return;
		if (Hero.instance.GetComponent<PowerupGUI>().showWindow)
			return;

		if (skin)
			GUI.skin = skin;

		// Closed button rect, 84 by 32, 10 pixels from the top right; when open it is the starting
		// height that grows.
		inventoryWindowPos = new Rect(Screen.width - (84+10), 10, 84, 32);

		if (!isOpen) {
			if (GUI.Button(inventoryWindowPos, new GUIContent("Items", downArrow), GetStyle("niceButton")) || IsShortcutPressed()) {
				openTimestamp = Time.time;
				isOpen = true;
				GUI.FocusWindow(1);
			}
		}
		else {
			// Scaled by 4, so t reaches 1 a quarter second after opening.
			float t = (Time.time - openTimestamp)*4;
			// One 33 pixel row per item, at least 6 and at most 10, plus 33 for the header, 12 of
			// margin and 17 for paging buttons: 3 items give 243, 15 items 392.
			float maxHeight = Mathf.Min(Mathf.Max(6, nItems), maxIconsToShow)*33 + 33 + 12;
			if (nItems > maxIconsToShow)
				maxHeight += 17;
			// Height eases linearly from the 32 pixel button to maxHeight, then stays there.
			inventoryWindowPos = new Rect(inventoryWindowPos.x, inventoryWindowPos.y, inventoryWindowPos.width, inventoryWindowPos.height + ((maxHeight - inventoryWindowPos.height)*Mathf.Min(t, 1.0f)));
	
			GUI.Window(1, inventoryWindowPos, DrawInventoryWindow, string.Empty);
		}
	}

	GUIStyle GetStyle(string stylename) {
		GUIStyle theStyle = null;
		// Skin styles take precedence over extraStyles; a missing style is logged and a default
		// style is returned so drawing continues.
		if (theStyle == null && skin)
			theStyle = skin.FindStyle(stylename);
		if (theStyle == null && extraStyles)
			theStyle = extraStyles.FindStyle(stylename);

		if (theStyle == null) {
			Debug.LogError("Inventory: No style " + stylename);
			theStyle = new GUIStyle();
		}
		return theStyle;
	}

	void DrawInventoryWindow(int id) {
		var boxPos = new Rect (0, 0, inventoryWindowPos.width, 32);

		// Header click or shortcut closes the list and clears the selection.
		if (GUI.Button(boxPos, new GUIContent("Items", upArrow), GetStyle("niceButton")) || IsShortcutPressed()){
			isOpen = false;
			SelectItem(-1);
		}

		// With 10 icons per page, 23 items make 3 pages and the last shows items 20 to 22; a page
		// past the end, as after deletions, wraps to 0.
		int nPages = Mathf.CeilToInt((float)nItems / maxIconsToShow);
		if (curPage >= nPages)
			curPage = 0;
		int nIconsToUse = Mathf.Min(nItems - (curPage*maxIconsToShow), maxIconsToShow);

		GUIContent[] contents = new GUIContent[nIconsToUse];

		for (int i = 0; i < nIconsToUse; i++)
			if (items[i + (curPage * maxIconsToShow)].curStackSize == 1)
				contents[i] = new GUIContent(MyGUI.instance.GetIcon(items[i + (curPage * maxIconsToShow)].iconName));
			else
				contents[i] = new GUIContent("x" + items[i + (curPage * maxIconsToShow)].curStackSize, MyGUI.instance.GetIcon(items[i + (curPage * maxIconsToShow)].iconName));
		
		GUILayout.BeginArea(new Rect(12, 27, inventoryWindowPos.width - 24, inventoryWindowPos.height - 20));
		// Selection goes to the grid as a page-relative index and comes back as an absolute one
		// when the user changes it.
		var newIdx = GUILayout.SelectionGrid(selectedIdx - (curPage * maxIconsToShow), contents, 1, skin.button);

		if (GUI.changed)
			SelectItem(newIdx + (curPage * maxIconsToShow));
		GUILayout.EndArea();

		if (nItems > maxIconsToShow) {
			GUILayout.BeginArea(new Rect(skin.window.padding.left, inventoryWindowPos.height - ((skin.window.padding.bottom)+18), inventoryWindowPos.width - (skin.window.padding.horizontal),16));
			GUILayout.BeginHorizontal();

			// Down advances a page and up goes back, both wrapping at the ends.
			if (GUILayout.Button(downArrow, GetStyle("downbtn")))
				curPage++;
			if (GUILayout.Button(upArrow, GetStyle("upbtn")))
				curPage--;

			GUILayout.EndHorizontal();
			GUILayout.EndArea();

			if (curPage < 0)
				curPage = nPages-1;
			if (curPage >= nPages)
				curPage = 0;
		}
	}

	ItemTemplate MakeItem(string itemID) {
		for (var i = 0; i < itemTemplates.Length; i++) {
			if (itemTemplates[i].id == itemID) {
				// Returns a clone, so stacks never share state with the template.
				return itemTemplates[i].Clone();
			}
		}
		Debug.LogError("Inventory.MakeItem(" + itemID + "): No such item!");
		return null;
	}

	public bool AddItem(string itemID) {
		return AddItem(itemID, 1);
	}

	public bool AddItem(string itemID, int nCopies) {
		// Tops up non-full stacks of the same id in order: with maxStackSize 5 and a stack of 3,
		// adding 4 fills it to 5 and the loop below opens a new stack of 2.
		for (var i = 0; i < nItems && nCopies > 0; i++) {
			if (items[i].id == itemID && items[i].curStackSize < items[i].maxStackSize) {
				var nAdd = Mathf.Min(items[i].maxStackSize - items[i].curStackSize, nCopies);
				items[i].curStackSize += nAdd;
				nCopies -= nAdd;
			}
		}

		// Zero or negative counts skip both loops and report success.
		while (nCopies > 0) {
			// A full inventory fails the same way, keeping what was merged.
			if (nItems == items.Length)
				return false;
			var newItem = MakeItem(itemID);
			if (newItem != null) {
				// Each new stack takes at most maxStackSize, so a large count spans several
				// stacks.
				newItem.curStackSize = Mathf.Min(nCopies, newItem.maxStackSize);
				nCopies -= newItem.curStackSize;
				items[nItems++] = newItem;
			}
			else {
				Debug.LogError("Inventory.AddItem(" + itemID + "): No such item!");
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Only the first matching stack is replaced, by a fresh clone whose count comes from the new
	/// template, not from the old stack.
	/// </summary>
	public bool ReplaceItem(string orgItemID, string newItemID) {
		for (var i = 0; i < nItems; i++) {
			if (items[i].id == orgItemID) {
				items[i] = MakeItem(newItemID);

				// rename the selection box, if it's currently on this item
				if (selectedIdx == i)
					SelectItem(selectedIdx);
				return true;
			}
		}
		return false;
	}

	public int DeleteItem(string itemID) {
		return DeleteItem(itemID, 1);
	}

	public int DeleteItem(string itemID, int nToDelete) {
		int orgNToDelete = nToDelete;
		int i = 0;
		// Stacks drain in order; an emptied stack is removed by shifting later ones down, so i
		// stays put to examine the shifted entry.
		while (i < nItems && nToDelete > 0) {
			var shouldBeIncremented = true;
			if (items[i].id == itemID) {
				var nDeleteFromStack = Mathf.Min(nToDelete, items[i].curStackSize);
				items[i].curStackSize -= nDeleteFromStack;
				nToDelete -= nDeleteFromStack;

				if (items[i].curStackSize == 0) {
					// delete it from the list, move everything above it down one and change nItems
					for (var j = i; j < nItems-1; j++) {
						items[j] = items[j+1];
					}

					// handle selection
					if (selectedIdx == i)
						SelectItem(-1);
					else if (selectedIdx > i)
						selectedIdx--;

					nItems--;
					shouldBeIncremented = false;
				}
			}
			if (shouldBeIncremented)
				i++;
		}
		// Returns the count actually removed: asking for 5 with 3 held deletes 3 and returns 3.
		return orgNToDelete - nToDelete;
	}

	public int GetNumItems(string itemID) {
		int count = 0;
		for (var i = 0; i < nItems; i++)
			if (items[i].id == itemID)
				count += items[i].curStackSize;
		return count;
	}

	public int GetNumDifferentItems() {
		return nItems;
	}

	public bool IsItemSelected(string id) {
		if (selectedIdx >= 0)
			return items[selectedIdx].id == id;
		return false;
	}

	public void RefreshSelectedItemDesc() {
		if (selectedIdx >= 0) {
			var desc = items[selectedIdx].desc;
			// Placeholders take the hero's potion counts at call time, so the text stays fixed
			// until this runs again.
			desc = desc.Replace("%CUR_POTIONS%", "" + Hero.instance.curPotions);
			desc = desc.Replace("%MAX_POTIONS%", "" + Hero.instance.maxPotions);
			// The icon sits left of the text through an img tag, resolved by the image lookup set
			// in Start.
			htmlSelectedItem.processHtml("<img src='" + items[selectedIdx].iconName + "' align=left padding=2>" + desc);
		}
	}

	protected void SelectItem(int idx) {
		if (idx >= 0) {
			// Picking an item clears the current target through MyGUI.
			MyGUI.instance.SelectTarget(null);
			selectedIdx = idx;
			// An item whose display verb is empty gets no usage, so GetSelectedItemUsages returns
			// null for it.
			selectedItemUsage = (items[selectedIdx].usageInfo.displayVerb != string.Empty) ? Usage.factoryInstantiate(items[selectedIdx].usageInfo) : null;
			RefreshSelectedItemDesc();
		}
		else {
			selectedIdx = -1;
			selectedItemUsage = null;
		}
	}

	bool IsShortcutPressed() {
		if (Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.KeypadPlus)) {
			if (!usedShortcutKeyThisTime) {
				usedShortcutKeyThisTime = true;
				return true;
			}
		}
		return false;
	}

	public void DeselectItem() {
		selectedIdx = -1;
		selectedItemUsage = null;
	}

	public ItemTemplate GetSelectedItem() {
		if (selectedIdx != -1)
			return items[selectedIdx];
		return null;
	}

	public EHtml_Renderer GetSelectedItemHtml() {
		if (selectedIdx != -1)
			return htmlSelectedItem;
		return null;
	}

	public Vector2 GetSelectedItemXY() {
		// GUI y grows downward, so it is flipped into screen coordinates at the window's vertical
		// middle; x is its left edge.
		return new Vector2(inventoryWindowPos.x, Screen.height - (inventoryWindowPos.y + inventoryWindowPos.height/2));
	}

	public Usage[] GetSelectedItemUsages() {
		if (selectedItemUsage != null) {
			// Wrapped in a new one-element array on each call.
			var result = new Usage[1];
			result[0] = selectedItemUsage;
			return result;
		}
		return null;
	}
}
