namespace ProtoBuf
{
	/// <summary>
	/// Indicates the type of length-prefix that should be used when serializing an object. The default is
	/// Base128; this is a little-endian format with 7 bits of data per byte (no more than 5 bytes for a 32-bit integer),
	/// where the most significant bit of the byte indicates "more data". The alternative is Fixed32, which uses
	/// 4 bytes per length.
	/// 
	/// Base128 is compatible with Google's protocol buffer library.
	/// 
	/// Fixed32 does not apply any bit-twiddling, and as such is consistent to purely using BinaryWriter etc.
	/// 
	/// Fixed32BigEndian follows the same approach as Fixed32, but with the bytes reversed to network-endian.
	/// 
	/// </summary>
	public enum PrefixStyle
	{
		/// <summary>No length prefix is applied to the data; the deserializer must infer the length from the TCP frame etc.</summary>
		None,
		/// <summary>Google's default format; 7 bits per byte, little-endian, base-128, most-significant-bit == 'more data'.</summary>
		Base128,
		/// <summary>Little-endian, 4 byte integer.</summary>
		Fixed32,
		/// <summary>Big-endian, 4-byte integer.</summary>
		Fixed32BigEndian
	}
}
