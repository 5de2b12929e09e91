/// <summary>
/// The enemy kinds an EnemyHandler holds values for.
/// </summary>
public enum EnemyType
{
    Blackboard,
    Broccolini,
    BedMonster
}
