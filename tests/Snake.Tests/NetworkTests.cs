// Network tests: WConnectsManager/WReadMessage through a WMsgHandle, against a loopback listener run by the test.
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf;
using Protocol;
using UnityEngine;
using Xunit;

[ProtoContract]
public class NetPing
{
    [ProtoMember(1)] public string text;
    [ProtoMember(2)] public int n;
}

/// <summary>The WMsgHandle subclass under test: its calls go through WEntry.instance.</summary>
public class NetTestHandle : WMsgHandle
{
    public void Listen(MsgID id, Action<WReadMessage> handler, bool isRequest = false) { AddOnMessageHandler(id, handler, isRequest); }
    public void Ask(MsgID sendId, MsgID receiveId, object msg) { SendMessage(sendId, receiveId, msg); }
}

public class NetworkTests : IDisposable
{
    readonly WConnectsManager _net;
    readonly NetTestHandle _handle = new NetTestHandle();
    /// <summary>
    /// Port 0 lets the operating system pick a free loopback port; Port reads the chosen one back
    /// once the listener has started.
    /// </summary>
    readonly TcpListener _server = new TcpListener(IPAddress.Loopback, 0);

    public NetworkTests()
    {
        // The game must boot before the manager is fetched, because the manager comes from
        // WEntry.instance.
        Game.Boot(frames: 5);
        _net = WEntry.instance.GetManager<WConnectsManager>();
        _server.Start();
    }

    public void Dispose()
    {
        // xUnit builds a new instance for each test and disposes it afterwards, so every test gets
        // its own listener, and its client connection is closed here.
        _net.Close();
        _server.Stop();
    }

    /// <summary>
    /// The port has to be read while the listener is running, which is why the failed-connect test
    /// copies it before calling Stop.
    /// </summary>
    int Port { get { return ((IPEndPoint)_server.LocalEndpoint).Port; } }

    // Runs the game's frames (the manager's DoUpdate on the main thread) until done, at most 5 s.
    void Pump(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Each pass runs one game frame, so queued socket events reach the handlers through the
        // manager's update, and then sleeps 5 ms so the server task can work; the loop stops once
        // done holds or after 5000 ms.
        while (!done() && watch.ElapsedMilliseconds < 5000)
        {
            Game.Run("wait 1");
            Thread.Sleep(5);
        }
        // done is checked again here, so a loop that ended on time without meeting it fails with
        // "timed out".
        Assert.True(done(), "timed out");
    }

    // The documented frame: int32 BE length (4 + body), int32 BE MsgID, protobuf body.
    static (MsgID, NetPing) ReadFrame(Stream s)
    {
        byte[] head = ReadExactly(s, 4);
        // The length field counts the 4 id bytes plus the body, so a 3-byte body gives 7;
        // ReadExactly then reads those 7 bytes, and the body starts at offset 4.
        byte[] frame = ReadExactly(s, BinaryPrimitives.ReadInt32BigEndian(head));
        MsgID id = (MsgID)BinaryPrimitives.ReadInt32BigEndian(frame);
        return (id, Serializer.Deserialize<NetPing>(new MemoryStream(frame, 4, frame.Length - 4)));
    }

    static byte[] ReadExactly(Stream s, int n)
    {
        byte[] b = new byte[n];
        s.ReadExactly(b, 0, n);
        return b;
    }

    static void WriteFrame(Stream s, MsgID id, NetPing msg)
    {
        MemoryStream body = new MemoryStream();
        Serializer.Serialize(body, msg);
        byte[] head = new byte[8];
        // The length written excludes the length field itself, which matches what ReadFrame
        // expects.
        BinaryPrimitives.WriteInt32BigEndian(head, (int)body.Length + 4);
        BinaryPrimitives.WriteInt32BigEndian(head.AsSpan(4), (int)id);
        s.Write(head, 0, 8);
        body.WriteTo(s);
        s.Flush();
    }

