/// <summary>
/// 道具模板ID（ConfigManager.ItemTemplateConfig 的下标）
/// </summary>
public enum UnityTempleteID
{
    BombableItem = 4,
}
