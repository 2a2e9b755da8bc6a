using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs its batches in order: a batch starts once every load asked for before it (the pools' assets
/// and their bundles) has come back. progress grows by batch weight and is exactly 1 when done.
/// Batches are added before Enter and used up by the run.
/// </summary>
public class WMultBatchLoader : WLogic
{
    List<WBatchLoader> _batchLoaders = new List<WBatchLoader>();
    WBatchLoader _currentBatch;
    float _totalWeight;
    float _doneWeight;
    EWMultBatchLoaderState _state = EWMultBatchLoaderState.Waiting;

    public EWMultBatchLoaderState state { get { return _state; } }

    public float progress
    {
        get
        {
            if (_state == EWMultBatchLoaderState.Complete) return 1;
            if (_state == EWMultBatchLoaderState.Waiting || _totalWeight <= 0) return 0;
            // Below 1 until the last batch is done.
            return Mathf.Min(_doneWeight / _totalWeight, 0.999f);
        }
    }

    public void AddLoader(WBatchLoader loader)
    {
        if (loader != null) _batchLoaders.Add(loader);
    }

    /// <summary>
    /// Starts the run; the first batch runs on the next update. False while a run is going on.
    /// </summary>
    public virtual bool Enter(params object[] args)
    {
        if (_state == EWMultBatchLoaderState.Loading)
        {
            Debug.LogError(GetType() + " 正在加载中,无法重复进入!");
            return false;
        }
        _state = EWMultBatchLoaderState.Loading;
        _currentBatch = null;
        _doneWeight = 0;
        _totalWeight = 0;
        for (int i = 0; i < _batchLoaders.Count; i++) _totalWeight += _batchLoaders[i].weight;
        return true;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_state != EWMultBatchLoaderState.Loading) return;
        if (_currentBatch != null)
        {
            // The batch ran on an earlier update; its loads are in once nothing is loading.
            if (WEntry.instance.GetManager<WPoolManager>().inLoadingCount > 0
                || WEntry.instance.GetManager<WLoadManager>().loadingCount > 0)
            {
                return;
            }
            _doneWeight += _currentBatch.weight;
            _currentBatch = null;
        }
        if (_batchLoaders.Count > 0)
        {
            _currentBatch = _batchLoaders[0];
            _batchLoaders.RemoveAt(0);
            if (_currentBatch.action != null) _currentBatch.action();
        }
        else
        {
            OnComplete();
            _state = EWMultBatchLoaderState.Complete;
        }
    }

    /// <summary>
    /// Called when the last batch is done, before progress turns 1.
    /// </summary>
    protected virtual void OnComplete() { }
}
