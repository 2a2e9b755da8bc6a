/// <summary>
/// Pool of textures: one shared asset a path, handed out itself.
/// </summary>
public class WTexturePool : WNoneInstancePool
{
    public WTexturePool() : base("WTexturePool") { }
}
