/*
 * Font attribute enums numbered from zero; the native calls receive these numbers. With underline
 * on and strikethrough off, the log shows SetUnderlineStyle 1 and SetStrikethroughStyle 0.
 */
namespace Symbian.Windowing.Fonts
{
	internal enum TFontUnderline
	{
		EUnderlineOff,
		EUnderlineOn
	}

	internal enum TFontStrikethrough
	{
		EStrikethroughOff,
		EStrikethroughOn
	}

	internal enum TFontPosture
	{
		EPostureUpright,
		EPostureItalic
	}

	internal enum TFontStrokeWeight
	{
		EStrokeWeightNormal,
		EStrokeWeightBold
	}

	internal enum TFontPrintPosition
	{
		EPrintPosNormal,
		EPrintPosSuperscript,
		EPrintPosSubscript
	}

	internal enum TGlyphBitmapType
	{
		EDefaultGlyphBitmap,
		EMonochromeGlyphBitmap,
		EAntiAliasedGlyphBitmap,
		ESubPixelGlyphBitmap,
		EFourColourBlendGlyphBitmap,
		EUndefinedGlyphBitmap,
		EAntiAliasedOrMonochromeGlyphBitmap
	}
}
