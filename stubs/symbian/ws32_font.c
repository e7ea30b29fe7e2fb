/*
 * Stand-in for Symbian's ws32.dll: fonts of the screen device (CWsScreenDevice).
 */
#include "font.h"
#include "ws.h"

TInt CWsScreenDevice_GetNearestFontToDesignHeightInPixels(CWsScreenDevice *aThis, CFont **aFont, const TFontSpec *aSpec)
{
	return standin_font_new(aFont, aSpec);
}
ORDINAL(482, CWsScreenDevice_GetNearestFontToDesignHeightInPixels)

void CWsScreenDevice_ReleaseFont(CWsScreenDevice *aThis, CFont *aFont)
{
	standin_logf("ws32", "CWsScreenDevice::ReleaseFont %p %p", (void *)aThis, (void *)aFont);
	User_Free(aFont);
}
ORDINAL(175, CWsScreenDevice_ReleaseFont)
