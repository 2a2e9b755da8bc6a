using UnityEngine;
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Protocol;

/// <summary>
/// 网络连接管理：一条TCP连接，地址和端口由调用Connect的一方给出
/// Frame on the wire, both ways: int32 big-endian length of what follows (4 + body), int32
/// big-endian MsgID, then the message serialized by protobuf-net (empty body for a null message).
/// The socket is read on a background thread; connection changes (CLIENT_CONNECTED,
/// CLIENT_CONNECT_FAILED, CLIENT_DISCONNECT), received messages and CLIENT_NO_RESPONSE reach the
/// handlers only from DoUpdate (main thread). Ids up to CLIENT_NO_RESPONSE are the client's own
/// events: frames under them are dropped.
/// </summary>
public class WConnectsManager : WLogicManager
{
    //连接超时(秒)
    public float connectTimeout = 10f;
    //请求等待回复的时间(秒)，超时发CLIENT_NO_RESPONSE
    public float responseTimeout = 10f;
    const int MAX_FRAME = 16 << 20;

    class Handler { public Action<WReadMessage> action; public bool isRequest; }
    class Request { public MsgID receiveId; public long deadline; public bool openCircle; }
    // One connection attempt; what a replaced attempt still reports is dropped with it.
    class Link
    {
        public TcpClient client = new TcpClient();
        public NetworkStream stream;
        public readonly ConcurrentQueue<WReadMessage> events = new ConcurrentQueue<WReadMessage>();
    }

    ClientState _state = ClientState.NotConnect;
    Link _link;
    Dictionary<MsgID, List<Handler>> _handlers = new Dictionary<MsgID, List<Handler>>();
    List<Request> _requests = new List<Request>();
    //Connecting时发送的消息，连上后再发
    List<byte[]> _waitSend = new List<byte[]>();

    public ClientState state { get { return _state; } }

    /// <summary>
    /// True while a request sent with bOpenCircle waits for its reply (the waiting circle is up).
    /// </summary>
    public bool isWaiting { get { return _requests.Exists(r => r.openCircle); } }

    /// <summary>
    /// isRequest: the handler takes replies to this client's requests, so it only gets a message
    /// that answers a request still waiting (a reply after CLIENT_NO_RESPONSE is dropped);
    /// other handlers get every message of their id and the CLIENT_* events.
    /// </summary>
    public void AddOnMessageHandler(MsgID messageID, Action<WReadMessage> handler, bool isRequest)
    {
        List<Handler> list;
        if (!_handlers.TryGetValue(messageID, out list))
        {
            _handlers[messageID] = list = new List<Handler>();
        }
        list.Add(new Handler { action = handler, isRequest = isRequest });
    }

