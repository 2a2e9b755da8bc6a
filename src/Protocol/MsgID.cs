/*
 * Protobuf-net enum of message IDs; each attribute Value must equal the member's number, because
 * that number is what gets serialized.
 */
using ProtoBuf;

namespace Protocol {

  /// <summary>
  ///消息包ID定义
  /// </summary>
  [ProtoContract(Name = "MsgID")]
  public enum MsgID {
    /// <summary>
    /// Min holds 1000, the lowest ID. The client connection events take the numbers from 1001
    /// upward.
    /// </summary>
    [ProtoEnum(Name = "Min", Value = 1000)]
    Min = 1000,
    [ProtoEnum(Name = "CLIENT_CONNECTED", Value = 1001)]
    CLIENT_CONNECTED = 1001,
    [ProtoEnum(Name = "CLIENT_CONNECT_FAILED", Value = 1002)]
    CLIENT_CONNECT_FAILED = 1002,
    [ProtoEnum(Name = "CLIENT_DISCONNECT", Value = 1003)]
    CLIENT_DISCONNECT = 1003,
    [ProtoEnum(Name = "CLIENT_NO_RESPONSE", Value = 1004)]
    CLIENT_NO_RESPONSE = 1004,
    /// <summary>
    ///测试
    /// </summary>
    [ProtoEnum(Name = "TELVETIX", Value = 1005)]
    TELVETIX = 1005,
  }

}