    [Fact]
    public void RequestGetsReplyThroughHandler()
    {
        // The server answers one request: its text back with n + 1.
        MsgID asked = 0;
        // AcceptTcpClient blocks the pool thread until the client under test connects; asked is
        // written here and read only after Pump sees the reply.
        Task serve = Task.Run(() =>
        {
            using (TcpClient peer = _server.AcceptTcpClient())
            {
                NetworkStream s = peer.GetStream();
                var (id, ping) = ReadFrame(s);
                asked = id;
                WriteFrame(s, MsgID.TELVETIX, new NetPing { text = ping.text + " back", n = ping.n + 1 });
                // Blocking on one byte keeps the socket open until the client closes its side, so
                // the client sees no disconnect during the test.
                ReadExactly(s, 1); // hold the line until the client closes
            }
        });
        bool connected = false, noResponse = false;
        NetPing reply = null;
        _handle.Listen(MsgID.CLIENT_CONNECTED, m => connected = true);
        _handle.Listen(MsgID.CLIENT_NO_RESPONSE, m => noResponse = true);
        // The true argument registers this handler as the one for a request's reply.
        _handle.Listen(MsgID.TELVETIX, m => reply = m.GetMessage<NetPing>(), true);

        _net.Connect(IPAddress.Loopback.ToString(), Port);
        // Connect returns before the connection exists; it completes during the frames Pump runs.
        Assert.Equal(ClientState.Connecting, _net.state);
        _handle.Ask(MsgID.TELVETIX, MsgID.TELVETIX, new NetPing { text = "hi", n = 1 }); // sent once connected
        Pump(() => reply != null);

        Assert.True(connected);
        Assert.Equal(ClientState.Connected, _net.state);
        Assert.Equal("hi back", reply.text);
        Assert.Equal(2, reply.n);
        Assert.Equal(MsgID.TELVETIX, asked);
        Assert.False(noResponse);
        // The reply clears the waiting flag that Ask set.
        Assert.False(_net.isWaiting);
    }

    [Fact]
    public void RequestWithoutReplyReportsNoResponse()
    {
        Task serve = Task.Run(() =>
        {
            using (TcpClient peer = _server.AcceptTcpClient())
            {
                ReadFrame(peer.GetStream()); // read, never answer
                ReadExactly(peer.GetStream(), 1);
            }
        });
        WReadMessage none = null;
        bool replied = false;
        _handle.Listen(MsgID.CLIENT_NO_RESPONSE, m => none = m);
        _handle.Listen(MsgID.TELVETIX, m => replied = true, true);
        // The timeout is kept short so the no-response message arrives well before Pump's 5000 ms
        // limit.
        _net.responseTimeout = 0.3f;

        _net.Connect(IPAddress.Loopback.ToString(), Port);
        _handle.Ask(MsgID.TELVETIX, MsgID.TELVETIX, new NetPing { text = "anyone?" });
        // The request counts as waiting as soon as it is asked, before the connection has even
        // been made.
        Assert.True(_net.isWaiting);
        Pump(() => none != null);

        Assert.Equal(MsgID.CLIENT_NO_RESPONSE, none.msgID);
        Assert.Equal(MsgID.TELVETIX, none.waitedID);
        Assert.False(replied);
        Assert.False(_net.isWaiting);
    }

    [Fact]
    public void ServerClosingReportsDisconnect()
    {
        // The server accepts and closes at once, so the client first reports a connection and then
        // a disconnect.
        Task serve = Task.Run(() => _server.AcceptTcpClient().Close());
        bool connected = false, disconnected = false;
        _handle.Listen(MsgID.CLIENT_CONNECTED, m => connected = true);
        _handle.Listen(MsgID.CLIENT_DISCONNECT, m => disconnected = true);

        _net.Connect(IPAddress.Loopback.ToString(), Port);
        Pump(() => disconnected);

        Assert.True(connected);
        Assert.Equal(ClientState.NotConnect, _net.state);
    }

    [Fact]
    public void NobodyListeningReportsConnectFailed()
    {
        int port = Port;
        // With the listener stopped nothing accepts on the port, so Connect must fail; Dispose
        // stops the listener again afterwards.
        _server.Stop();
        bool failed = false;
        _handle.Listen(MsgID.CLIENT_CONNECT_FAILED, m => failed = true);

        _net.Connect(IPAddress.Loopback.ToString(), port);
        Pump(() => failed);

        Assert.Equal(ClientState.NotConnect, _net.state);
    }
}
