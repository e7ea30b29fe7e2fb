/*
 * Stand-in for Symbian's fbscli.dll: the font server's fonts, CFbsFont. A font is fixed-pitch:
 * a fifth of its height below the baseline, each character half the height wide.
 */
#include "font.h"

TInt standin_font_new(CFont **aFont, const TFontSpec *aSpec)
{
	*aFont = NULL;
	if (aSpec->iHeight < 0)
		return KErrArgument;
	CFont *font = User_AllocZ(sizeof(CFont));
	if (font == NULL)
		return KErrNoMemory;
	TInt h = aSpec->iHeight;
	font->iSpec = *aSpec;
	font->iDescent = h / 5;
	font->iAscent = h - font->iDescent;
	font->iAdvance = h / 2 > 0 ? h / 2 : 1;
	font->iLineGap = h + h / 5;
	*aFont = font;
	return KErrNone;
}

typedef struct TOpenFontMetrics
{
	int16_t iSize, iAscent, iDescent, iMaxHeight, iMaxDepth, iMaxWidth;
	TUint iReserved;
} TOpenFontMetrics;

/* No when the metrics do not fit their 16-bit fields. */
TInt CFbsFont_GetFontMetrics(const CFont *aThis, TOpenFontMetrics *aMetrics)
{
	if (aThis->iSpec.iHeight > INT16_MAX)
		return 0;
	aMetrics->iSize = aThis->iSpec.iHeight;
	aMetrics->iAscent = aMetrics->iMaxHeight = aThis->iAscent;
	aMetrics->iDescent = aMetrics->iMaxDepth = aThis->iDescent;
	aMetrics->iMaxWidth = aThis->iAdvance;
	return 1;
}
ORDINAL(172, CFbsFont_GetFontMetrics)

TInt CFbsFont_TextWidthInPixels(const CFont *aThis, const TDesC16 *aText)
{
	return DES_LENGTH(aText) * aThis->iAdvance;
}
ORDINAL(178, CFbsFont_TextWidthInPixels)
