/// <summary>
/// Declares BulletInfo: serializable counts for the loaded clip and the total.
/// </summary>
[System.Serializable]
public struct BulletInfo
{
    public int clipCount;
    public int totalCount;
}
