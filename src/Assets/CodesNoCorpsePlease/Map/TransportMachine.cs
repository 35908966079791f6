/*
 * Machine that, when ready, enabled and usable by the player, plays its use animation and sound,
 * marks itself Using and starts the player's transport. DoTransport then marks it Opened, asks
 * Engine to change scene with transportSceneIndex and OriginalLab, and finishes the transport at
 * the player bone's world position.
 */
using UnityEngine;

public class TransportMachine : Machine
{
    public SceneIndex transportSceneIndex;

    protected override bool CheckEnable(PlayerInteractive playerInteractive)
    {
        return !disable;
    }

    public override void InteractiveWithPlayer(PlayerInteractive player)
    {
        if (!ready)
            return;
        if (disable)
            return;
        if (playerInteractive == null)
            playerInteractive = player;
        if (!playerInteractive.CanUseMachine())
            return;
        animator.SetTrigger(anpropUse);
        state = MachineState.Using;
        GameAudio.Instance.Play("saveMachine0", false);
        player.TransportStart(this);
        usingTrigger = true;
    }

    public void DoTransport()
    {
        state = MachineState.Opened;
        usingTrigger = false;
        Engine.Instance.ChangeScene(transportSceneIndex, SceneIndex.OriginalLab);
        playerInteractive.TransportFinish(this, GetBoneWorldPos(playerBone));
    }
}
