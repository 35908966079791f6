// Defines the interface for data saving and loading in a game.

// Declares a method Save that takes references to GameSave and optional MapSave objects to save game data.
// Declares a method Load that takes a GameSave and an optional MapSave object to load game data.
public interface IDataSaver
{
    void Save(ref GameSave gameData, MapSave mapData = null);
    void Load(GameSave gameData, MapSave mapData = null);
}
