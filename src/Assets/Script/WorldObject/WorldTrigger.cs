/*
 * Base class for 2D trigger zones the player can interact with. When an object tagged "Player"
 * enters the box collider, the trigger registers with that object's PlayerInteractive and sets
 * playerStay. On exit, it unregisters. Each frame, Update sends ShowInteractiveIcon's result to
 * the icon. Subclasses implement InteractiveWithPlayer and may override CheckEnable and
 * ShowInteractiveIcon.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public abstract class WorldTrigger :MonoBehaviour
{
    public InteractiveIcon interactiveIcon;
    public TriggerType triggerType;

    [HideInInspector] 
    public bool playerStay = false;

    /// <summary>
    /// Subclasses set this while their interaction runs; the base class only reads it, to hide the
    /// icon.
    /// </summary>
    public bool usingTrigger = false;

    protected virtual void Update()
    {
        interactiveIcon.SetShow(ShowInteractiveIcon());
    }

    protected virtual bool ShowInteractiveIcon()
    {
        return playerStay && !usingTrigger;
    }

    protected virtual bool CheckEnable(PlayerInteractive playerInteractive)
    {
        return true;
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        PlayerInteractive playerInteractive = other.GetComponent<PlayerInteractive>();


        // CheckEnable is evaluated separately for Trigger and SetEnable, so an override runs twice
        // on each entry.
        interactiveIcon.Trigger(CheckEnable(playerInteractive));
         
        playerInteractive.AddTrigger(this);
        playerStay = true;
        interactiveIcon.SetEnable(CheckEnable(playerInteractive));
    }

    public abstract void InteractiveWithPlayer(PlayerInteractive playerInteractive);

    public virtual  void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        
        other.GetComponent<PlayerInteractive>().RemoveTrigger(this);
        playerStay = false; 
    }
}
