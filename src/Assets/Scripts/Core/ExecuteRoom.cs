using UnityEngine;

/// <summary>
/// The room the player enters after sleeping, shown on GameUI's ExecuteDisplay page
/// </summary>
public class ExecuteRoom : MonoBehaviour
{
    private System.Action onClose;

    private void OnEnable()
    {
        Engine.executeRoom = this;
    }

    public void Open(PlayerInteractive player, System.Action onClose)
    {
        this.onClose = onClose;
        GameUI.onClose += Close;
        GameUI.Instance.PushPage(GameUI.Pages.ExecuteDisplay);
    }

    private void Close()
    {
        GameUI.onClose -= Close;
        onClose?.Invoke();
        onClose = null;
    }
}
