/*
 * A world pickup that runs the base item interaction, then shows its door type on the game UI.
 */
using UnityEngine;

public class DoorCard : WorldItem
{
    public DoorType type;

    public override void InteractiveWithPlayer(PlayerInteractive player)
    {
        base.InteractiveWithPlayer(player);

        GameUI.Instance.DoorCardDisplay(type);
    }
}
