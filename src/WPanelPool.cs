/// <summary>
/// Pool of panels: instances of the loaded prefab are handed out and retrieved.
/// </summary>
public class WPanelPool : WMultInstancePool
{
    public WPanelPool() : base("WPanelPool") { }
}
