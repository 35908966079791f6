/*
 * Dialog talker with a one-second cooldown. Starting a talk locks player input and opens the
 * dialog. Finishing restores input and returns the camera to idle, and it blocks both talking and
 * the interact icon until one second has passed.
 */
using UnityEngine;

public class Pc : DialogTalker
{
    private float nextCanTalkTime = -1;


    protected override bool ShowInteractiveIcon()
    {
        return playerStay && !usingTrigger && nextCanTalkTime <= Time.time;
    }

    public override void StartTalk(PlayerInteractive player)
    {
        if (nextCanTalkTime > Time.time)
            return;
        usingTrigger = true;
        GameAudio.Instance.Play("pcStart", false);
        GameUI.Instance.StartDialog(player, this);
        player.disableInput = true;
    }

    public override void FinishTalk(PlayerInteractive player)
    {
        GameAudio.Instance.Play("pcEnd", false);
        nextCanTalkTime = Time.time + 1;
        usingTrigger = false;
        Engine.gameCamera.state = GameCamera.State.Idle;
        player.disableInput = false;
    }
}
