/// <summary>
/// Pool of audio clips: one shared asset a path, handed out itself.
/// </summary>
public class WAudioPool : WNoneInstancePool
{
    public WAudioPool() : base("WAudioPool") { }
}
