/*
 * Stand-in for Symbian's bitgdi.dll: fonts of a bitmap device (CFbsDevice).
 */
#include "font.h"

TInt CFbsDevice_GetNearestFontToDesignHeightInPixels(void *aThis, CFont **aFont, const TFontSpec *aSpec)
{
	return standin_font_new(aFont, aSpec);
}
ORDINAL(251, CFbsDevice_GetNearestFontToDesignHeightInPixels)

void CFbsDevice_ReleaseFont(void *aThis, CFont *aFont)
{
	standin_logf("bitgdi", "CFbsDevice::ReleaseFont %p %p", aThis, (void *)aFont);
	User_Free(aFont);
}
ORDINAL(13, CFbsDevice_ReleaseFont)
