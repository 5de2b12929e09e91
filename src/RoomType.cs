/// <summary>
/// How LevelSO fills a slot of the level order: left empty, a random scene of a layout, or a set scene.
/// </summary>
public enum RoomType
{
    None,
    Random,
    Curated
}
