/*
 * Activates the child of the used object named in usageParams; nothing happens if there is no used
 * object or no matching child.
 */
using System.Collections;
using UnityEngine;

public class Usage_ActivateChild : Usage
{
  public Usage_ActivateChild( UsageInfo config ) : base( config )
  {
  }

  protected override IEnumerator Use()
  {
    if( usee != null )
    {
      GameObject thing = EUtils.FindChildNamed(usee.transform, usageConfig.usageParams);
      if( thing )
      {
        thing.active = true;
      }
    }

    yield return null;
  }
}
