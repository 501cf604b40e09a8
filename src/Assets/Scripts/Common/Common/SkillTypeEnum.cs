/// <summary>
/// Start (0) and Max (7) bound the skill values 1 to 6.
/// </summary>
public enum SkillTypeEnum
{
    Start,
    Locking,
    Frozen,
    Lamp,
    Bomb,
    Crazy,
    GoldFinger,
    Max,
}
