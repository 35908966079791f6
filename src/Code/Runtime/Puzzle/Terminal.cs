/*
 * Wakes the M5 boss. Interacting raises both boundary walls, bounds the boss camera area and calls
 * m5.Wakeup with this terminal. usingTrigger stays set until WakeupFinish runs. The icon shows
 * only while the monster sleeps and is not waking up.
 */
using UnityEngine;

public class Terminal : WorldTrigger
{
    [SerializeField]
    private M5 m5;

    [SerializeField]
    private GameObject leftWall;

    [SerializeField]
    private GameObject rightWall;

    [SerializeField]
    private CameraArea bossArea;
    /// <summary>
    /// Only the left wall is hidden at start; the right wall keeps its scene state until SetBound.
    /// </summary>
    private void Awake()
    {
        leftWall.SetActive(false);
    }

    protected override bool ShowInteractiveIcon()
    {
        return playerStay && !usingTrigger && !m5.isWakingUp && m5.state == MonsterState.Sleep;
    }

    public override void InteractiveWithPlayer(PlayerInteractive player)
    {
        if (m5.isWakingUp)
        {
            return;
        }
        SetBound(true);
        bossArea.focusInfo.hasBound = true;
        m5.Wakeup(this);
        usingTrigger = true;
    }

    public void WakeupFinish()
    {
        usingTrigger = false;
    }

    public void SetBound(bool enable)
    {
        leftWall.SetActive(enable);
        rightWall.SetActive(enable);
    }
}
