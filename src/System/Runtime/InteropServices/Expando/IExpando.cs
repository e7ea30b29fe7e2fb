namespace System.Runtime.InteropServices.Expando
{
	/// <summary>
	/// The namespace that TFontSpec imports; .NET 10 no longer has it. Nothing implements this.
	/// </summary>
	internal interface IExpando
	{
	}
}
