/*
 * Starts the shower home interaction, then sets usingTrigger so later interactions are ignored
 * until it is cleared.
 */
using UnityEngine;

public class ShowerTrigger : WorldTrigger
{
    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
        if(usingTrigger)
        {
            return;
        }

        playerInteractive.HomeInteractive(PlayerInteractive.HomeInteractives.Shower, this);
        usingTrigger = true;
    }
}
