/// <summary>
/// None is -1, so OriginalLab is 0 and Home is 1.
/// </summary>
public enum MapIndex
{
    None = -1,
    OriginalLab,
    Home
}
