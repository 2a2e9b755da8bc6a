/*
 * Base for logic classes that handle network messages. Its helpers forward handler registration
 * and message sending to the WConnectsManager, which is looked up from WEntry on every call.
 */
using UnityEngine;
using System;

/// <summary>
/// 继承此类来实现响应网络消息的类
/// 多重继承有问题，不建议继承这个类
/// </summary>
public class WMsgHandle : WLogic
{
    protected void AddOnMessageHandler(Protocol.MsgID messageID, Action<WReadMessage> handler, bool isRequest)
    {
        WEntry.instance.GetManager<WConnectsManager>().AddOnMessageHandler(messageID, handler, isRequest);
    }

    protected void SendMessage(Protocol.MsgID sendId, object msg)
    {
        WEntry.instance.GetManager<WConnectsManager>().SendMessage<object>(sendId, msg);
    }
    /// <summary>
    /// Passes the receive id and bOpenCircle through, with a fixed false as the last argument.
    /// </summary>
    protected void SendMessage(Protocol.MsgID sendId, Protocol.MsgID receiveId, object msg, bool bOpenCircle = true)
    {
        WEntry.instance.GetManager<WConnectsManager>().SendMessage<object>(sendId, receiveId, msg, bOpenCircle, false);
    }
}
