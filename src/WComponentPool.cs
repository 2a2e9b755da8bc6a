/// <summary>
/// Pool of UI components: instances of the loaded prefab are handed out and retrieved.
/// </summary>
public class WComponentPool : WMultInstancePool
{
    public WComponentPool() : base("WComponentPool") { }
}
