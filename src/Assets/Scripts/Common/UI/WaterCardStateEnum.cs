/// <summary>
/// Invalid is the zero default, so an unset state reads as Invalid.
/// </summary>
public enum WaterCardStateEnum
{
    Invalid,
    Init,
    RandomScroll,
    Appear,
    BeChosen,
    DisplayAnimation,
    ShowResult,
    Normal,
}
