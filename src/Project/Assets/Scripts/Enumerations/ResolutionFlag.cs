/// <summary>
/// Values are ordinals 0-4, not pixel heights; default is DefaultResolution.
/// </summary>
public enum ResolutionFlag
{
    DefaultResolution, _2160p, _1440p, _1080p, _720p
}
