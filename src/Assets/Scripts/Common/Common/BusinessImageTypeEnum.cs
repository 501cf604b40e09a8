/// <summary>
/// Two image categories pinned to the explicit values 0 and 1.
/// </summary>
public enum BusinessTypeEnum
{
    ActivityImage = 0,
    HeaderImage = 1,
}
