using System;

/// <summary>
/// One batch of a WMultBatchLoader: the action that asks for its loads and its share of the
/// progress.
/// </summary>
public class WBatchLoader
{
    public readonly float weight;
    public readonly Action action;

    public WBatchLoader(float weight, Action action)
    {
        this.weight = weight;
        this.action = action;
    }
}
