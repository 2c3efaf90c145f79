/*
 * Records the win, then stores the hero points, the three secret flags (as 1 or 0) and the spoon
 * count in PlayerPrefs so they survive the scene change. Finally it loads the Ending scene.
 */
using System.Collections;
using UnityEngine;

public class Usage_EndGame : Usage
{
  public Usage_EndGame( UsageInfo config ) : base( config )
  {
  }

  protected override IEnumerator Use()
  {
    // Activate Scroll to End screen
    // =============================
    Statistics.instance.WonGame();

    // Record preview stuff
    PlayerPrefs.SetInt("PreviewHeroPointsEarned", Hero.instance.totalHeroPoints );
    PlayerPrefs.SetInt("PreviewSecret1", Statistics.instance.secret1 ? 1 : 0 );
    PlayerPrefs.SetInt("PreviewSecret2", Statistics.instance.secret2 ? 1 : 0 );
    PlayerPrefs.SetInt("PreviewSecret3", Statistics.instance.secret3 ? 1 : 0 );
    PlayerPrefs.SetInt("PreviewSpoonsFound", Statistics.instance.nSpoons );

    Application.LoadLevel("Ending");

    yield return null;
  }
}
