namespace ProtoBuf.Meta
{
    /// <summary>
    /// Event signature that can be used for profiling noteworthy events inside the metamodel
    /// </summary>
	public delegate void LockContentedEventHandler(object sender, LockContentedEventArgs args);

	/// <summary>
	/// Event signature for type-format events
	/// </summary>
	public delegate void TypeFormatEventHandler(object sender, TypeFormatEventArgs args);
}
