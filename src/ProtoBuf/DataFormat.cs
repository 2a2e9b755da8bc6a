using System;
namespace ProtoBuf
{

	/// <summary>
	/// Additional type details specifying how data should be interpreted. For example, an int32 might be encoded with variable length (default), zigzag variable
	/// length (SignedVariant), or fixed length (FixedSize).
	/// </summary>
	public enum DataFormat
	{
		/// <summary>
		/// Uses the standard encoding for the data type.
		/// </summary>
		Default,
		/// <summary>
		/// When applied to signed integer-based data (including Decimal), this enables zigzag variant encoding (more efficient encoding/performance for -ve numbers)
		/// </summary>
		ZigZag,
		/// <summary>
		/// When applied to signed integer-based data (including Decimal), this enables two's-complement variant encoding (same as .NET).
		/// </summary>
		TwosComplement,
		/// <summary>
		/// When applied to signed integer-based data (including Decimal), this enables fixed-length encoding (more efficient encoding/performance when values are typically large).
		/// </summary>
		FixedSize,
#pragma warning disable 1591 // Enum XML comment
		/// <summary>
		/// A group is written with start and end markers instead of a length prefix.
		/// </summary>
		Group
#pragma warning restore 1591 // Enum XML comment
	}
}
