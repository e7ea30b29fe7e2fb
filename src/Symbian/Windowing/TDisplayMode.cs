namespace Symbian.Windowing
{
	/// <summary>
	/// Symbian's display modes: the colour depth and layout of a bitmap's pixels.
	/// </summary>
	internal enum TDisplayMode
	{
		ENone,
		EGray2,
		EGray4,
		EGray16,
		EGray256,
		EColor16,
		EColor256,
		EColor64K,
		EColor16M,
		ERgb,
		EColor4K,
		EColor16MU,
		EColor16MA,
		EColor16MAP
	}

	/// <summary>
	/// CGraphicsContext::TTextAlign.
	/// </summary>
	internal enum TTextAlign
	{
		ELeft,
		ECenter,
		ERight
	}
}
