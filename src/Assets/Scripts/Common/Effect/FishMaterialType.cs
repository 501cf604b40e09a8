/// <summary>
/// Material variants numbered 0 to 4, with Max (5) counting them.
/// </summary>
public enum FishMaterialType
{
    Normal,
    Shadow,
    Hurt,
    Die,
    DieShadow,//DieShadow依赖Hurt Shaer
    Max,
}
