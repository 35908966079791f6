/*
 * Starts the toilet home interaction on the player, ignoring further interactions while
 * usingTrigger is set.
 */
using UnityEngine;

public class ToiletTrigger : WorldTrigger
{
    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
        if(usingTrigger)
        {
            return;
        }

        usingTrigger = true;
        playerInteractive.HomeInteractive(PlayerInteractive.HomeInteractives.Toilet, this);
    }
}
