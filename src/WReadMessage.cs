using System.IO;
using Protocol;

/// <summary>
/// 收到的网络消息：消息ID和protobuf消息体，处理函数用GetMessage取出消息
/// </summary>
public class WReadMessage
{
    /// <summary>
    /// The id the message came under (or the CLIENT_* event).
    /// </summary>
    public readonly MsgID msgID;
    /// <summary>
    /// For CLIENT_NO_RESPONSE: the reply id that did not come in time; else msgID.
    /// </summary>
    public readonly MsgID waitedID;
    /// <summary>
    /// The protobuf body (empty for the CLIENT_* events).
    /// </summary>
    public readonly byte[] body;

    public WReadMessage(MsgID msgID, byte[] body, MsgID waitedID)
    {
        this.msgID = msgID;
        this.body = body ?? new byte[0];
        this.waitedID = waitedID;
    }

    public WReadMessage(MsgID msgID, byte[] body) : this(msgID, body, msgID) { }

    /// <summary>
    /// 反序列化消息体
    /// </summary>
    public T GetMessage<T>()
    {
        using (MemoryStream stream = new MemoryStream(body))
        {
            return ProtoBuf.Serializer.Deserialize<T>(stream);
        }
    }
}
