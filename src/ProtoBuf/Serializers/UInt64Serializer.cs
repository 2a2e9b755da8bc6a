using System;

namespace ProtoBuf.Serializers
{
	/// <summary>
	/// Reads and writes a UInt64 field. The old value is ignored, and Read returns a boxed UInt64.
	/// </summary>
	internal sealed class UInt64Serializer : IProtoSerializer
	{
		public Type ExpectedType => expectedType;

		bool IProtoSerializer.RequiresOldValue => false;

		bool IProtoSerializer.ReturnsValue => true;

		public UInt64Serializer(ProtoBuf.Meta.TypeModel model)
		{
		}
		
		public object Read(object value, ProtoReader source)
		{
			return source.ReadUInt64();
		}
		
		private static readonly Type expectedType = typeof(UInt64);
		public void Write(object value, ProtoWriter dest)
		{
			// The unboxing cast throws unless value is exactly a boxed UInt64.
			ProtoWriter.WriteUInt64((UInt64)value, dest);
		}

	}
}
