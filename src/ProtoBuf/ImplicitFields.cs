namespace ProtoBuf
{
	/// <summary>
	/// Indicates whether a type uses implicit fields rather than explicit field numbers.
	/// An implicit field markup does not change the wire-format, but avoids having to
	/// fill in field numbers among other things.
	/// </summary>
	public enum ImplicitFields
	{
		/// <summary>
		/// No fields are implicit - all fields must be individually marked.
		/// </summary>
		None,
		/// <summary>
		/// Public properties and fields are automatically treated as serializable, 
		/// with the default (cautious) set of behaviours. Ordering is automatic (alphabetical),
		/// but may be specified by
		/// <see cref="ProtoBuf.ProtoMemberAttribute.Order">ProtoMemberAttribute.Order</see>
		/// </summary>
		AllPublic,
		/// <summary>
		/// All fields (public and private) are automatically treated as serializable, 
		/// with the default (cautious) set of behaviours. Ordering is automatic (alphabetical),
		/// but may be specified by
		/// <see cref="ProtoBuf.ProtoMemberAttribute.Order">ProtoMemberAttribute.Order</see>; all fields
		/// (including visibility) can be configured using
		/// <see cref="ProtoBuf.ProtoMemberAttribute">ProtoMemberAttribute</see>
		/// </summary>
		AllFields
	}
}
