/// <summary>
/// Pool of atlas objects (a GameObject with a WAtlas): one shared asset a path, handed out itself.
/// </summary>
public class WAtlasPool : WNoneInstancePool
{
    public WAtlasPool() : base("WAtlasPool") { }
}
