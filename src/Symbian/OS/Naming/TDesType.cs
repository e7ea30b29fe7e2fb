namespace Symbian.OS.Naming
{
	/// <summary>
	/// The kind of a descriptor, kept in the top 4 bits of its length word.
	/// </summary>
	internal enum TDesType
	{
		EBufC,
		EPtrC,
		EPtr,
		EBuf,
		EBufCPtr
	}
}
