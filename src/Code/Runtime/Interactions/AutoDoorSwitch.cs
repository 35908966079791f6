/*
 * Lets the player operate an AutoDoor from a switch, optionally requiring the door's card type in
 * the inventory. The door's onStart and onFinish events toggle usingTrigger, so presses are
 * ignored and the icon hidden while the door runs.
 */
using UnityEngine;

public class AutoDoorSwitch : WorldTrigger
{
   [HideInInspector]
   [SerializeField]
   private AutoDoor autoDoor;

   /// <summary>
   /// autoDoor must already hold its serialized value here; a later Setup call does not subscribe
   /// to the new door.
   /// </summary>
   private void Awake()
   {
      autoDoor.onStart += () => { usingTrigger = true; };
      autoDoor.onFinish += () => { usingTrigger = false; };
   }

   public void Setup(AutoDoor autoDoor)
   {
      this.autoDoor = autoDoor;
   }

   protected override bool CheckEnable(PlayerInteractive playerInteractive)
   {
      if (autoDoor.cardTypeSO == null)
      {
         return true;
      }
      return playerInteractive.inventory.Has(autoDoor.cardTypeSO);
   }

   public override void InteractiveWithPlayer(PlayerInteractive player)
   {
      if (usingTrigger)
      {
         return;
      }
      Inventory inventory = player.inventory;
      // Same rule as CheckEnable: a null card type means no card is needed.
      if (autoDoor.cardTypeSO != null)
      {
         if (!inventory.Has(autoDoor.cardTypeSO))
         {
            return;
         }
      }
      autoDoor.TriggerBySwitch();
   }
   
}