    /// <summary>
    /// Connects to host:port (an open connection is dropped first, without events). The result
    /// comes as CLIENT_CONNECTED or CLIENT_CONNECT_FAILED.
    /// </summary>
    public void Connect(string host, int port)
    {
        DropLink();
        Link link = _link = new Link();
        _state = ClientState.Connecting;
        Thread thread = new Thread(() => Run(link, host, port));
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>
    /// Closes the connection; CLIENT_DISCONNECT follows from DoUpdate.
    /// </summary>
    public void Close()
    {
        if (_link == null) return;
        _state = ClientState.Closing;
        Shut(_link);
    }

    public void SendMessage<T>(MsgID sendId, T msg)
    {
        byte[] frame = Pack(sendId, msg);
        if (_state == ClientState.Connected)
        {
            Write(frame);
        }
        else if (_state == ClientState.Connecting)
        {
            _waitSend.Add(frame);
        }
        else
        {
            Debug.LogWarning("网络未连接，消息未发送: " + sendId);
        }
    }

    /// <summary>
    /// Sends a request that waits for receiveId: CLIENT_NO_RESPONSE when it does not come within
    /// responseTimeout. bRepeat false: not sent while a request for the same reply still waits.
    /// </summary>
    public void SendMessage<T>(MsgID sendId, MsgID receiveId, T msg, bool bOpenCircle, bool bRepeat)
    {
        if (!bRepeat && _requests.Exists(r => r.receiveId == receiveId))
        {
            Debug.LogWarning("请求还在等待回复: " + receiveId);
            return;
        }
        _requests.Add(new Request { receiveId = receiveId, openCircle = bOpenCircle,
            deadline = Environment.TickCount64 + (long)(responseTimeout * 1000) });
        SendMessage(sendId, msg);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        WReadMessage msg;
        while (_link != null && _link.events.TryDequeue(out msg))
        {
            bool replied = true;
            switch (msg.msgID)
            {
                case MsgID.CLIENT_CONNECTED:
                    _state = ClientState.Connected;
                    foreach (byte[] frame in _waitSend) Write(frame);
                    _waitSend.Clear();
                    break;
                case MsgID.CLIENT_CONNECT_FAILED:
                case MsgID.CLIENT_DISCONNECT:
                    DropLink();
                    break;
                default:
                    int i = _requests.FindIndex(r => r.receiveId == msg.msgID);
                    replied = i >= 0;
                    if (replied) _requests.RemoveAt(i);
                    break;
            }
            Dispatch(msg, replied);
        }
        long now = Environment.TickCount64;
        for (int i = 0; i < _requests.Count; i++)
        {
            if (_requests[i].deadline <= now)
            {
                MsgID waited = _requests[i].receiveId;
                _requests.RemoveAt(i--);
                Dispatch(new WReadMessage(MsgID.CLIENT_NO_RESPONSE, null, waited), true);
            }
        }
    }

    public override void DoDestroy()
    {
        DropLink();
        base.DoDestroy();
    }

    void Dispatch(WReadMessage msg, bool replied)
    {
        List<Handler> list;
        if (!_handlers.TryGetValue(msg.msgID, out list)) return;
        foreach (Handler handler in list.ToArray())
        {
            if (replied || !handler.isRequest) handler.action(msg);
        }
    }

    static byte[] Pack(MsgID id, object msg)
    {
        MemoryStream stream = new MemoryStream();
        stream.SetLength(8);
        stream.Position = 8;
        if (msg != null) ProtoBuf.Meta.RuntimeTypeModel.Default.Serialize(stream, msg);
        byte[] frame = stream.ToArray();
        BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(0), frame.Length - 4);
        BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), (int)id);
        return frame;
    }

    void Write(byte[] frame)
    {
        try
        {
            _link.stream.Write(frame, 0, frame.Length);
        }
        catch (Exception e)
        {
            // The reader thread then sees the socket end and reports CLIENT_DISCONNECT.
            Debug.LogError("网络发送失败: " + e.Message);
            Shut(_link);
        }
    }

    void DropLink()
    {
        if (_link != null) Shut(_link);
        _link = null;
        _state = ClientState.NotConnect;
        _waitSend.Clear();
    }

    static void Shut(Link link)
    {
        try { link.client.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
        link.client.Close();
    }

    // Background thread: connects, then reads frames until the socket ends.
    void Run(Link link, string host, int port)
    {
        try
        {
            if (!link.client.ConnectAsync(host, port).Wait(TimeSpan.FromSeconds(connectTimeout)))
            {
                throw new TimeoutException();
            }
            link.stream = link.client.GetStream();
        }
        catch (Exception e)
        {
            Debug.LogWarning("网络连接失败 " + host + ":" + port + " " + e.GetBaseException().Message);
            link.client.Close();
            link.events.Enqueue(new WReadMessage(MsgID.CLIENT_CONNECT_FAILED, null));
            return;
        }
        link.events.Enqueue(new WReadMessage(MsgID.CLIENT_CONNECTED, null));
        try
        {
            byte[] head = new byte[4];
            while (ReadFull(link.stream, head))
            {
                int length = BinaryPrimitives.ReadInt32BigEndian(head);
                if (length < 4 || length > MAX_FRAME) break;
                byte[] frame = new byte[length];
                if (!ReadFull(link.stream, frame)) break;
                MsgID id = (MsgID)BinaryPrimitives.ReadInt32BigEndian(frame);
                if (id > MsgID.CLIENT_NO_RESPONSE)
                {
                    link.events.Enqueue(new WReadMessage(id, frame.AsSpan(4).ToArray()));
                }
            }
        }
        catch (Exception)
        {
        }
        link.client.Close();
        link.events.Enqueue(new WReadMessage(MsgID.CLIENT_DISCONNECT, null));
    }

    static bool ReadFull(NetworkStream stream, byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
        {
            n = stream.Read(buffer, read, buffer.Length - read);
            if (n <= 0) return false;
        }
        return true;
    }
}
