/*
 * Runs the in-game pause menu with immediate-mode GUI. Escape toggles pause in LateUpdate, and
 * while paused OnGUI draws a centered panel whose tabs switch between options, credits, help and a
 * hardware page. Pause state lives only in currentPage: any value but None means paused. PauseGame
 * and UnPauseGame change the time scale, audio pause and a grayscale camera filter together. The
 * options page reads and writes settings held elsewhere: listener volume, an FPS counter object,
 * the graphics quality level, and the message timing fields of the MyGUI instance, which are
 * mapped to three named text speeds.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it is null until this component has started; other scripts such as
	/// PowerupGUI read IsGamePaused through it.
	/// </summary>
	public static PauseMenu instance;
	
	
    public GUISkin skin;
    /// <summary>
    /// Fetched from the main camera in Start and may be null, which is why PauseGame and
    /// UnPauseGame test it before enabling it.
    /// </summary>
    private GrayscaleEffect pauseFilter;
    /// <summary>
    /// Must carry both a GUIText and a HUDFPS component, since IsShowFPS and the options page call
    /// GetComponent on it without null checks.
    /// </summary>
    public GameObject FPS;

    /// <summary>
    /// Starts at 0 and is written only by PauseGame, so UnPauseGame restores 0 unless a pause came
    /// first.
    /// </summary>
    private float savedTimeScale;

	/// <summary>
	/// Each speed is a pair written to MyGUI's messageMinDuration and messageDurationMod by
	/// SetTextSpeed; GetTextSpeed recognizes a speed only when both fields match one pair within
	/// 0.001.
	/// </summary>
	const float slowTextMessageMinDuration = 5.0f;
	const float slowTextMessageDurationMod = 0.2f;
	const float mediumTextMessageMinDuration = 3.0f;
	const float mediumTextMessageDurationMod = 0.1f;
	const float fastTextMessageMinDuration = 2.5f;
	const float fastTextMessageDurationMod = 0.07f;

	public string url = "unity.html";

	/// <summary>
	/// Each entry is drawn as one label in order, and the empty string gives a blank line.
	/// </summary>
	public string[] credits = new string[] {
		
		"Example Studio is:",
		"Alex Sample and", "Jordan Example",
		"http://www.examplestudio.example",
		"",
		"All models, textures, and audio were licensed or created in-house.",
		
		"Special thanks to ModelMaker of http://www.modelmaker.example/ for his awesome free spider-thing model!"
	};

    /// <summary>
    /// Diagnostics has no toolbar tab and is reached only through the button on the Help page.
    /// </summary>
    private enum Page { None, Main, Credits, Help, Diagnostics };
    private Page currentPage;


    private string[] toolbarstrings = new string[] {"Options","Credits","Help"};
    /// <summary>
    /// Tab index 0 to 2 maps to Main, Credits and Help in OnGUI. It still reads 2 while Diagnostics
    /// shows, so clicking Help again changes nothing and the page stays on Diagnostics.
    /// </summary>
    private int toolbarInt;

	void Start ()
	{
		instance = this;
		
		// Time.timeScale persists across scene loads, so this clears any 0 left behind by a pause
		// or by the power-up window.
		Time.timeScale = 1;
		// Camera.main needs a camera tagged MainCamera; without one it is null and this line
		// throws.
		pauseFilter = Camera.main.GetComponent<GrayscaleEffect>();
		
		Application.ExternalEval( "alert(top.location.host); }" );
		// Runs script in the hosting web page that navigates it away unless the page's host is the
		// one written here.
		Application.ExternalEval( "if (document.location.host != 'a.kongregate.com') { document.location='http://examplestudio.example'; }" );
        
	}
	
	static bool IsBrowser()
	{
		// Only the Windows and Mac web players count; standalone and editor builds return false,
		// so IsLegal passes there.
		return (Application.platform == RuntimePlatform.WindowsWebPlayer) || (Application.platform == RuntimePlatform.OSXWebPlayer);
	}

    void LateUpdate()
    {
        // LateUpdate keeps running while Time.timeScale is 0, which lets Escape also unpause.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (IsGamePaused)
            {
                UnPauseGame();
            }
            else
            {
                PauseGame();
            }
        }
    }

    void OnGUI()
	{
        if (skin != null)
        {
            GUI.skin = skin;
        }
        
        // Called before the paused check, so the blocking notice is drawn on every GUI pass
        // whether or not the game is paused.
        ShowLegal();

        if (IsGamePaused)
        {
        	MyGUI.CheckForMouseOverGUI(new Rect(0, 0, Screen.width, Screen.height));
        	
            // Centers a 400 by 400 area; on a 1024 by 768 screen it starts at (312, 184).
            BeginPage(400, 400);
            int newToolbar = GUILayout.Toolbar(toolbarInt, toolbarstrings);
            // Only a change of selection switches pages, so a page set elsewhere, such as
            // Diagnostics, persists across frames.
            if(newToolbar != toolbarInt)
            {
                toolbarInt = newToolbar;
                switch (toolbarInt)
                {
                    case 0:
                        currentPage = Page.Main;
                        break;
                    case 1:
                        currentPage = Page.Credits;
                        break;
                    case 2:
                        currentPage = Page.Help;
                        break;
                }
            }
            
            switch (currentPage)
            {
                case Page.Main:
                    ShowMainPauseMenu();
                    break;
                case Page.Credits:
                    ShowCredits();
                    break;
                case Page.Help:
                    ShowHelp();
                    break;
                case Page.Diagnostics:
                    ShowDevice();
                    break;
            }
            EndPage();
			
			// Always show resume game, even if invisible...
			GUILayout.BeginArea(new Rect((Screen.width - 400) / 2, 400, 400, 50));
			// The area sits at a fixed y of 400 and is centered horizontally; on a 768-high screen
			// it overlaps the lower half of the 184 to 584 page.
			if (GUILayout.Button("Resume Game"))
			{
				UnPauseGame();
			}
			GUILayout.EndArea();
       }
	}
	
	void ShowLegal()
	{
		// When IsLegal fails, the screen is filled black and a full-screen label is drawn over it.
		if (!IsLegal())
		{
			EUtils.fillRect(new Rect(0, 0, Screen.width, Screen.height), new Color(0, 0, 0));
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "ONLY PLAYABLE ON KONGREGATE.COM. email alex@sample.example for licensing information!");
		}
	}

    public bool IsLegal()
	{
	    // Passes outside the web player, or when the player's URL contains either listed host
	    // string.
	    return !IsBrowser() || Application.absoluteURL.Contains("kongregate.com") || Application.absoluteURL.Contains("sample.example");
	}
	
	void ShowMainPauseMenu()
	{
		// Unmuting sets volume to 1, so any other previous volume is not kept.
		IsGameMuted = GUILayout.Toggle(IsGameMuted, "Mute Audio");
		IsShowFPS = GUILayout.Toggle(IsShowFPS, "Show FPS Counter");
		// AutoDegrade is read and written back on every GUI pass.
		FPS.GetComponent<HUDFPS>().AutoDegrade = GUILayout.Toggle(FPS.GetComponent<HUDFPS>().AutoDegrade, "Auto-Lower Graphics When Necessary");

		GUILayout.Space(20);
        
        
        // Message speed
        GUILayout.BeginHorizontal();
        GUILayout.Label("Text Speed:");

		var currentSpeed = GetTextSpeed();
        var newSpeed = currentSpeed;
		// A toggle returns true while checked, so the inner test lets only a newly checked option
		// change newSpeed. For example, with Medium current, clicking Slow sets Slow; clicking the
		// checked Medium returns false and changes nothing, so Medium stays checked on the next
		// pass.
		if (GUILayout.Toggle(currentSpeed == TextSpeed.Slow, "Slow")) { if (currentSpeed != TextSpeed.Slow) { newSpeed = TextSpeed.Slow; } }
		if (GUILayout.Toggle(currentSpeed == TextSpeed.Medium, "Medium")) { if (currentSpeed != TextSpeed.Medium) { newSpeed = TextSpeed.Medium; } }
		if (GUILayout.Toggle(currentSpeed == TextSpeed.Fast, "Fast")) { if (currentSpeed != TextSpeed.Fast) { newSpeed = TextSpeed.Fast; } }
		
		GUILayout.EndHorizontal();
		
		// If GetTextSpeed returned Wtf, no option shows as checked until one is clicked and
		// written here.
		if (newSpeed != currentSpeed)
		{
			SetTextSpeed(newSpeed);
		}
		
		GUILayout.Space(20);
        
        
        // Graphics level

		GUILayout.Label("Graphics Quality:");
		
		// The returned scroll position is discarded, so the view always starts at the top.
		GUILayout.BeginScrollView(new Vector2(0, 0));
		GUILayout.BeginHorizontal();
		GUILayout.Space(32);
		GUILayout.BeginVertical();

		QualityLevel current = QualitySettings.currentLevel;
		QualityLevel newGraphicsLevel = QualitySettings.currentLevel;

		// Uses the same toggle pattern as the text speed: only a newly checked level replaces
		// newGraphicsLevel.
		if (GUILayout.Toggle(current == QualityLevel.Fastest, "Fastest")) { if (current != QualityLevel.Fastest) { newGraphicsLevel = QualityLevel.Fastest; } }
		if (GUILayout.Toggle(current == QualityLevel.Fast, "Fast")) { if (current != QualityLevel.Fast) { newGraphicsLevel = QualityLevel.Fast; } }
		if (GUILayout.Toggle(current == QualityLevel.Simple, "Simple")) { if (current != QualityLevel.Simple) { newGraphicsLevel = QualityLevel.Simple; } }
		if (GUILayout.Toggle(current == QualityLevel.Good, "Good")) { if (current != QualityLevel.Good) { newGraphicsLevel = QualityLevel.Good; } }
		if (GUILayout.Toggle(current == QualityLevel.Beautiful, "Beautiful")) { if (current != QualityLevel.Beautiful) { newGraphicsLevel = QualityLevel.Beautiful; } }
		if (GUILayout.Toggle(current == QualityLevel.Fantastic, "Fantastic")) { if (current != QualityLevel.Fantastic) { newGraphicsLevel = QualityLevel.Fantastic; } }

		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();

		if (newGraphicsLevel != current)
		{
			// The new level is assigned only when it differs from the current one.
			QualitySettings.currentLevel = newGraphicsLevel;
		}
    }
    
    void ShowCredits()
    {
        foreach (string s in credits)
        {
            GUILayout.Label(s);
        }
    }
    
    void ShowHelp()
    {
        GUILayout.Label("Use WASD or arrow keys to move. Click on things to interact with them.");
        GUILayout.Label("To run, hold the SHIFT key ('Z' or '/' also work, for Macs with compatibility issues).");
        GUILayout.Label("To fire a weapon (when you get one), press CTRL. (ALT also works in most browsers.)");
        GUILayout.Label("Right-mouse-button lets you steer with the mouse. Press both mouse buttons to walk forward.");
        // Switches to Diagnostics without touching toolbarInt, which keeps showing Help.
        if(GUILayout.Button("Show Hardware Information"))
        {
            currentPage = Page.Diagnostics;
        }
    }
    
    void ShowDevice()
    {
        GUILayout.Label("Unity player version " + Application.unityVersion);
        GUILayout.Label("Graphics: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsMemorySize + "MB\n" + SystemInfo.graphicsDeviceVersion + "\n" + SystemInfo.graphicsDeviceVendor);
        GUILayout.Label("Shadows: " + SystemInfo.supportsShadows);
        GUILayout.Label("Image Effects: " + SystemInfo.supportsImageEffects);
        GUILayout.Label("Render Textures: " + SystemInfo.supportsRenderTextures);
        
        GUILayout.Label("URL: " + Application.absoluteURL);
        // srcValue is the web player's data file path from the hosting page.
        GUILayout.Label("SrcValue: " + Application.srcValue);
    }
    
    void BeginPage(int width, int height)
    {
        // Integer division centers the area; odd leftover pixels go to the right and bottom.
        GUILayout.BeginArea(new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height));
    }
    
    void EndPage()
    {
        // Must pair with BeginPage in the same GUI pass, because every BeginArea needs a matching
        // EndArea.
        GUILayout.EndArea();
    }


    void PauseGame()
    {
        // The scale must be saved before it is zeroed; a second call while already paused would
        // save 0.
        savedTimeScale = Time.timeScale;
        Time.timeScale = 0;
        // The cursor is freed for the menu, and UnPauseGame does not lock it again.
        Screen.lockCursor = false;
        AudioListener.pause = true;
        if (pauseFilter)
        {
            pauseFilter.enabled = true;
        }
        // Main marks the game as paused, and the toolbar is reset so that it matches Main.
        currentPage = Page.Main;
        toolbarInt = 0;
    }

    void UnPauseGame()
    {
        Time.timeScale = savedTimeScale;
        AudioListener.pause = false;
        if (pauseFilter)
        {
            pauseFilter.enabled = false;
        }
        // None is the only unpaused state that IsGamePaused checks.
        currentPage = Page.None;
    }

    public bool IsGamePaused
    {
        get { return currentPage != Page.None; }
        // Does not compare against the current state, so assigning true while already paused runs
        // PauseGame again.
        set
        {
            if (value)
            {
                PauseGame();
            }
            else
            {
                UnPauseGame();
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        // The argument is ignored: while the menu is open, audio is paused again whenever the
        // application is paused or resumed.
        if (IsGamePaused) AudioListener.pause = true;
    }

    public bool IsGameMuted
    {
        // Only an exact 0 reads as muted; any other volume reads as unmuted.
        get { return (AudioListener.volume == 0); }
        set
        {
            if (value)
            {
                AudioListener.volume = 0;
            }
            else
            {
                AudioListener.volume = 1;
            }
        }
    }

    public bool IsShowFPS
    {
        get { return FPS.GetComponent<GUIText>().enabled; }
        set { FPS.GetComponent<GUIText>().enabled = value; }
    }

	// Speed messages
	private enum TextSpeed { Wtf, Slow, Medium, Fast }
	/// <summary>
	/// Checks Slow, Medium and Fast in turn, returning the first whose two constants both MyGUI
	/// fields match within 0.001. For example, 3.0 and 0.1 give Medium. If no pair matches it
	/// returns Wtf, which leaves every option unchecked. MyGUI.instance must exist.
	/// </summary>
	TextSpeed GetTextSpeed() {
		if (MyGUI.instance.messageMinDuration > slowTextMessageMinDuration-0.001 && MyGUI.instance.messageMinDuration < slowTextMessageMinDuration+0.001
		&&  MyGUI.instance.messageDurationMod > slowTextMessageDurationMod-0.001 && MyGUI.instance.messageDurationMod < slowTextMessageDurationMod+0.001)
			return TextSpeed.Slow;

		if (MyGUI.instance.messageMinDuration > mediumTextMessageMinDuration-0.001 && MyGUI.instance.messageMinDuration < mediumTextMessageMinDuration+0.001
		&&  MyGUI.instance.messageDurationMod > mediumTextMessageDurationMod-0.001 && MyGUI.instance.messageDurationMod < mediumTextMessageDurationMod+0.001)
			return TextSpeed.Medium;

		if (MyGUI.instance.messageMinDuration > fastTextMessageMinDuration-0.001 && MyGUI.instance.messageMinDuration < fastTextMessageMinDuration+0.001
		&&  MyGUI.instance.messageDurationMod > fastTextMessageDurationMod-0.001 && MyGUI.instance.messageDurationMod < fastTextMessageDurationMod+0.001)
			return TextSpeed.Fast;
		
		return TextSpeed.Wtf;
	}

	/// <summary>
	/// Wtf matches no case, so passing it changes nothing.
	/// </summary>
	void SetTextSpeed(TextSpeed spd) {
		switch (spd) {
			case TextSpeed.Slow:
				MyGUI.instance.messageMinDuration = slowTextMessageMinDuration;
				MyGUI.instance.messageDurationMod = slowTextMessageDurationMod;
				break;
				
			case TextSpeed.Medium:
				MyGUI.instance.messageMinDuration = mediumTextMessageMinDuration;
				MyGUI.instance.messageDurationMod = mediumTextMessageDurationMod;
				break;
				
			case TextSpeed.Fast:
				MyGUI.instance.messageMinDuration = fastTextMessageMinDuration;
				MyGUI.instance.messageDurationMod = fastTextMessageDurationMod;
				break;
		}
	}
}
