/*
 * A loading game state. Its arguments name a batch loader, that loader's entry arguments, and the
 * state to enter afterwards. Entry opens the loading panel and frees unused assets. The first
 * update in the Doing phase starts the loader through the scene loader manager. Later updates wait
 * until both the loader and the panel reach 1, then enter the next state. Leaving is refused while
 * the loader is unfinished.
 */
using System;
using UnityEngine;

public sealed class LoadingStateArgs : StateArgs
{
    public WMultBatchLoader loader;
    public object[] loaderEnterArgs;
    public Type nextStateType;
    public StateArgs nextStateArgs;
    public LoadingStateArgs(WMultBatchLoader loader, object[] loaderEnterArgs, Type nextStateType, StateArgs nextStateArgs = null) : base(null)
    {
        this.loader = loader;
        this.loaderEnterArgs = loaderEnterArgs;
        this.nextStateType = nextStateType;
        this.nextStateArgs = nextStateArgs;
    }
}

public class WLoadingState : WGameState
{
    public WTimer _completeDelayTimer;
    LoadingStateArgs _loadingStateArgs;
    bool _startloader;
    public WLoadingState(WGameMachine machine) : base(machine)
    {
    }
    public LoadingStateArgs loadingStateArgs { get { return _loadingStateArgs; } }
    /// <summary>
    /// Returns the same field as loadingStateArgs.
    /// </summary>
    public LoadingStateArgs stateArgs { get { return _loadingStateArgs; } }
    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        bool isValidArgs = true;
        LoadingStateArgs loadingArgs = stateArgs as LoadingStateArgs;
        // A missing loader or a missing next state type makes entry fail, and the failure callback
        // is scheduled.
        if (loadingArgs == null || loadingArgs.loader == null)
        {
            Debug.LogError("Loading状态参数异常，无法进入Loading!");
            isValidArgs = false;
        }
        if (isValidArgs && loadingArgs.nextStateType == null)
        {
            Debug.LogError("Loading结束后的状态为空，无法进入Loading状态!");
            isValidArgs = false;
        }
        if (isValidArgs)
        {
            if (base.Enter(preState, stateArgs))
            {
                _loadingStateArgs = loadingArgs;
                WEntry.instance.GetManager<WUIManager>().OpenPanel<LoadingPanel>();
                Resources.UnloadUnusedAssets();
                // Loader start is deferred to DoUpdate so base.Enter and the panel opening happen
                // first.
                _startloader = false;
                return true;
            }
            return false;
        }
        else
        {
            DelayCompleteCallBack(stateArgs, false);
            return false;
        }
    }
    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_statePhase == EStatePhase.Doing)
        {
            if (!_startloader)
            {
                _startloader = true;
                WEntry.instance.GetManager<WSceneLoaderManager>().EnterLoading(_loadingStateArgs.loader, _loadingStateArgs.loaderEnterArgs);
            }
            else if (_loadingStateArgs.loader.progress == 1 && WEntry.instance.GetLogic<LoadingPanel>().showRate == 1)
            {
                _statePhase = EStatePhase.Complete;
                // The phase is set to Complete before entering the next state, so further updates
                // of this state skip the loading branch.
                gameMachine.Enter(_loadingStateArgs.nextStateType, _loadingStateArgs.nextStateArgs);
            }
        }
    }
    public override bool Leave(WState nextState)
    {
        // Blocks any transition while loading is in progress. Before any successful Enter the
        // field is null and leaving is allowed.
        if (_loadingStateArgs != null && _loadingStateArgs.loader.progress != 1)
        {
            return false;
        }
        if (base.Leave(nextState))
        {
            _completeDelayTimer = null;
            _startloader = false;
            Resources.UnloadUnusedAssets();
            return true;
        }
        return false;
    }
}
