using UnityEngine;

// Represents the scene indexes in the game.
public enum SceneIndex
{
    None, MainMenu, OriginalLab, Home
}

// Represents the scenes available in the game.
public enum SingleSceneIndex
{
    None = -1,
    Engine,
    MainMenu,
    GamePlay,
    OriginalLab0, OriginalLab1,
    Home0, Home1
}
