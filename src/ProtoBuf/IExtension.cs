using System.IO;
namespace ProtoBuf
{
	/// <summary>
	/// Provides an abstraction over a body of additional values, for example an
	/// additional property bag associated with an existing entity.
	/// </summary>
	public interface IExtension
	{
		/// <summary>
		/// Requests a stream into which any additional values should be serialized.
		/// </summary>
		Stream BeginAppend();
		/// <summary>
		/// Indicates that all additional values have now been written. The provided
		/// stream should not be used after this point. If commit is true, then the
		/// data should be persisted; otherwise the state should be reset
		/// without persisting if possible.
		/// </summary>
		void EndAppend(Stream stream, bool commit);

		/// <summary>
		/// Requests a stream of the extension data as it stands.
		/// </summary>
		Stream BeginQuery();
		/// <summary>
		/// Indicates that all querying on a stream obtained via BeginQuery is complete.
		/// </summary>
		void EndQuery(Stream stream);

        /// <summary>
        /// Gets the current length of the additional data.
        /// </summary>
        int GetLength();
    }
}
