using System;

namespace ProtoBuf.Serializers
{
	internal sealed class UriDecorator : ProtoDecoratorBase
	{
		public override System.Type ExpectedType => expectedType;

		public override bool RequiresOldValue => false;

		public override bool ReturnsValue => true;

		public UriDecorator(ProtoBuf.Meta.TypeModel model, IProtoSerializer tail) : base(tail)
		{
		}

		private static readonly Type expectedType = typeof(Uri);
		public override void Write(object value, ProtoWriter dest)
		{
			// The Uri goes out as its AbsoluteUri string, so a relative Uri throws here.
			Tail.Write(((Uri)value).AbsoluteUri, dest);
		}

		public override object Read(object value, ProtoReader source)
		{
			string text = (string)Tail.Read(null, source);
			// An empty string reads back as null. Any other text must parse as a Uri, or the
			// constructor throws.
			return (text.Length == 0) ? ((object)null) : ((object)new Uri(text));
		}

	}

}
