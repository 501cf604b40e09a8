/// <summary>
/// 当前包的版本号
/// </summary>
public class CurrentBundleVersion
{
    public const string version = "1.0.0";
}
