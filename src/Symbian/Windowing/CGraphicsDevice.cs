/*
 * Adds no members; it only forwards the pointer and ownership flag to the base.
 */
using System;

namespace Symbian.Windowing
{
	internal abstract class CGraphicsDevice : MGraphicsDeviceMap
	{
		protected CGraphicsDevice(IntPtr nativePtr, bool ownedExternally)
			: base(nativePtr, ownedExternally)
		{
		}
	}
}
