using System;

namespace ProtoBuf.Serializers
{
	/// <summary>
	/// Reads and writes a UInt16 field. The incoming old value is ignored, and the result comes
	/// back boxed.
	/// </summary>
	internal class UInt16Serializer : IProtoSerializer
	{
		public virtual System.Type ExpectedType => expectedType;

		bool IProtoSerializer.RequiresOldValue => false;

		bool IProtoSerializer.ReturnsValue => true;

		public UInt16Serializer(ProtoBuf.Meta.TypeModel model)
		{
		}

		public virtual object Read(object value, ProtoReader source)
		{
			return source.ReadUInt16();
		}
		
		private static readonly Type expectedType = typeof(UInt16);
		public virtual void Write(object value, ProtoWriter dest)
		{
			// The unboxing cast throws unless value is a boxed UInt16. A boxed int is not
			// converted.
			ProtoWriter.WriteUInt16((UInt16)value, dest);
		}

	}

}
