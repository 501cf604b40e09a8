/// <summary>
/// Two cannon layout positions, where Up is the default zero value.
/// </summary>
public enum CannonLayoutEnum
{
    Up,
    Down,
}
