/*
 * Shows a window where the hero spends unspent points on upgrades from a fixed table; second-tier
 * upgrades are offered only once their first tier is owned. While the window is open, time is
 * stopped. Purchases are queued in newlyBoughtPowerups and the point count drops at once. When
 * showWindow turns false, OnGUI restores time scale 1 and passes the queued upgrades to
 * Hero.AddPowerup. Spending the last point starts closingAnim, which Update uses to shrink the
 * window until it closes itself. Nothing is drawn while the pause menu is open.
 */
using UnityEngine;

public class PowerupGUI : MonoBehaviour
{
    public GUISkin skin;

    // ====================================================================================
    // Inner Private Classes
    // ====================================================================================

    class PowerupInfo
    {
        public Powerup id;
        /// <summary>
        /// Powerup.None marks a top-level entry; any other value must be owned or queued before
        /// this entry appears.
        /// </summary>
        public Powerup prerequisite;
        public string name;
        public string description;
        public PowerupInfo(Powerup _id, Powerup _req, string _name, string _desc)
        {
            id = _id; prerequisite = _req; name = _name; description = _desc;
        }
    }


    // ====================================================================================
    // Public Fields
    // ====================================================================================

    public bool showWindow = false;

    // ====================================================================================
    // Private Fields
    // ====================================================================================


    private Rect windowRect;
    /// <summary>
    /// Built in Start; ConfigHeader refills its text on every pass while the window shows.
    /// </summary>
    private EHtml_Renderer heading;
    /// <summary>
    /// Kept between frames so the list does not jump back to the top.
    /// </summary>
    private Vector2 scrollPos = new Vector2(0, 0);
    /// <summary>
    /// Holds the previous pass's showWindow, which lets OnGUI act once on the opening pass and once
    /// on the closing pass.
    /// </summary>
    private bool wasShowing;

    /// <summary>
    /// -1 means idle; otherwise it counts up from 0 after the last point is spent.
    /// </summary>
    private float closingAnim = -1f;

    /// <summary>
    /// hasPowerup rejects repeats, so one opening queues each of the 22 table entries at most once,
    /// well under the 100 slots.
    /// </summary>
    private Powerup[] newlyBoughtPowerups = new Powerup[100];
    private int nNewlyBoughtPowerups;


    // powerups and their prerequisites
    private PowerupInfo[] powerups = 
    {
        new PowerupInfo( Powerup.MaxStamina1, Powerup.None, "Breathing Mastery", "Your stamina bar grows larger"),
        new PowerupInfo( Powerup.MaxStamina2, Powerup.MaxStamina1, "Breathing Mastery 2", "Your stamina bar grows even larger"),
        new PowerupInfo( Powerup.HolyWaterLoot1, Powerup.None, "Holy Convenience", "Defeated enemies sometimes drop holy water refills"),
        new PowerupInfo( Powerup.HolyWaterLoot2, Powerup.HolyWaterLoot1, "Holy Convenience 2", "Defeated enemies drop holy water refills more often"),
        new PowerupInfo( Powerup.Regeneration1, Powerup.None, "Regeneration", "You naturally regain health faster"),
        new PowerupInfo( Powerup.Regeneration2, Powerup.Regeneration1, "Regeneration 2", "You naturally regain health even faster"),
        new PowerupInfo( Powerup.BroodwichLoot1, Powerup.None, "Snack Lord", "Defeated enemies sometimes drop snacks from hell"),
        new PowerupInfo( Powerup.BroodwichLoot2, Powerup.BroodwichLoot1, "Snack Lord 2", "Defeated enemies are more likely to drop snacks"),
        new PowerupInfo( Powerup.WaterMiser1, Powerup.None, "Water Miser", "Hold more doses of holy water"),
        new PowerupInfo( Powerup.WaterMiser2, Powerup.WaterMiser1, "Water Miser 2", "Hold even more doses of holy water"),
        new PowerupInfo( Powerup.MarrowMaster, Powerup.None, "Marrow Master", "Picking up bones heals you"),
        new PowerupInfo( Powerup.StaminaRegen1, Powerup.None, "Quick Recovery", "Your stamina returns faster"),
        new PowerupInfo( Powerup.StaminaRegen2, Powerup.StaminaRegen1, "Quick Recovery 2", "Your stamina returns even faster"),
        new PowerupInfo( Powerup.BoneSaver, Powerup.None, "Bone Saver", "Consume fewer bones when shooting fireballs"),
        new PowerupInfo( Powerup.BoneSaver2, Powerup.BoneSaver, "Bone Saver 2", "Consume even fewer bones when shooting fireballs"),
        new PowerupInfo( Powerup.MagneticBone, Powerup.None, "Magnetic Bones", "Pick up bones just by walking near them"),
        new PowerupInfo( Powerup.SixthSense1, Powerup.None, "Sixth Sense", "Hidden items occasionally make their presence known"),
        new PowerupInfo( Powerup.SixthSense2, Powerup.SixthSense1, "Sixth Sense 2", "Hidden items sparkle more often"),
        new PowerupInfo( Powerup.MaxHealth1, Powerup.None, "Longevity", "Your health bar grows larger"),
        new PowerupInfo( Powerup.MaxHealth2, Powerup.MaxHealth1, "Longevity 2", "Your health bar grows even larger"),
        new PowerupInfo( Powerup.Sprinter1, Powerup.None, "Preternatural Swiftness", "You run faster"),
        new PowerupInfo( Powerup.Sprinter2, Powerup.Sprinter1, "Preternatural Swiftness 2", "You run even faster, and walk a bit faster, too"),
    };


