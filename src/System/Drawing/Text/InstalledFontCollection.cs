/*
 * Adds nothing to the base class, so it reports its single fixed family.
 */
namespace System.Drawing.Text
{
	public sealed class InstalledFontCollection : FontCollection
	{
		[MonoTODOAttribute("Get the actual supported fonts.")]
		public InstalledFontCollection () : base ()
		{
		}
	}
}
