/// <summary>
/// Values -1 and 1 act as a sign; default(FaceDir) is 0, unnamed.
/// </summary>
public enum FaceDir
{
    Left = -1,
    Right = 1
}
