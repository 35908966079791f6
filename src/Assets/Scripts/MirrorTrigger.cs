/*
 * Shows the mirror sprite on the item display page and ignores repeat use until that page's close
 * callback clears usingTrigger.
 */
using UnityEngine;

public class MirrorTrigger : WorldTrigger
{
    public Sprite sprite;

    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
        if (usingTrigger)
        {
            return;
        }

        usingTrigger = true;

        GameUI.Instance.StartItemDisplayPage(sprite, null, false, ()=> {
            usingTrigger = false;
        });
    }
}
