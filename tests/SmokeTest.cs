using UnityEngine;
using Xunit;

public class SmokeTest : GameTest
{
    [Fact]
    public void NewGameReachesTheLab()
    {
        StartNewGame();
        Assert.Equal(SceneIndex.OriginalLab, Engine.Instance.currentSceneIndex);
        Run("mouse 10 1", "hold D 50", "press E");
        Assert.NotNull(Player.GetComponent<Inventory>().gunSlots[1]);
    }
}
