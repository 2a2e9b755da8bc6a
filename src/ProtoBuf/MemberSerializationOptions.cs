using System;
namespace ProtoBuf
{
	/// <summary>
	/// Provides default configuration options when applying ProtoBuf attributes (such as ProtoMemberAttribute) to members.
	/// </summary>
	[Flags]
	public enum MemberSerializationOptions
	{
		/// <summary>
		/// Default options
		/// </summary>
		None = 0,
		/// <summary>
		/// Indicates that list elements should be written in packed form.
		/// </summary>
		Packed = 1,
		/// <summary>
		/// Indicates that the member is required.
		/// </summary>
		Required = 2,
		/// <summary>
		/// Indicates that the value should be tracked by reference, allowing object graphs
		/// (rather than purely tree-like data).
		/// </summary>
		AsReference = 4,
		/// <summary>
		/// Indicates that the type being written may have sub-types that are not declared
		/// in the contract; if so, the system will write the basic details to allow inheritance to be resolved
		/// at run-time.
		/// </summary>
		DynamicType = 8,
		/// <summary>
		/// When this instance contains a non-empty list, can the existing values in the list be discarded
		/// (and allocated from cache if appropriate)? When true, values will not be cleared until the first real
		/// list item is successfully read (i.e. null-terminator or field-header is read).
		/// </summary>
		OverwriteList = 16,
		/// <summary>
		/// Indicates that the AsReference setting has been explicitly specified.
		/// </summary>
		AsReferenceHasValue = 32,
	}
}
