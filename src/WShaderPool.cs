/// <summary>
/// Pool of shaders: one shared asset a path, handed out itself.
/// </summary>
public class WShaderPool : WNoneInstancePool
{
    public WShaderPool() : base("WShaderPool") { }
}
