// 临时共享 
public enum DropItemTypeEnum
{
    /// <summary>
    /// Values 1 to 5 match the skill values 1 to 5 in DropTypeEnum.
    /// </summary>
    Locking = 1, Frozen = 2, Lamp = 3, Bomb = 4, Crazy = 5
}
