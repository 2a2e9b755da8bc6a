namespace ProtoBuf.Serializers
{
    /// <summary>
    /// Implemented by types that hand out a serializer on request.
    /// </summary>
    internal interface ISerializerProxy
    {
        IProtoSerializer Serializer { get; }
    }
}
