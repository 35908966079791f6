/// <summary>
/// Underlying values are ordinals 0-5, not the frame rates themselves.
/// </summary>
public enum TargetFrameRate
{
    Off,
    _30, _60, _120, _144, _240
}
