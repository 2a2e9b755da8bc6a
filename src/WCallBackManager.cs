using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs delayed callbacks from its DoUpdate, in the order they were added, never inside the caller
/// of AddCallBack.
/// </summary>
public class WCallBackManager : WLogicManager
{
    class DelayCallBack
    {
        public float time;
        public RegisterCallBack callBack;
        public object[] args;
    }

    List<DelayCallBack> _callBacks = new List<DelayCallBack>();

    /// <summary>
    /// callBack(args) runs from the first DoUpdate at least delay seconds (game time) later.
    /// </summary>
    public void AddCallBack(float delay, RegisterCallBack callBack, params object[] args)
    {
        if (callBack == null) return;
        DelayCallBack item = new DelayCallBack();
        item.time = Time.time + delay;
        item.callBack = callBack;
        item.args = args;
        _callBacks.Add(item);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        // Callbacks added while these run wait for the next DoUpdate.
        DelayCallBack[] due = _callBacks.FindAll(c => c.time <= Time.time).ToArray();
        for (int i = 0; i < due.Length; i++)
        {
            _callBacks.Remove(due[i]);
            due[i].callBack(due[i].args);
        }
    }
}
