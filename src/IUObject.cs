/// <summary>
/// Marks a usable-object script (IUO and its subclasses).
/// </summary>
public interface IUObject
{
}
