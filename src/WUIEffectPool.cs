/// <summary>
/// Pool of UI effects: instances of the loaded prefab are handed out and retrieved.
/// </summary>
public class WUIEffectPool : WMultInstancePool
{
    public WUIEffectPool() : base("WUIEffectPool") { }
}
