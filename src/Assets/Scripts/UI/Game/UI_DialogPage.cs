/*
 * Runs a talker's dialog on the event display page with the talker's icon shown; on close it shuts
 * the dialog UI and ends the talk for the stored player.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_DialogPage : UI_EventDisplayPage
{
    [SerializeField] private Image icon;

    private PlayerInteractive player;
    private DialogTalker talker;

    public void Setup(PlayerInteractive player, DialogTalker talker)
    {
        this.player = player;
        this.talker = talker;
        icon.sprite = talker.dialogIcon;

        Setup(talker.dialog, null);
    }

    protected override void Close()
    {
        GameUI.Instance.CloseDialog();
        talker.FinishTalk(player);
    }
}
