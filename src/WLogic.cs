/// <summary>
/// A base for updatable logic: every hook does nothing by default, and DoDestroy runs DoClean
/// unless an override skips the base call.
/// </summary>
public abstract class WLogic
{
    protected WLogic()
    {
    }
    public virtual void DoUpdate() { }
    public virtual void DoFixedUpdate() { }
    public virtual void DoLateUpdate() { }
    public virtual void DoOnGUI() { }
    public virtual void DoClean() { }
    public virtual void DoDestroy()
    {
        DoClean();
    }
    public virtual void DoOnDrawGizmos() { }
}
