// An interface that should be implemented by NPC objects that can have dialog.
// Enables systems to access talker info and mark the talker close
public interface IDialogHolder
{
    public DialogSO DialogSO { get; }
    public void FinishDialog();
}
