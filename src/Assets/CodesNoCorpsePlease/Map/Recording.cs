/*
 * Starts a dialog when the player interacts, blocks reuse while it runs, then waits a fixed delay
 * after it finishes before accepting interaction again.
 */
using UnityEngine;

public class Recording : WorldTrigger, IDialogHolder
{
    /// <summary>
    /// Starts at -1 so the first interaction is allowed at once, because Time.time is never
    /// negative.
    /// </summary>
    private float nextInteractiveTime = -1;
    public DialogSO dialogSO;
    public DialogSO DialogSO => dialogSO;

    protected override bool ShowInteractiveIcon()
    {
        return playerStay && !usingTrigger && nextInteractiveTime <= Time.time;
    }

    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
        if (nextInteractiveTime > Time.time)
            return;
        usingTrigger = true;
        GameUI.Instance.StartEventDisplay(dialogSO, this);
    }

    public void FinishDialog()
    {
        print("Finish dialog");
        usingTrigger = false;
        ResetInteractiveTimer();
    }

    private void ResetInteractiveTimer()
    {
        nextInteractiveTime = Time.time + Values.interactiveDelayTime;
    }
}
