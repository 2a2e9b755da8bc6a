using System;

namespace ProtoBuf.Serializers
{
	/// <summary>
	/// Reads and writes a UInt32 field. The old value is never needed, and Read returns a boxed
	/// UInt32.
	/// </summary>
	internal sealed class UInt32Serializer : IProtoSerializer
	{
		public System.Type ExpectedType => expectedType;

		bool IProtoSerializer.RequiresOldValue => false;

		bool IProtoSerializer.ReturnsValue => true;

		public UInt32Serializer(ProtoBuf.Meta.TypeModel model)
		{
		}
		
		public object Read(object value, ProtoReader source)
		{
			return source.ReadUInt32();
		}
		
		private static readonly Type expectedType = typeof(UInt32);
		public void Write(object value, ProtoWriter dest)
		{
			// The unboxing cast throws unless value is a boxed UInt32. A boxed int or long will
			// not convert.
			ProtoWriter.WriteUInt32((UInt32)value, dest);
		}

	}
}
