/*
 * Calls the elevator to this panel's level. Both the icon and the interaction are suppressed when
 * the elevator is already at levelIndex or a call from this panel is running. Nothing in this
 * class clears usingTrigger again.
 */
using UnityEngine;

public class ElevatorPanel : WorldTrigger
{
    [Space(10)]
    public int levelIndex;
    public Elevator elevator;

    protected override bool ShowInteractiveIcon()
    {
        return playerStay && !usingTrigger && levelIndex != elevator.currentLevel;
    }

    public override void InteractiveWithPlayer(PlayerInteractive player)
    {
        if (elevator.currentLevel == levelIndex)
        {
            return;
        }

        if (usingTrigger)
        {
            return;
        }
        elevator.audio.Play("elevatorSwitch", false);
        GameAudio.Instance.Play("elevatorPanel", false);
        elevator.Call(levelIndex, 0);
        usingTrigger = true;
    }
}
