/// <summary>
/// Contract for any object that is closed through one Close call.
/// </summary>
public interface IDialog
{
    void Close();
}
