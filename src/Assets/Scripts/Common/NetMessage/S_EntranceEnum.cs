/// <summary>
/// Entrance identifiers pinned to values 1 to 4, so none is zero.
/// </summary>
public enum S_EntranceEnum
{
    Lottery = 1,
    Hundred = 2,
    Dice = 3,
    Go2WaterSlotMachine = 4,
}
