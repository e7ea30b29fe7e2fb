/*
 * Stand-in for the library's native helper (nativehelper.dll): the UI theme's colours, a
 * region's rectangle count and a font spec from a typeface name.
 */
#include "font.h"
#include <string.h>

/* The stand-in theme: one letter a logical colour, in TLogicalColor's order. White, blacK,
 * Light grey, Grey, Blue, Dark blue. */
static const char theme[] =
	"WKWKLKBWLGGW" "LKBDWW" "LKLK" "WKBWGGW" "LGGGKKG" "KL" "KLLGL" "KKGGGLK" "LKBW" "KBGBB";

TRgb getSystemColor(TUint aLogicalColor)
{
	static const TUint colours[] = { 0xFFFFFFFF, 0xFF000000, 0xFFDDDDDD, 0xFF808080, 0xFF3366CC, 0xFF003399 };
	TRgb rgb = { 0xFF000000 };
	if (aLogicalColor < sizeof theme - 1)
		rgb.iValue = colours[strchr("WKLGBD", theme[aLogicalColor]) - "WKLGBD"];
	return rgb;
}
ORDINAL(7, getSystemColor)

TInt GetRectangleCount(const RRegion *aRegion)
{
	return aRegion->iCount;
}
ORDINAL(13, GetRectangleCount)

/* The typeface's spec: its name (at most KMaxTypefaceNameLength characters), fixed pitch,
 * upright and normal weight, no height yet. */
TFontSpec getFontSpecFromTypeFace(const TDesC16 *aTypefaceName)
{
	TFontSpec spec;
	memset(&spec, 0, sizeof spec);
	spec.iNameLength = DES_LENGTH(aTypefaceName) < KMaxTypefaceNameLength ? DES_LENGTH(aTypefaceName) : KMaxTypefaceNameLength;
	memcpy(spec.iName, aTypefaceName->iPtr, spec.iNameLength * sizeof(TText16));
	return spec;
}
ORDINAL(19, getFontSpecFromTypeFace)
