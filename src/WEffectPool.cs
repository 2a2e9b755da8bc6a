/// <summary>
/// Pool of effects: instances of the loaded prefab are handed out and retrieved.
/// </summary>
public class WEffectPool : WMultInstancePool
{
    public WEffectPool() : base("WEffectPool") { }
}
