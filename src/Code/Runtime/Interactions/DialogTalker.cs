/*
 * Base for triggers that open a dialog. Interacting calls StartTalk; StartTalk and FinishTalk do
 * nothing unless a subclass overrides them.
 */
using UnityEngine;

public abstract class  DialogTalker : WorldTrigger
{
    [Space(10)]
    public Sprite dialogIcon;
    public DialogSO dialog;

    public virtual void StartTalk(PlayerInteractive player)
    {
            
    }

    public virtual  void FinishTalk(PlayerInteractive player)
    {
            
    }

    public override void InteractiveWithPlayer(PlayerInteractive playerInteractive)
    {
        StartTalk(playerInteractive);
    }
}
