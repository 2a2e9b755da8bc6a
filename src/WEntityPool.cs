/// <summary>
/// Pool of entity models: instances of the loaded prefab are handed out and retrieved.
/// </summary>
public class WEntityPool : WMultInstancePool
{
    public WEntityPool() : base("WEntityPool") { }
}
