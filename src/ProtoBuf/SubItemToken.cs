namespace ProtoBuf
{
	/// <summary>
	/// Wraps an int. Only code inside the assembly can set or read it.
	/// </summary>
	public struct SubItemToken
	{
		internal readonly int value;
		internal SubItemToken(int value)
		{
			this.value = value;
		}
	}
}
