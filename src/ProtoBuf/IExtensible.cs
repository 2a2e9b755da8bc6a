using ProtoBuf.Serializers;

#if PORTABLE
#endif

namespace ProtoBuf
{
	/// <summary>
	/// Indicates that the implementing type has support for protocol-buffer
    /// extensions.
	/// </summary>
	public interface IExtensible
	{
        /// <summary>
        /// Retrieves the extension object for the current instance, optionally creating it if it does not already exist.
        /// </summary>
        IExtension GetExtensionObject(bool createIfMissing);
	}
}
