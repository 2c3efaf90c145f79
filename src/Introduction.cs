/*
 * Plays the scripted opening cutscene, then hands off to the gameplay scene at build index 1.
 * Start builds the GUI styles and launches the EngageEvent coroutine. That coroutine steps through
 * the scene by changing shared fields: story text, logo, overlay colour, the legibility box and
 * showPct. OnGUI reads those fields and draws them on every GUI pass. SetStoryText resets the
 * typewriter state and DrawStoryText reveals it one character at a time. A click anywhere, or the
 * end of the coroutine, sets showPct; OnGUI then shows stream progress and loads scene 1 as soon
 * as it can.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Introduction : MonoBehaviour
{
  /// <summary>
  /// Minimum seconds between revealed characters. DrawStoryText resets the timer on each reveal,
  /// and Time.time is fixed within a frame, so at most one character appears per frame. The
  /// 36-character first line therefore takes at least 0.9 s.
  /// </summary>
  private const float STORY_TYPE_SPEED = 0.025f;

  public GameObject deadGuy;

  /// <summary>
  /// The target line and the prefix typed so far. fullStoryText stays null until the first
  /// SetStoryText, and until then DrawStoryText draws nothing.
  /// </summary>
  private string fullStoryText;
  private string curStoryText;
  private float storyTimer;
  /// <summary>
  /// Sized to the whole line, not to the typed prefix.
  /// </summary>
  private Rect storyRect;

  public Font storyFont;
  public Font smallStoryFont;
  public AudioClip breathing;
  public AudioClip dying;
  public Texture2D logo;

  private GUIStyle style;
  private GUIStyle loadingLabelStyle;

  private bool showLogo;
  private bool showPct;
  private bool legiblizeStoryText;
  /// <summary>
  /// A full-screen tint drawn under the logo and the text; while it is clear, OnGUI skips the fill.
  /// </summary>
  private Color overlayColor = Color.clear;

  // Use this for initialization
  void Start()
  {
    // This one style serves the skip button and the story text, and EngageEvent later changes its
    // font and colour.
    style = new GUIStyle();
    style.font = storyFont;
    style.normal.textColor = new Color(0.2f, 0.2f, 0.2f);
    style.alignment = TextAnchor.MiddleLeft;

    loadingLabelStyle = new GUIStyle();
    loadingLabelStyle.normal.textColor = new Color(0,0,0,0.7f);

    StartCoroutine("EngageEvent");
  }

  void OnGUI()
  {
    // An empty-text button covering the screen, drawn first so the other controls sit above it.
    // The style has no background, so the button only catches a click, which jumps straight to
    // loading.
    if( GUI.Button(
      new Rect(0, 0, Screen.width, Screen.height),
      string.Empty,
      style) )
    {
      showPct = true;
    }

    if( overlayColor != Color.clear )
    {
      EUtils.fillRect(new Rect(0,0,Screen.width,Screen.height), overlayColor);
    }

    if( showLogo )
    {
      // Integer division centres the logo at its native pixel size.
      GUI.DrawTexture(
        new Rect( 
          (Screen.width - logo.width)/2,
          (Screen.height - logo.height)/2,
          logo.width,
          logo.height
          ),
        logo
        );
    }
    

    DrawStoryText();

    if( showPct )
    {
      string pctText;

      // Stream progress runs from 0 to 1, so 0.456 becomes 45; only a fully streamed level reads
      // 100.
      int val = Mathf.FloorToInt( Application.GetStreamProgressForLevel(1) * 100 );
      if( val == 100 )
      {
        pctText = "Loading...";
      }
      else
      {
        pctText = "Still Downloading... " + val + "%";
      }

      Vector2 sz = loadingLabelStyle.CalcSize( new GUIContent( pctText ) );

      // Sized to its text and placed 10 pixels in from the bottom-right corner.
      GUI.Label(
        new Rect(Screen.width-(sz.x+10), Screen.height-(sz.y+10), sz.x, sz.y),
        pctText,
        loadingLabelStyle
        );

      if( Application.CanStreamedLevelBeLoaded(1) )
      {
        // Stopping by name works because Start launched the coroutine by name, so the cutscene
        // stops before the scene switch.
        StopCoroutine("EngageEvent");
        Application.LoadLevel(1);
      }
    }
  }


  // Set the story text. Goes a single line across the screen, type-writer style.
  protected void SetStoryText( string text )
  {
    SetStoryText( text, 1 );
  }

  // Secondary version can force story text to appear elsewhere on screen
  protected void SetStoryText( string text, float offset )
  {
    fullStoryText = text;
    curStoryText = string.Empty;
    storyTimer = Time.time;

    // The rect fits the whole line, so the partial text, drawn left-aligned, grows in place
    // instead of re-centring with each character.
    Vector2 size = style.CalcSize( new GUIContent( fullStoryText ) );
    // offset counts fifths of the screen height: 1 puts the line one fifth down, and 4 puts it
    // four fifths down, which is where "Presents" sits under the logo.
    storyRect = new Rect(
      (Screen.width - size.x) / 2,
      (Screen.height/5f) * offset,
      size.x,
      size.y
      );

  }

  private void DrawStoryText()
  {
    if( fullStoryText == null ) return;

    if( Time.time - storyTimer > STORY_TYPE_SPEED && curStoryText.Length < fullStoryText.Length )
    {
      storyTimer = Time.time;
      curStoryText = fullStoryText.Substring(0, curStoryText.Length + 1);
    }

    // The box width follows the typed prefix, so it grows with the text; its height comes from the
    // full line.
    if( legiblizeStoryText )
    {
      // Draw a translucent white box behind the story text so you can read it
      EUtils.fillRect(
        new Rect(storyRect.x, storyRect.y, style.CalcSize( new GUIContent( curStoryText ) ).x, storyRect.height),
        new Color(1,1,1,0.3f)
        );
    }

    GUI.Label(
      storyRect,
      curStoryText,
      style
      );
  }

  // The story coroutine is where the bulk of the game introduction is executed
  IEnumerator EngageEvent()
  {
    GameObject cameraObject = GameObject.Find("Main Camera");
    Camera camera = cameraObject.camera;
    AudioSource aud = deadGuy.audio;

    aud.clip = breathing;
    aud.loop = true;
    aud.Play();
    legiblizeStoryText = true;

    SetStoryText( "One year ago today, my husband died." );

    // Running
    deadGuy.animation.Play("run");

    float runTime = 4.0f;
    float moveAmtPerFrame = 0.04f;

    // Parenting makes the camera ride along while the man runs.
    camera.transform.parent = deadGuy.transform;

    // Each pass waits one physics step and moves the man 0.04 units along his local -Y. With a
    // 0.02 s fixed step, the 4 s run is 200 steps, or 8 units.
    while( runTime > 0 )
    {
      yield return new WaitForFixedUpdate();

      runTime -= Time.fixedDeltaTime;

      // Move man
      deadGuy.transform.Translate( 0, -moveAmtPerFrame, 0 );
    }

    deadGuy.animation["die"].speed = 0.4f;
    deadGuy.animation.Play("die");

    SetStoryText( "Apparently he had a heart attack." );

    float orgCameraKeepMovingTime = 3f;
    float cameraKeepMovingTime = orgCameraKeepMovingTime;
    float timeTilSfx = 2.5f;
    aud.loop = false;
    while( cameraKeepMovingTime > 0 )
    {
      yield return new WaitForFixedUpdate();
      // Backs the camera away in its own space, while LookAt keeps it aimed 1 unit above the man's
      // origin.
      camera.transform.Translate( 0.0f, moveAmtPerFrame / 100.0f, -moveAmtPerFrame);
      camera.transform.LookAt(deadGuy.transform.position + new Vector3(0, 1, 0));
      cameraKeepMovingTime -= Time.fixedDeltaTime;
      // timeTilSfx counts down. The first step at or below zero plays the dying sound and sets the
      // value to -1; later decrements keep it below -1, so the sound plays once, about 2.5 s into
      // this 3 s loop.
      if( timeTilSfx <= 0 && timeTilSfx > -1 )
      {
        aud.PlayOneShot( dying );
        timeTilSfx = -1;
      }
      else
      {
        timeTilSfx -= Time.fixedDeltaTime;
      }
    }
    
    // Slow motion-ize the death throes a bit
    deadGuy.animation["die"].speed = 0.2f;
    yield return new WaitForSeconds(2.5f);

    legiblizeStoryText = false;
    SetStoryText( "But that same day, he left a note for me." );
    GrayscaleEffect ge = camera.GetComponent<GrayscaleEffect>();
    ge.enabled = true;
    // 256 is 1 << 8, so from here on only layer 8 is rendered.
    camera.cullingMask = 256; // Deadbits layer

    // Speed 0 freezes the death pose for 3 s.
    deadGuy.animation["die"].speed = 0.0f;
    yield return new WaitForSeconds(3);
    deadGuy.animation["die"].speed = 0.2f;
    SetStoryText( "It said after he died..." );

    float orgFallTime = 4.0f;
    float fallTime = orgFallTime;
    while( fallTime > 0 )
    {
      yield return new WaitForFixedUpdate();
      fallTime -= Time.fixedDeltaTime;
      // fallTime/orgFallTime runs from 1 down to 0, so rampOffset climbs from 0 to 1 over the 4 s.
      ge.rampOffset = Mathf.Lerp( 1.0f, 0.0f, fallTime/orgFallTime );
    }

    SetStoryText( "... I should wait one year" );
    yield return new WaitForSeconds(2);

    SetStoryText( "... and then visit him at the cemetery." );
    yield return new WaitForSeconds(2);

    // Fade out the story text
    float textFade = 1.0f;
    while( textFade > 0 )
    {
      yield return new WaitForFixedUpdate();
      // Only alpha changes, falling from 1 toward 0 over about a second while the colour stays the
      // same.
      style.normal.textColor = new Color( style.normal.textColor.r, style.normal.textColor.g, style.normal.textColor.b, textFade );
      textFade -= Time.fixedDeltaTime;
    }

    showLogo = true;
    yield return new WaitForSeconds(1);

    // Fade to black
    float orgFadeToBlackTime = 1.0f;
    float fadeToBlackTime = orgFadeToBlackTime;
    while( fadeToBlackTime > 0 )
    {
      yield return new WaitForFixedUpdate();
      fadeToBlackTime -= Time.fixedDeltaTime;
      // Alpha rises from 0 to 1 over 1 s. OnGUI draws the overlay before the logo and the text, so
      // both stay visible on the darkened screen.
      overlayColor = new Color( 0, 0, 0.1f, Mathf.Lerp( 1.0f, 0.0f, fadeToBlackTime/orgFadeToBlackTime ) );
    }

    style.font = smallStoryFont;
    // White, smaller text for "Presents", set four fifths down against the dark overlay.
    style.normal.textColor = Color.white;
    SetStoryText( "Presents", 4 );
    yield return new WaitForSeconds(2);

    showLogo = false;
    style.font = storyFont;
    SetStoryText( "The Premature Death of Edmund Harlow" );
    yield return new WaitForSeconds(3);

    // Resets the die clip, the camera effect and full text alpha before the scene hand-off.
    deadGuy.animation.Stop("die");
    deadGuy.animation["die"].speed = 1.0f;
    ge.enabled = false;
    style.normal.textColor = new Color( style.normal.textColor.r, style.normal.textColor.g, style.normal.textColor.b, 1 );

    // Load the gameplay level once it has streamed in
    showPct = true;
  }
}
