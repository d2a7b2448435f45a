/// <summary>
/// Something that can be turned back off.
/// </summary>
public interface IDeactivatable
{
    void Deactivate();
}
