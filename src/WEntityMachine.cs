/// <summary>
/// An entity state machine that holds the owning entity. When the entity requests an animator, the
/// constructor subscribes to the animator's normalized time updates and DoDestroy removes the
/// subscription. Each update goes to the current trunk state and to each branch state that is a
/// WEntityState. Initialize registers EntityIdleState. Whenever no trunk state remains and the
/// entity is not released, the machine enters IdleState, so a live entity stays in some state.
/// </summary>
public class WEntityMachine : WStateMachine
{
    protected WEntity _entity;
    public WEntityMachine(WEntity entity)
    {
        _entity = entity;
        if (entity.requestAnimator)// <- 强制创建动画管线!
        {
            entity.wAnimator.onNormalizedTimeUpdate += OnAnimatorNormalizedUpdate;
        }
    }
    public WEntity entity { get { return _entity; } }
    public T GetEntity<T>() where T : WEntity
    {
        return _entity as T;
    }
    public override void Initialize()
    {
        base.Initialize();
        RegistState(new EntityIdleState(this));
    }
    public override void DoDestroy()
    {
        if (entity.requestAnimator)
        {
            entity.wAnimator.onNormalizedTimeUpdate -= OnAnimatorNormalizedUpdate;
        }
        base.DoDestroy();
    }
    protected override void WhileThunkStateIsNull()
    {
        base.WhileThunkStateIsNull();
        if (!_entity.isReleased)
        {
            if (_currentTrunkState == null)
            {
                Enter<IdleState>(null);
            }
        }
    }
    private void OnAnimatorNormalizedUpdate(int stateNameHash, float normalizedTime)
    {
        if (_currentTrunkState is WEntityState)
        {
            (_currentTrunkState as WEntityState).OnAnimatorNormalizedUpdate(stateNameHash, normalizedTime);
        }
        for (int i = 0, imax = _branchStates.Count; i < imax; i++)
        {
            if (_branchStates[i] is WEntityState)
            {
                (_branchStates[i] as WEntityState).OnAnimatorNormalizedUpdate(stateNameHash, normalizedTime);
            }
        }
    }
}
