/// <summary>
/// Something a pressure Button turns on.
/// </summary>
public interface IActivatable
{
    void Activate();
}
