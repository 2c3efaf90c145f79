using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyGUI : MonoBehaviour, EHtml_ImageLookup_Base {
	// THESE STATICS ARE DEFINITELY NOT THREAD SAFE
	protected static bool isMouseOverGUI = false;
	protected static bool wasMouseOverGUI = false;
	
	// The entity that we've selected
	public Selectable curSelected;
	
	// The skin to use for the GUI
	public GUISkin skin, extraStyles;
	
	// A GUIStyle that applies only to the button
	GUIStyle buttonCopy;
	
	// Textures for meters
	public Texture2D healthMeter, staminaMeter;
	
	// A collection of all the icons that can get shown
	public IconList[] icons;
	
	// Used internally
	protected GameObject hero;
	Camera mainCamera;
	Collider mouseDownCollision;
	Selectable lastHighlitObject;
	
	// Each EHtml_Renderer can show a portion of HTML
	//  The 1st is a hint to use HTML, and then there's the layer that might show
	//  up above and below it.
	EHtml_Renderer htmlHint;
	EHtml_Renderer htmlMessage;
	
	// The html details shown for the selected item
	EHtml_Renderer htmlSelectedItem;
	
	// shown when not up close to an item
	EHtml_Renderer htmlGenericMsg;
	
	// Shown when hero dies
	EHtml_Renderer htmlDeadMsg;
	
	// The state of the current message being shown
	bool isHinting = false;
	float messageDuration = 0f;
	string messageIcon;
	bool  messageHigh;
	bool  messageLowPri;
	
	// Configurable details and some state here
	public float messageMinDuration = 3f;
	public float messageDurationMod = .1f;
	bool wasJustDead = true;            // Don't show a new message until we were dead first
	
	// How much of our health & stamina to show
	float maxHealthShown, maxStaminaShown;				// This is only updated when we reach it
	float curHealthShown, curStaminaShown;				// This creeps up to the goal
	bool  showHealthBar, showStaminaBar;
	
	// Re-flash the menu when a new point is earned
	int unspentHeroPointsLastTime;
	float powerupAnimRemaining;
	
	// Should we play the intro room sequence?
	public bool shouldDoIntro = true;
	
	public static MyGUI instance = null;
	
	public static void CheckForMouseOverGUI(Rect r) {
		// GUI rects put y = 0 at the top while Input.mousePosition puts it at the bottom, so y is
		// flipped before the hit test.
		Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		// A locked cursor never counts as being over the GUI, even if its position falls inside
		// the rect.
		if (!UnityEngine.Screen.lockCursor && r.Contains(mouse)) {
			isMouseOverGUI = true;
		}
	}
	
	// IsMouseOverGUI is true if the mouse is over a GUI element
	public static bool IsMouseOverGUI {
		get { return isMouseOverGUI; }
	}
	
	// << This will return true one frame after it is not needed any more, as there are events that
	// happen one frame after the mouse curser is released. This should not be needed any more. <<
	public static bool WasMouseOverGUI {
		get { return wasMouseOverGUI; }
	}
	
	// Use this for initialization
	void Start() {
		hero = GameObject.Find("Hero");
		mainCamera = GameObject.Find("Main Camera").camera;
		
		instance = this; // Needed for the singleton pattern
		
		htmlHint = new EHtml_Renderer(GetComponent<EHtml_Config>());
		htmlMessage = new EHtml_Renderer(GetComponent<EHtml_Config>());
		htmlDeadMsg = new EHtml_Renderer(GetComponent<EHtml_Config>());
		htmlSelectedItem = new EHtml_Renderer(GetComponent<EHtml_Config>());
		htmlSelectedItem.defaultFontName = "itemdesc";
		htmlSelectedItem.defaultBackgroundColor = Color.clear;
		
		htmlGenericMsg = new EHtml_Renderer(GetComponent<EHtml_Config>());
		htmlGenericMsg.defaultFontName = "itemdesc";
		htmlGenericMsg.defaultBackgroundColor = Color.clear;
		htmlGenericMsg.defaultParagraphAlign = EHtml_Renderer.ParagraphAlign.AlignCenter;
		
		htmlGenericMsg.processHtml("(Get closer to view.)");
		
		htmlHint.imageLookup = this;
		htmlMessage.imageLookup = this;
		htmlSelectedItem.imageLookup = this;
		htmlGenericMsg.imageLookup = this;
		htmlDeadMsg.imageLookup = this;
		
		buttonCopy = new GUIStyle(GetStyle("button"));
		buttonCopy.fixedHeight = 40f;
		
		StartCoroutine(MonitorStatBars());
		if (shouldDoIntro) {
			StartCoroutine(DoIntroSequence());
		}
	}
	
	void Update() {
		if (messageDuration > 0f) {
			messageDuration -= Time.deltaTime;
		}
		
		if (powerupAnimRemaining > 0f) {
			powerupAnimRemaining -= Time.deltaTime;
		}
	}
	
	// Simulates the click on a selected object.
	void LateUpdate() {
		// Only a click if the cursor is visible.
		if (UnityEngine.Screen.showCursor && !UnityEngine.Screen.lockCursor) {
			// Get the ray from the main camera, and store the info about what it collided with in the "hitInfo" variable.
			Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			
			// Only look at the layers that aren't used for special purposes, like triggers. Invert the list of layers to ignore
			int layerMask = 1 << 8;
			layerMask |= 1 << 1;
			layerMask |= 1 << 2;
			// Inverting the mask makes the ray test every layer except 1, 2 and 8.
			layerMask = ~layerMask;
			
			// If the ray collides with something, it will return true, and put the names of the objects it collided with
			//  into the hitInfo variable.
			bool hitSomething = Physics.Raycast(ray, out hitInfo, 100f, layerMask);
			
			// Pointer to the thing that we're rolling over
			Selectable hitSelectable = null;
			// Highlighting only changes when the ray hits something. A miss leaves the last object
			// glowing.
			if (hitSomething) {
				// See if it has the Selectable script on it
				hitSelectable = hitInfo.collider.gameObject.GetComponent<Selectable>();

				if (hitSelectable != null && !IsMouseOverGUI) {
					// Only target visible things that will do something when they're clicked on
					if (lastHighlitObject != hitSelectable) {
						if (lastHighlitObject != null) lastHighlitObject.StopGlowing();
						hitSelectable.StartGlowing();
						lastHighlitObject = hitSelectable;
					}
				}
				else {
					if (lastHighlitObject != null) {
						lastHighlitObject.StopGlowing();
						lastHighlitObject = null;
					}
				}
			}

			if (!IsMouseOverGUI) {
				// Handle selecting/unselecting items here.
				bool isMouseButtonDown = Input.GetMouseButtonDown(0);
				bool isMouseButtonUp = Input.GetMouseButtonUp(0);
				
				// Only the collider under the press is stored. The release must land on the same
				// collider for a selection to happen.
				if (isMouseButtonDown && hitSelectable && hitSelectable.enabled) {
					// Remember what was hit when the mouse button went down (so dragging off doesn't trigger another click)
					mouseDownCollision = hitInfo.collider;
				}
				else if (isMouseButtonUp) {
					// Deselecting only matters if it's a different thing (so more clicks on the selected thing don't change it)
					if (
						hitSelectable && hitSelectable.enabled && 
						mouseDownCollision == hitInfo.collider
					) {
						SelectTarget(hitInfo.collider.GetComponent<Selectable>());
					}
					else if (!IsMouseOverGUI) {
						// A release on empty space, or on a different object than the press,
						// clears both the world selection and the inventory selection.
						SelectTarget(null);
						Inventory.instance.DeselectItem();
					}
					// Doesn't happen in-game, but if we switch levels or load items over top, a mouse-up might trigger a bogus selection
					mouseDownCollision = null;
				}
			}
		}
		// The flag is rebuilt every frame: OnGUI sets it through CheckForMouseOverGUI, and it is
		// cleared here after being saved. The LateUpdate checks above therefore see what the
		// previous OnGUI pass set.
		wasMouseOverGUI = isMouseOverGUI;
		isMouseOverGUI = false;
	}
	
	// Get a style from either of the skins
	GUIStyle GetStyle(string stylename) {
		GUIStyle style = null;
		// The first check is always true, because style starts out null. The main skin is searched
		// before extraStyles.
		if (style == null && skin) {
			style = skin.FindStyle(stylename);
		}
		if (style == null && extraStyles) {
			style = extraStyles.FindStyle(stylename);
		}
		if (style == null) {
			Debug.LogError("MyGUI: No style " + stylename);
			// A missing style is logged, and a blank style is returned so drawing can go on
			// without a null.
			style = new GUIStyle();
		}
		return style;
	}
	
	// Draws a thing box with "body" and returns the index of the button pressed
	int DrawSelectedInfo(Vector2 pos, bool rightAlign, string title, EHtml_Renderer body, Usage[] usages, bool closeEnoughToUse) {
		GUIStyle titleS = GetStyle("selected_distant_title");
		GUIStyle bodyS = GetStyle("selected_distant_body");
		GUIStyle verbS = GetStyle("button");
		
		float width = 200f;
		
		// Calc space taken by verbs
		float buttonsHeight = 0f, buttonHeight = 0f;
		// The sizing pass here must test the same conditions as the drawing pass below. If they
		// differ, the buttons will overflow the box or leave a gap.
		if (closeEnoughToUse && !Usage.isUsing && usages != null) {		// Don't show verbs while a usage is in progress
			// Each verb adds a button to the bottom
			buttonHeight = verbS.CalcHeight(new GUIContent("Blah blah blah blah"), width);
			foreach (Usage usage in usages) {
				if (usage.IsUsable()) {
					buttonsHeight += buttonHeight;
				}
			}
		}
		else if (!closeEnoughToUse && usages != null && usages.Length > 0) {
			// If we're not close enough, "very small text saying to get closer to use" is the only button
			buttonsHeight = bodyS.CalcHeight(new GUIContent("(Get Closer To Use.)"), width);
		}
		
		// Calc space taken by title/body
		float titleHeight = titleS.CalcHeight(new GUIContent(title), width);
		float bodyHeight = body.calculateLayout(width - (titleS.padding.left + titleS.padding.right)) + titleS.padding.vertical;
		
		float height = titleHeight + bodyHeight + buttonsHeight;
		height += titleS.padding.bottom;

		// pos is in screen space with y measured up from the bottom, so it is flipped against the
		// camera's pixel height. The box is centred on pos, or with rightAlign its right edge sits
		// at pos.x.
		Rect r = new Rect(pos.x - width / 2f, mainCamera.pixelHeight - pos.y - height / 2f, width, height);
		if (rightAlign) {
			r = new Rect(pos.x - width, mainCamera.pixelHeight - pos.y - height / 2f, width, height);
		}
		GUI.Box(r, title, titleS);
		body.render(new Rect(r.x + titleS.padding.left, r.y + titleHeight + titleS.padding.top, width - titleS.padding.horizontal, bodyHeight));
		
		int pressed = -1;
		
		float curVerbY = r.y + titleHeight + titleS.padding.top + bodyHeight;
		if (closeEnoughToUse && !Usage.isUsing && usages != null) {
			for (int i = 0; i < usages.Length; i++) {
				if (usages[i].IsUsable()) {
					if (GUI.Button(new Rect(r.x, curVerbY, r.width, buttonHeight), usages[i].GetVerb(), verbS)) {
						pressed = i;
					}
					curVerbY += buttonHeight;
				}
			}
		}
		else if (!closeEnoughToUse && usages != null && usages.Length > 0) {
			GUI.Label(new Rect(r.x, curVerbY, r.width, buttonsHeight), "(Get Closer To Use.)", bodyS);
		}
		
		CheckForMouseOverGUI(r);
		
		return pressed;
	}
	
	void DrawMeter(Rect r, string label, float curValue, float maxValue, Color outer, Texture2D inner) {
		GUIStyle meter = GetStyle("niceBox");
		GUI.Box(r, label, meter);

		// The label area is widened by 20% and truncated to whole pixels, e.g. a 50 px label
		// reserves 60 px.
		Vector2 labelSize = meter.CalcSize(new GUIContent(label));
		labelSize = new Vector2((int)(labelSize.x * 1.2f), labelSize.y);
		float maxWidth = r.width - (labelSize.x + meter.padding.horizontal);
		// maxValue must be non-zero, or the width becomes NaN or infinite.
		float curWidth = maxWidth * (curValue / maxValue);
		
		EUtils.fillRect(
			new Rect(r.x + labelSize.x + meter.border.left, r.y + meter.border.top + meter.padding.top - 1f, 
					 maxWidth + 2f, 10f),
			outer
		);
		
		Rect meterBarRect = new Rect(r.x + labelSize.x + meter.border.left + 1f, r.y + meter.border.top + meter.padding.top, 
											  curWidth, 8f);
		GUI.DrawTexture(meterBarRect, inner);
	}
	
	void OnGUI() {
		// While paused nothing is drawn, so CheckForMouseOverGUI is never called and clicks reach
		// the world.
		if (PauseMenu.instance.IsGamePaused) return;
		
		// Suppress skin, but allow other styles to be used
		if (skin) {
			GUI.skin = skin;
		}
		
		Hero heroHero = hero.GetComponent<Hero>();
		if (InputDrive.instance.controlsEnabled > 0 && !Hero.instance.IsDead()) {
			int margin = 20;       // left margin for health & stamina bars and to align indicator icons
			int maxMeterWidth = 300;	  // How wide should they be?
			
			// Health/stamina meters
			if (showHealthBar) {
				// Each health point adds one pixel of width, capped at 260 before the 40 px margin
				// is added. For example, 100 health gives 140.
				int barWidth = (int)Mathf.Min(maxMeterWidth - (margin * 2), maxHealthShown * 1) + margin * 2;		// Busted fill, so max possible width thing
				DrawMeter(
					new Rect(10, 10, 10 + barWidth, 32), "Health", 
					curHealthShown, maxHealthShown, 
					new Color(167 / 255f, 38 / 255f, 39 / 255f), healthMeter
				);
			}
			
			if (showStaminaBar) {
				// Each stamina point adds 15 px, with the same 260 cap. For example, 10 stamina
				// gives 150 + 40 = 190.
				int barWidth = (int)Mathf.Min(maxMeterWidth - (margin * 2), maxStaminaShown * 15) + margin * 2;
				DrawMeter(new Rect(maxMeterWidth + 30, 10, 10 + barWidth, 32), "Stamina", 
					curStaminaShown, maxStaminaShown, 
					new Color(255 / 255f, 207 / 255f, 86 / 255f, .7f), staminaMeter
				);
			}

			// Weapon/action buttons!
			if (heroHero.hasWeapon1) {
				Rect buttonRect = new Rect(10, Screen.height - 64, 54, 54);
				CheckForMouseOverGUI(buttonRect);
				// GUI.Toggle returns the flipped state when clicked, so a result different from
				// the current state means the button was pressed this frame.
				if (GUI.Toggle(buttonRect, heroHero.curWeaponID == 1, 
					new GUIContent("x " + heroHero.curPotions, GetIcon("Weapon_Holywater")), buttonCopy
				) != (heroHero.curWeaponID == 1)) {
					// They clicked
					if (Input.GetMouseButtonUp(1)) {
						// Right button selects
						heroHero.curWeaponID = 1;
					}
					else {
						// Left button selects & does the attack
						heroHero.curWeaponID = 1;
						heroHero.DoAttack(1);
					}
				}
				
			}
			if (heroHero.hasWeapon2) {
				Rect buttonRect = new Rect(10, Screen.height - 128, 54, 54);
				CheckForMouseOverGUI(buttonRect);
				if (GUI.Toggle(buttonRect, heroHero.curWeaponID == 2,
					new GUIContent("x " + heroHero.GetNumFireballs(), GetIcon("Weapon_Fireball")), buttonCopy
				) != (heroHero.curWeaponID == 2)) {
					// They clicked
					if (Input.GetMouseButtonUp(1)) {
						// Right button selects
						heroHero.curWeaponID = 2;
					}
					else {
						// Left button selects & does the attack
						heroHero.curWeaponID = 2;
						heroHero.DoAttack(2);
					}
				}
			}
			
			// Powerup Window Toggle button! Only if the player has unspent skill points.
			if (heroHero.unspentHeroPoints > 0) {
				// The sound and the flash only play when the point count rises, not on every frame
				// while points are unspent.
				if (unspentHeroPointsLastTime < heroHero.unspentHeroPoints) {
					Hero.instance.GetComponent<SoundPlayer>().playLevelUp(Hero.instance.audio);
					powerupAnimRemaining = 2.8f;
				}
				PowerupGUI powGUI = Hero.instance.GetComponent<PowerupGUI>();
				
				Rect bButtonRect = new Rect(Screen.width - 64, Screen.height - 64, 54, 54);
				
				Color ogColor = GUI.color;
				
				// Pulse red a couple times a level up
				if (powerupAnimRemaining > 0f) {
					// PingPong on the remaining 2.8 s swings the red channel between 0.3 and 1.0,
					// which gives two full pulses.
					float temp = Mathf.PingPong(powerupAnimRemaining, .7f) + .3f;

					// Flash red
					GUI.color = new Color(temp, .3f, .3f, 1);
				}
				
				CheckForMouseOverGUI(bButtonRect);
				powGUI.showWindow = GUI.Toggle(bButtonRect, powGUI.showWindow, new GUIContent(GetIcon("GUI_Powerup")), buttonCopy);
				
				GUI.color = ogColor;

			}
			// This is updated even when the count is zero, so the next point earned is still seen
			// as an increase.
			unspentHeroPointsLastTime = heroHero.unspentHeroPoints;
			
		}
				
		if (Hero.instance.IsDead()) {
			// wasJustDead starts out true, so the first death message is only picked after one
			// frame of being alive. After that, the message is picked once per death, not on every
			// frame.
			if (!wasJustDead) PickRandomDeadMessage();

			// Draw you died at this point.. positioned in the center (at least horizontally)
			int style_width = 420;
			int style_height = 80;	// +htmlmessage size later
			style_height +=  (int)htmlDeadMsg.calculateLayout(400);
			
			float x = (Screen.width - style_width) / 2;
			float y = (Screen.height - style_height) / 2;
			
			GUI.Box(new Rect(x, y, style_width, style_height), "You Have Died");
			htmlDeadMsg.render(new Rect(10 + x, 20 + y, 400, style_height - 80));
			
			if (GUI.Button(new Rect(x + (style_width - 80) / 2, y + (style_height - 35), 80, 40), "Try Again")) {
				Hero.instance.Respawn();
			}
			
			wasJustDead = true;
		}
		else if (InputDrive.instance.controlsEnabled > 0) {
			wasJustDead = false;
			
			// This sentinel keeps dist larger than any detection range when nothing is selected.
			double dist = 999999999;
			if (curSelected) {
				dist = Vector3.Distance(curSelected.gameObject.transform.position, hero.transform.position);
				
				if (dist < curSelected.detectionDistance) {
					 // Always going to draw a box, so let's see what position we'll draw it in
					Vector3 screenPos = mainCamera.WorldToScreenPoint(
						curSelected.transform.position + new Vector3(0, curSelected.yOffset, 0)
					);
					// Don't bother if it's offscreen
					if (screenPos.x >= 0 && screenPos.x <= Screen.width &&
						screenPos.y >= 0 && screenPos.y <= Screen.height &&
						screenPos.z >= 0
						) {
						
						// Draw box if I'm at the right detection range
						if (dist > curSelected.examineDistance) {
							DrawSelectedInfo(screenPos, false, curSelected.entityName, htmlGenericMsg, null, false);
						}
						else {
							// This is my button results
							int btnIndex = DrawSelectedInfo(
								screenPos, false, curSelected.entityName, 
								htmlSelectedItem, curSelected.GetUsages(), 
								(dist <= curSelected.useDistance)
							);
							
							// 0 == primary use, 1 == secondary, etc
							if (btnIndex != -1) {
								Usage.doUsageRoutine(curSelected.GetUsages()[btnIndex], curSelected.gameObject, null);
							}
						}
					}
				}
				else if (curSelected && dist > curSelected.detectionDistance + 20) {
					// Forget about it if it's far away
					SelectTarget(null);
				}
			}
			else {
				// no current selection, how about one of our items?
				ItemTemplate selectedItem = Inventory.instance.GetSelectedItem();
				if (selectedItem != null) {
					// This is my button results
					int btnIndex = DrawSelectedInfo(
						Inventory.instance.GetSelectedItemXY(), 
						true, 
						(selectedItem.curStackSize == 1) ? selectedItem.name : selectedItem.name + " x " + selectedItem.curStackSize, 
						Inventory.instance.GetSelectedItemHtml(), Inventory.instance.GetSelectedItemUsages(), true
					);

					// 0 == primary use, 1 == secondary, etc
					if (btnIndex > -1) {
						Usage.doUsageRoutine(Inventory.instance.GetSelectedItemUsages()[btnIndex], null, selectedItem.id);
						// The item is deselected once its action starts, so the same click cannot
						// fire the action twice.
						Inventory.instance.DeselectItem();
					}
				}
			}
		}
		
		// Simple message box
		if (messageDuration > 0) {
			float width = Screen.width - 300;
			float height = htmlMessage.calculateLayout(width);
			
			// 2 boxes: icon box & message box
			GUIStyle mbox = GetStyle("box");
			RectOffset amt = mbox.border;
			float mboxMargin = 40;
			float iconBoxY = 50;

			float iconBoxWidthExtra = 0;
			float iconBoxHeightExtra = 0;
			Texture iconTex = GetIcon(messageIcon);
			
			if (iconTex) {
				iconBoxWidthExtra = iconTex.width + amt.left + amt.right;
				iconBoxHeightExtra = iconTex.height + amt.top + amt.bottom;
			}
			
			Rect iconBox, textBox;
			if (messageHigh) {
				iconBox = new Rect(mboxMargin, iconBoxY, iconBoxWidthExtra, iconBoxHeightExtra);
				textBox = new Rect(mboxMargin + iconBoxWidthExtra, iconBoxY, width + amt.left + amt.right, height + amt.vertical);

				GUI.Box(iconBox, iconTex, mbox);
				GUI.Box(textBox, string.Empty, mbox);
				
				htmlMessage.render(new Rect(mboxMargin + iconBoxWidthExtra + amt.left, iconBoxY + amt.top, width, height));
			}
			else {
				// Low boxes sit 40 px lower, and their icon is placed to the right of the text
				// instead of the left.
				iconBoxY += 40;
				iconBox = new Rect(mboxMargin + width + amt.left + amt.right, iconBoxY, iconBoxWidthExtra, iconBoxHeightExtra);
				textBox = new Rect(mboxMargin, iconBoxY, width + amt.horizontal, height + amt.vertical);
				
				GUI.Box(iconBox, iconTex, mbox);
				GUI.Box(textBox, string.Empty, mbox);
				
				htmlMessage.render(new Rect(mboxMargin + amt.left, iconBoxY + amt.top, width, height));
			}
			
			// Make the message dissapear only if your mouse was clicked within the box.
			if (Input.GetMouseButtonDown(0)) { 
				if (iconBox.Contains(
						new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)) || // obviously we have to convert the Y axis.
					textBox.Contains(
						new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y))){
					// Marking the boxes as under the mouse only on the dismissing click stops that
					// click from also deselecting things in the world.
					CheckForMouseOverGUI(iconBox);
					CheckForMouseOverGUI(textBox);
					messageDuration = 0f;
				}
			}
		}
		
		// Initial hint text
		if (isHinting) {
			float width = Screen.width - 300;
			float height = htmlHint.calculateLayout(width);
			GUIStyle mbox = GetStyle("box");
			RectOffset amt = mbox.border;
			float mboxMargin = 75;
			float y = Screen.height - (30 + height + amt.vertical);
			
			GUI.Box(new Rect(mboxMargin, y, width + amt.horizontal, height + amt.vertical), string.Empty, mbox);
			htmlHint.render(new Rect( mboxMargin + amt.left, y + amt.top, width, height));
		}
	}
	
	
	
	// passing null removes the hint
	public void SetHintText(string text) {
		isHinting = (text != null);
		
		if (isHinting) {
			htmlHint.processHtml(text);
		}
	}

	// Duration is somewhat proportionate to string length
	public float GetOptimalDuration(string msg) {
		// The duration is 0.1 s per character with a 3 s minimum by default. For example, 50
		// characters give max(3, 5) = 5 s.
		return Mathf.Max(messageMinDuration, messageDurationMod * msg.Length);
	}

	// Calling this sets the object to blank, so other things can show
	public void ClearMessageText() {
		messageDuration = 0f;
	}
	
	// Sets a "high pri" text message... typically for tutorial info
	// For now max one message kept; each call replaces the oldest
	public void SetMessageText(string msg) {
		SetMessageText(msg, -1);
	}
	public void SetMessageText(string msg, float duration) {
		SetMessageText(msg, duration, "hero", true);
	}
	public void SetMessageText(string msg, float duration, string iconName, bool positionHigh) {
		// -1 is a sentinel meaning "use the length-based duration". Any other value is used as
		// given.
		if (duration == -1 && msg != null) {
			duration = GetOptimalDuration(msg);
		}
		// A null, empty or non-positive request is ignored, and any message already showing stays.
		if (duration > 0 && msg != null && msg != string.Empty) {
			htmlMessage.processHtml(msg);
			messageDuration = duration;
			messageIcon = iconName;
			messageHigh = positionHigh;
			messageLowPri = false;
		}
	}
	
	// Used to not toss up certain important messages
	public bool IsMessaging() {
		return messageDuration > 0;
	}
	
	public void SetLowPriMessageText(string msg) {
		SetLowPriMessageText(msg, -1);
	}
	// Low pri message slides over spirit stones, etc, if you're not already messaging
	public void SetLowPriMessageText(string msg, float duration) {
		if (duration == -1) {
			duration = GetOptimalDuration(msg);
		}
		// A low-priority message only takes the slot when it is empty or already holds another
		// low-priority message. It never replaces a normal message.
		if (messageLowPri || messageDuration <= 0) {
			htmlMessage.processHtml(msg);
			
			// They get replaced each time
			messageDuration = duration;
			messageIcon = "hero";
			messageHigh = true;
			messageLowPri = true;
		}
	}
	
	// Selects a target in the world.. only one can be "curSelected" at a time
	public void SelectTarget(Selectable thing) {
		curSelected = thing;
		
		if (thing != null) {
			htmlSelectedItem.processHtml("<center>" + thing.entityDesc);
			
			// Can't select this and something else
			Inventory.instance.DeselectItem();
		}
	}

	// Returns null if there's no icon with that name
	public Texture GetIcon(string name) {
		for (int i=0; i < icons.Length; i++) {
			if (icons[i].iconName == name) {
				return icons[i].icon;
			}
		}
		return null;
	}
	
	public Texture GetImage(string imageName) {
		return GetIcon(imageName);
	}
	
	// A random funny message for when the hero dies
	void PickRandomDeadMessage() {
		// Random.Range with ints excludes the upper bound, so the result is 0 to 4, and 4 falls to
		// the default case.
		switch (Random.Range(0, 5)) {
		case 0:
			htmlDeadMsg.processHtml("<img=hero align=left>Too much pain!\n\n\n... Well, at least I don't have to pay back my student loans now...");
			break;
		case 1:
			htmlDeadMsg.processHtml("<img=hero align=left>No! ...\n\n\nI knew I should have just gone home and had a martini...");
			break;
		case 2:
			htmlDeadMsg.processHtml("<img=hero align=left>I can't die!\n\n\nI have so much television to catch up on!");
			break;
		case 3:
			htmlDeadMsg.processHtml("<img=hero align=left>No! ...\n\nI didn't think it would end this way...\n\nSo many regrets... \n\nMostly, I regret not wearing comfortable shoes...");
			break;
		default:
			htmlDeadMsg.processHtml("<img=hero align=left>Aw crap! ...\n\n Does this mean I turn into a skeleton now? I hope not.\n\nSo tacky...");
			break;
		}
	}
	
	// Modifies "org" to be "goal", but no closer than "stepAmount" and returns the value
	float deltaStatTowardGoal(float org, float goal, float stepAmount) {
		if (org != goal) {
			if (org > goal) {
				// The step is capped at the remaining distance, so the value lands exactly on goal
				// and never overshoots.
				org -= Mathf.Min(stepAmount, org - goal);
			}
			if (org < goal) {
				org += Mathf.Min(stepAmount, goal - org);
			}
		}
		return org;
	}
	
	// Animates the stats when there's a change
	// They slowly creep up to the new number
	public IEnumerator MonitorStatBars() {
		// The first wait gives the hero time to initialise its stats before they are read.
		yield return new WaitForFixedUpdate();
		
		// Time since either bar filled all the way
		// Once the bar has been full for a couple seconds, shrink it back to normal size
		float timeThatHealthHasBeenMax = 999f;
		float timeThatStaminaHasBeenMax = 999f;
		
		// Health and stamina are animated to their max values
		maxHealthShown = Hero.instance.maxHealth;
		curHealthShown = Hero.instance.curHealth;
		maxStaminaShown = Hero.instance.maxStamina;
		curStaminaShown = Hero.instance.curStamina;
		
		while (true) {
			// Only show the stamina bar for a little while after reaching it
			timeThatStaminaHasBeenMax += Time.deltaTime;
			showStaminaBar = timeThatStaminaHasBeenMax < 3;
			
			// Only show health bar after a change
			timeThatHealthHasBeenMax += Time.deltaTime;
			// The health bar stays visible while the shown health is below maximum, and for 3 s
			// after any change.
			showHealthBar = timeThatHealthHasBeenMax < 3 || curHealthShown < Hero.instance.maxHealth;
			
			// First gotta slowly move the numbers up to the new versions
			// Slow if we've lost health
			float temp = deltaStatTowardGoal(curHealthShown, Hero.instance.curHealth, Time.deltaTime * 12);
			if (curHealthShown != temp) {
				curHealthShown = temp;
				showHealthBar = true;
				timeThatHealthHasBeenMax = 0;
			}
			
			// faster each frame for the small change (unless ofc it's bigger, then part of frame, but unlikely)
			// Quick if we've gained enough stamina to start firing again
			temp = deltaStatTowardGoal(curStaminaShown, Hero.instance.curStamina, 1);
			if (curStaminaShown != temp) {
				curStaminaShown = temp;
				showStaminaBar = true;
				timeThatStaminaHasBeenMax = 0;
			}

			// healed to max, guess you're paying attention this time!
			temp = deltaStatTowardGoal(maxHealthShown, Hero.instance.maxHealth, 1);
			if (maxHealthShown != temp) {
				maxHealthShown = temp;
				showHealthBar = true;
				timeThatHealthHasBeenMax = 0;

				// Draw "full meter no numbers" when leveling up health..
				curHealthShown = Hero.instance.curHealth;
				if (curHealthShown > maxHealthShown) curHealthShown = maxHealthShown;
			}

			// Picks up stamina badly fast!
			temp = deltaStatTowardGoal(maxStaminaShown, Hero.instance.maxStamina, 2 * Time.deltaTime);
			if (maxStaminaShown != temp) {
				maxStaminaShown = temp;
				showStaminaBar = true;
				timeThatStaminaHasBeenMax = 0;

				// Draw "full meter no numbers" when leveling up stamina..
				curStaminaShown = Hero.instance.maxStamina;
				if (curStaminaShown > maxStaminaShown) curStaminaShown = maxStaminaShown;
			}

			yield return new WaitForEndOfFrame();
		}
	}
	
	public IEnumerator DoIntroSequence() {
		yield return new WaitForFixedUpdate();
		
		// Tell them how to move
		SetHintText("Use the arrow keys or WASD to move.\nRight mouse button steers, too.");
		
		// Give them a few seconds of getting-around time, or until they move..
		yield return new WaitForSeconds(5);
		
		Vector3 pos;
		Vector3 newPos;
		do {
			pos = Hero.instance.transform.position;
			yield return new WaitForSeconds(1);
			newPos = Hero.instance.transform.position;
		} while (pos == newPos);
		
		// Hint hint... until the next message which clears it
		SetHintText(null);
		
		SetMessageText("I should have left work earlier. Now it's completely dark. But the back entrance to the cemetery is just up ahead.");
		
	}
}
