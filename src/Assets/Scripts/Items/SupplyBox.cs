/*
 * A world trigger that refills the interacting player's bullets, then stays unavailable for 2.5
 * seconds.
 */
using TMPro;
using UnityEngine;

public class SupplyBox : WorldTrigger
{
    /// <summary>
    /// Starting at -1 makes the box available from the first frame.
    /// </summary>
    private float nextAvailableTime = -1;

    protected override bool ShowInteractiveIcon()
    {
        return playerStay && !usingTrigger && Available();
    }

    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
        if (!Available()) return;

        // The cooldown is set before refilling, so a box used at 10 s becomes usable again at 12.5
        // s.
        nextAvailableTime = Time.time + 2.5f;

        print("full bullets");
        playerInteractive.GetComponent<Inventory>().RefillBullet();
        GameAudio.Instance.Play("supplyBox");
    }

    private bool Available()
    {
        return nextAvailableTime <= Time.time;
    }
}
