using System;

/// <summary>
/// One slot of a run: Random slots draw from layouts[layoutIndex], Curated slots use scene.
/// </summary>
[Serializable]
public class Level
{
    public RoomType roomType;
    public int layoutIndex;
    public string scene;
}
