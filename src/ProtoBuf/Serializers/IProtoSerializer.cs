using System;
using ProtoBuf.Meta;  

namespace ProtoBuf.Serializers
{
    /// <summary>
    /// Core contract for reading and writing one type with protobuf.
    /// </summary>
    internal interface IProtoSerializer
    {
        Type ExpectedType { get; }
        void Write(object value, ProtoWriter dest);
        /// <summary>
        /// When RequiresOldValue is true, the existing value is passed in so the read can merge
        /// into it.
        /// </summary>
        object Read(object value, ProtoReader source);
        bool RequiresOldValue { get; }
        bool ReturnsValue { get; }
    }
}
