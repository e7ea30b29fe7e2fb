/*
 * Families returns a new one-element array holding a family named "Nokia" on every read, whatever
 * the collection. Dispose releases nothing.
 */
using System;
using System.Drawing;

namespace System.Drawing.Text
{
	public abstract class FontCollection : IDisposable
	{
		internal FontCollection ()
		{
		}

		public void Dispose ()
		{
		}

		public FontFamily[] Families
		{
			get 
			{
				FontFamily[] families = new FontFamily[1];
				families[0] = new FontFamily("Nokia");
				return families;
			}
		}
	}
}
