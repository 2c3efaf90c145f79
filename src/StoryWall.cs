/*
 * A wall that, when the hero collides, shows the message of the first rule whose state flag lies
 * within that rule's range. It deactivates itself once a chosen flag changes.
 */
using UnityEngine;

[System.Serializable]
public class StoryWallRule
{
  public string stateFlag;
  public int minStateValue = 1;
  public int maxStateValue = 999;
  public string message;
  public bool highPriority = false;
}

public class StoryWall : StateFlagHandler
{
  public StoryWallRule[] messages;
  public string defaultMessage;

  public string stateFlagToDisableWall;

  public void OnHeroCollides()
  {
    // Rules are tested in array order and the first match wins. High-priority rules go to the main
    // message and the rest to the low-priority one.
    for( int i = 0; i < messages.Length; ++i )
    {
      int val = GameState.instance.GetStateFlag( messages[i].stateFlag );
      if( val >= messages[i].minStateValue &&                      
        val <= messages[i].maxStateValue )
      {
        if( messages[i].highPriority )
        {
          MyGUI.instance.SetMessageText( messages[i].message );
        }
        else
        {
          MyGUI.instance.SetLowPriMessageText( messages[i].message );
        }
        return;
      }
    }

    // Reached only when no rule matched.
    if( defaultMessage != string.Empty )
    {
      MyGUI.instance.SetLowPriMessageText( defaultMessage );
    }
  }

  public override void OnStateFlagChanged(string stateFlag, int val)
  {
    if( stateFlag == stateFlagToDisableWall )
    {
      // Any change to that flag, whatever its value, deactivates the wall and its children.
      this.gameObject.SetActiveRecursively( false );
    }
  }
}