    // ====================================================================================
    // Unity MonoBehaviour Methods
    // ====================================================================================

    void Start()
    {
        // Needs an object named "Main Camera" that carries both EHtml_Config and MyGUI components.
        heading = new EHtml_Renderer(GameObject.Find("Main Camera").GetComponent<EHtml_Config>());
        heading.defaultFontName = "itemdesc";
        heading.defaultBackgroundColor = Color.clear;
        heading.imageLookup = GameObject.Find("Main Camera").GetComponent<MyGUI>();
    }

    void Update()
    {
        if (closingAnim != -1f)
        {
            // Counted per frame: the window holds the time scale, and so deltaTime, at 0.
            closingAnim += Time.fixedDeltaTime;
            // After a 0.5 second delay...
            if (closingAnim > 0.5f)
            {
                // Shrinks the window by 20 pixels a side per frame. From 400 by 350, height falls
                // below 50 on the 16th step, at 80 by 30, and the window closes.
                float width = windowRect.width - 20;
                float height = windowRect.height - 20;
                if (width < 50 || height < 50)
                {
                    closingAnim = -1;
                    showWindow = false;
                }
                windowRect = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);
            }
        }
        else
        {
            // Recentered at full size each frame while idle, so screen resizes are followed and a
            // finished shrink is undone.
            windowRect = new Rect((Screen.width - 400) / 2, (Screen.height - 350) / 2, 400, 350);
        }
    }

    /// <summary>
    /// Queued purchases count as owned. This unlocks second tiers and keeps their toggles checked
    /// before Hero receives them.
    /// </summary>
    private bool hasPowerup(Powerup p)
    {
        for (int i = 0; i < nNewlyBoughtPowerups; i++)
        {
            if (newlyBoughtPowerups[i] == p) return true;
        }
        return Hero.instance.HasPowerup(p);
    }

    void ConfigHeader()
    {
        // The wording changes for 0, 1 and more points, and 0 is shown in gray.
        int n = Hero.instance.unspentHeroPoints;

        if (n == 0)
        {
            heading.processHtml("You have <color=aaaaaa>0</color> unspent Power Points.\nCurrently Available Power Ups:");
        }
        else if (n == 1)
        {
            heading.processHtml("You have <color=00cc00>1</color> unspent Power Point.\nCurrently Available Power Ups:");
        }
        else
        {
            heading.processHtml("You have <color=00cc00>" + n + "</color> unspent Power Points.\nCurrently Available Power Ups:");
        }
    }

    void OnGUI()
    {
        // Returning early leaves wasShowing untouched, so neither the opening nor the closing step
        // runs while the pause menu is up.
        if (PauseMenu.instance.IsGamePaused)
            return;

        if (skin)
        {
            GUI.skin = skin;
        }

        GUI.depth = 0;

        // Configure the window
        if (showWindow)
        {
            // On the opening pass only, time is stopped and the purchase queue is cleared.
            if (!wasShowing)
            {
                ConfigHeader();
                Time.timeScale = 0;
                nNewlyBoughtPowerups = 0;
            }
            wasShowing = true;

            MyGUI.CheckForMouseOverGUI(windowRect);

            // GUI.Window calls DrawPowerupWindow with id 2, and FocusWindow keeps that window in
            // front.
            GUI.Window(2, windowRect, DrawPowerupWindow, "Power Ups");
            GUI.FocusWindow(2);
            // Rebuilt after drawing so the point count reflects a purchase made this pass.
            ConfigHeader();
        }
        else
        {
            // On the closing pass, time scale is set to 1 rather than to a saved value, and the
            // queued upgrades are committed.
            if (wasShowing)
            {
                Time.timeScale = 1;

                for (int i = 0; i < nNewlyBoughtPowerups; i++)
                {
                    Hero.instance.AddPowerup(newlyBoughtPowerups[i]);
                }
                nNewlyBoughtPowerups = 0;
            }
            wasShowing = false;
            // Stops the shrink, so the next Update restores the full-size rectangle.
            closingAnim = -1;
        }
    }


    // ====================================================================================
    // Private Methods
    // ====================================================================================

    void DrawPowerupWindow(int id)
    {
        // Draws the rendered header at a layout width of 350.
        EUtils.GUILayout_EHtmlRenderer(heading, 350.0f);

        scrollPos = GUILayout.BeginScrollView(scrollPos);
        GUILayout.BeginVertical();

        // Counts the top-level entries drawn so far; the check below uses it.
        int numTops = 0;
        foreach (PowerupInfo p in powerups)
        {
            // Limits the list to totalHeroPoints + 5 top-level upgrades, each with its second tier.
            // With 2 total points, the list stops before the 8th root entry.
            if (p.prerequisite == Powerup.None && numTops >= Hero.instance.totalHeroPoints + 5)
                break;

            // Second tiers whose prerequisite is neither owned nor queued are skipped.
            if (p.prerequisite != Powerup.None && !hasPowerup(p.prerequisite))
                continue;

            bool o = hasPowerup(p.id);
            // An owned entry's toggle stays checked, and clicking it does nothing because o is
            // true. With no points left, clicking an unowned entry also does nothing.
            if (GUILayout.Toggle(o, p.name))
            {
                if (!o && Hero.instance.unspentHeroPoints > 0)
                {
                    newlyBoughtPowerups[nNewlyBoughtPowerups++] = p.id;
                    // The point is deducted at once, but the upgrade reaches Hero only when the
                    // window closes.
                    --Hero.instance.unspentHeroPoints;

                    if (Hero.instance.unspentHeroPoints == 0)
                    {
                        // Spending the last point starts the close countdown instead of closing
                        // the window at once.
                        closingAnim = 0;
                    }
                }
            }
            GUILayout.BeginHorizontal();
            GUILayout.Space(40);
            GUILayout.Label(p.description);
            GUILayout.EndHorizontal();

            // A top-level entry is counted after it is drawn, so the limit is checked only at the
            // next top-level entry.
            if (p.prerequisite == Powerup.None)
                numTops++;
        }
        GUILayout.EndVertical();
        GUILayout.EndScrollView();

        // Done Button
        if (GUILayout.Button("Done"))
        {
            // Purchases are committed by OnGUI's closing step on the next pass, not here.
            showWindow = false;
        }
    }
}
