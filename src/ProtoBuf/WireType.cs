using System;
namespace ProtoBuf
{
    /// <summary>
    /// Specifies the method used to encode the value that is to be written to
    /// the underlying stream.
    /// </summary>
    public enum WireType
    {
        /// <summary>
        /// Indicates an error reading the field key. This value is never written.
        /// </summary>
        None = -1,

        /// <summary>
        /// Supported by: int32, int64, uint32, uint64, sint32, sint64, bool, enum
        /// </summary>
        Variant = 0,
        /// <summary>
        /// Supported by: fixed64, sfixed64, double
        /// </summary>
        Fixed64 = 1,
        /// <summary>
        /// Supported by: string
        /// </summary>
        String = 2,
        /// <summary>
        /// Indicates the start of a combined structure
        /// </summary>
        StartGroup = 3,
        /// <summary>
        /// Indicates the end of a combined structure
        /// </summary>
        EndGroup = 4,
        /// <summary>
        /// Supported by: fixed32, sfixed32, float
        /// </summary>
        Fixed32 = 5,

        /// <summary>
        /// Denotes a variant-encoded signed integer using zig-zag encoding.
        /// </summary>
        SignedVariant = 8
    }
}
