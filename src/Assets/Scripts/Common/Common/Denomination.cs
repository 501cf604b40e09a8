/// <summary>
/// Ordinals run 0 to 2, so D_10 has value 1, not 10.
/// </summary>
public enum Denomination
{
    D_1,
    D_10,
    D_100,
}
