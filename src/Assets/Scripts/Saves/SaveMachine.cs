/*
 * A machine that starts a save when the player interacts; SaveFinish then reopens it, clears
 * usingTrigger and hands the player a bone position to finish at.
 */
using UnityEngine;

public class SaveMachine : Machine
{
    public void SaveFinish()
    {
        this.state = MachineState.Opened;
        usingTrigger = false;
        playerInteractive.SaveGameFinish(this, GetBoneWorldPos(playerBone));
    }

    public override void InteractiveWithPlayer(PlayerInteractive player)
    {
        // The first interacting player is cached and reused for the CanUseMachine check on later
        // calls.
        if (playerInteractive == null)
        {
            playerInteractive = player;
        }

        if (!playerInteractive.CanUseMachine())
        {
            return;
        }

        print("Save Data");
        animator.SetTrigger(anpropUse);
        state = MachineState.Using;
        GameAudio.Instance.Play("saveMachine0");
        player.SaveGameStart(this);
        usingTrigger = true;
    }
}
