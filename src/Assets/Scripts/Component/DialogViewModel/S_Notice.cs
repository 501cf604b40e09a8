public class S_Notice
{
    public string title;
    /// <summary>
    /// 文字，或者图片的地址
    /// </summary>
    public string content;
}
