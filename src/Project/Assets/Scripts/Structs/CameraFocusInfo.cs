[System.Serializable]
public struct CameraFocusInfo
{
    /// <summary>Whether focus on this room</summary>
    public bool focusOn;

    /// <summary>Whether shake camera when camera bound</summary>
    public bool hasBound;

    /// <summary>Room camera size</summary>
    public float zoomSize;

    /// <summary>Room camera bound.min.y position</summary>
    public float levelHeight;
}
