/*
 * Protobuf-net enum contract whose attribute Values fix the numbers used on the wire.
 */
using ProtoBuf;

namespace Pprotocol
{
    [ProtoContract(Name = "SampleEnum")]
    public enum SampleEnum
    {
        [ProtoEnum(Name = "Firest", Value = 1)]
        Firest = 1,
        [ProtoEnum(Name = "Second", Value = 2)]
        Second = 2,
    }

}
