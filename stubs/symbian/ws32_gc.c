/*
 * Stand-in for Symbian's ws32.dll: the screen device (CWsScreenDevice) and the window graphics
 * context (CWindowGc). The screen has no pixels of its own: what a context draws in a window is
 * recorded in the call log with the window that the context is active on.
 */
#include "ws.h"
#include <stdio.h>
#include <stdlib.h>

typedef struct CWindowGc { CBase iBase; CWsScreenDevice *iDevice; void *iWindow; } CWindowGc;
typedef struct TPixelsTwipsAndRotation { TSize iPixelSize, iTwipsSize; TInt iRotation; } TPixelsTwipsAndRotation;

/* CWsScreenDevice: the fixed screen. */
TInt CWsScreenDevice_Construct(CWsScreenDevice *aThis)
{
	standin_logf("ws32", "CWsScreenDevice::Construct %p", aThis);
	return KErrNone;
}
ORDINAL(184, CWsScreenDevice_Construct)

TInt CWsScreenDevice_CurrentScreenMode(CWsScreenDevice *aThis)
{
	return 0;
}
ORDINAL(401, CWsScreenDevice_CurrentScreenMode)

void CWsScreenDevice_GetScreenModeSizeAndRotation(CWsScreenDevice *aThis, TInt aMode, TPixelsTwipsAndRotation *aOut)
{
	aOut->iPixelSize = (TSize){ KScreenWidth, KScreenHeight };
	aOut->iTwipsSize = (TSize){ KScreenWidth * KScreenTwipsPerPixel, KScreenHeight * KScreenTwipsPerPixel };
	aOut->iRotation = 0;
}
ORDINAL(414, CWsScreenDevice_GetScreenModeSizeAndRotation)

/* One typeface: the stand-in's font. */
TInt CWsScreenDevice_NumTypefaces(CWsScreenDevice *aThis)
{
	return 1;
}
ORDINAL(396, CWsScreenDevice_NumTypefaces)

TInt CWsScreenDevice_TwipsToPixels(CWsScreenDevice *aThis, TInt aTwips)
{
	return standin_twips_to_pixels(aTwips, KScreenTwipsPerPixel);
}
ORDINAL(412, CWsScreenDevice_TwipsToPixels)
ORDINAL(410, CWsScreenDevice_TwipsToPixels)

TInt CWsScreenDevice_PixelsToTwips(CWsScreenDevice *aThis, TInt aPixels)
{
	return aPixels * KScreenTwipsPerPixel;
}
ORDINAL(411, CWsScreenDevice_PixelsToTwips)
ORDINAL(409, CWsScreenDevice_PixelsToTwips)

static void GcDestroy(void *aSelf)
{
	standin_ws_gc_count--;
	User_Free(aSelf);
}

TInt CWsScreenDevice_CreateContext(CWsScreenDevice *aThis, CWindowGc **aGc)
{
	CWindowGc *gc = User_AllocZ(sizeof(CWindowGc));
	if (gc == NULL)
		return KErrNoMemory;
	gc->iBase.destroy = GcDestroy;
	gc->iDevice = aThis;
	standin_ws_gc_count++;
	*aGc = gc;
	return KErrNone;
}
ORDINAL(176, CWsScreenDevice_CreateContext)

/* CWindowGc: each call is one line, "CWindowGc::Member window arguments". */
#define GC_LOG(member, fmt, ...) \
	standin_logf("ws32", "CWindowGc::" member " %p" fmt, aThis->iWindow, ##__VA_ARGS__)

CWsScreenDevice *CWindowGc_Device(CWindowGc *aThis)
{
	return aThis->iDevice;
}
ORDINAL(427, CWindowGc_Device)

void CWindowGc_Activate(CWindowGc *aThis, void *aWindow)
{
	aThis->iWindow = aWindow;
	GC_LOG("Activate", "");
}
ORDINAL(341, CWindowGc_Activate)

void CWindowGc_Deactivate(CWindowGc *aThis)
{
	GC_LOG("Deactivate", "");
	aThis->iWindow = NULL;
}
ORDINAL(292, CWindowGc_Deactivate)

void CWindowGc_Clear(CWindowGc *aThis) { GC_LOG("Clear", ""); }
ORDINAL(330, CWindowGc_Clear)
void CWindowGc_Reset(CWindowGc *aThis) { GC_LOG("Reset", ""); }
ORDINAL(331, CWindowGc_Reset)
void CWindowGc_SetClippingRect(CWindowGc *aThis, const TRect *aRect) { GC_LOG("SetClippingRect", " " RC, RCA(aRect)); }
ORDINAL(314, CWindowGc_SetClippingRect)
void CWindowGc_CancelClippingRect(CWindowGc *aThis) { GC_LOG("CancelClippingRect", ""); }
ORDINAL(321, CWindowGc_CancelClippingRect)
void CWindowGc_CancelClippingRegion(CWindowGc *aThis) { GC_LOG("CancelClippingRegion", ""); }
ORDINAL(324, CWindowGc_CancelClippingRegion)
void CWindowGc_Plot(CWindowGc *aThis, const TPoint *aPoint) { GC_LOG("Plot", " " PT, PTA(aPoint)); }
ORDINAL(328, CWindowGc_Plot)
void CWindowGc_DrawLine(CWindowGc *aThis, const TPoint *a, const TPoint *b) { GC_LOG("DrawLine", " " PT " " PT, PTA(a), PTA(b)); }
ORDINAL(343, CWindowGc_DrawLine)
void CWindowGc_DrawEllipse(CWindowGc *aThis, const TRect *aRect) { GC_LOG("DrawEllipse", " " RC, RCA(aRect)); }
ORDINAL(300, CWindowGc_DrawEllipse)
void CWindowGc_DrawRect(CWindowGc *aThis, const TRect *aRect) { GC_LOG("DrawRect", " " RC, RCA(aRect)); }
ORDINAL(344, CWindowGc_DrawRect)
void CWindowGc_SetBrushColor(CWindowGc *aThis, const TRgb *aColor) { GC_LOG("SetBrushColor", " #%08X", aColor->iValue); }
ORDINAL(311, CWindowGc_SetBrushColor)
void CWindowGc_SetBrushStyle(CWindowGc *aThis, TInt aStyle) { GC_LOG("SetBrushStyle", " %d", aStyle); }
ORDINAL(312, CWindowGc_SetBrushStyle)
void CWindowGc_UseBrushPattern(CWindowGc *aThis, void *aBitmap) { GC_LOG("UseBrushPattern", " %p", aBitmap); }
ORDINAL(316, CWindowGc_UseBrushPattern)
void CWindowGc_DiscardBrushPattern(CWindowGc *aThis) { GC_LOG("DiscardBrushPattern", ""); }
ORDINAL(322, CWindowGc_DiscardBrushPattern)
void CWindowGc_SetPenColor(CWindowGc *aThis, const TRgb *aColor) { GC_LOG("SetPenColor", " #%08X", aColor->iValue); }
ORDINAL(304, CWindowGc_SetPenColor)
void CWindowGc_SetPenStyle(CWindowGc *aThis, TInt aStyle) { GC_LOG("SetPenStyle", " %d", aStyle); }
ORDINAL(305, CWindowGc_SetPenStyle)
void CWindowGc_SetPenSize(CWindowGc *aThis, const TSize *aSize) { GC_LOG("SetPenSize", " (%d,%d)", aSize->iWidth, aSize->iHeight); }
ORDINAL(298, CWindowGc_SetPenSize)
void CWindowGc_UseFont(CWindowGc *aThis, void *aFont) { GC_LOG("UseFont", " %p", aFont); }
ORDINAL(340, CWindowGc_UseFont)
void CWindowGc_DiscardFont(CWindowGc *aThis) { GC_LOG("DiscardFont", ""); }
ORDINAL(299, CWindowGc_DiscardFont)
void CWindowGc_SetUnderlineStyle(CWindowGc *aThis, TInt aStyle) { GC_LOG("SetUnderlineStyle", " %d", aStyle); }
ORDINAL(320, CWindowGc_SetUnderlineStyle)
void CWindowGc_SetStrikethroughStyle(CWindowGc *aThis, TInt aStyle) { GC_LOG("SetStrikethroughStyle", " %d", aStyle); }
ORDINAL(327, CWindowGc_SetStrikethroughStyle)

void CWindowGc_DrawText(CWindowGc *aThis, const TDesC16 *aText, const TPoint *aPos)
{
	char *text = standin_utf8(aText);
	GC_LOG("DrawText", " \"%s\" " PT, text, PTA(aPos));
	free(text);
}
ORDINAL(346, CWindowGc_DrawText)

void CWindowGc_BitBlt(CWindowGc *aThis, const TPoint *aPos, void *aBitmap) { GC_LOG("BitBlt", " " PT " %p", PTA(aPos), aBitmap); }
ORDINAL(332, CWindowGc_BitBlt)

void CWindowGc_BitBltRect(CWindowGc *aThis, const TPoint *aPos, void *aBitmap, const TRect *aSource)
{
	GC_LOG("BitBlt", " " PT " %p " RC, PTA(aPos), aBitmap, RCA(aSource));
}
ORDINAL(333, CWindowGc_BitBltRect)

void CWindowGc_BitBltMasked(CWindowGc *aThis, const TPoint *aPos, void *aBitmap, const TRect *aSource, void *aMask, TInt aInvert)
{
	GC_LOG("BitBltMasked", " " PT " %p " RC " %p %d", PTA(aPos), aBitmap, RCA(aSource), aMask, aInvert);
}
ORDINAL(306, CWindowGc_BitBltMasked)

void CWindowGc_DrawBitmap(CWindowGc *aThis, const TRect *aDest, void *aBitmap, const TRect *aSource)
{
	GC_LOG("DrawBitmap", " " RC " %p " RC, RCA(aDest), aBitmap, RCA(aSource));
}
ORDINAL(294, CWindowGc_DrawBitmap)

void CWindowGc_DrawBitmapMasked(CWindowGc *aThis, const TRect *aDest, void *aBitmap, const TRect *aSource, void *aMask, TInt aInvert)
{
	GC_LOG("DrawBitmapMasked", " " RC " %p " RC " %p %d", RCA(aDest), aBitmap, RCA(aSource), aMask, aInvert);
}
ORDINAL(467, CWindowGc_DrawBitmapMasked)

/* The rectangles of a region or the points of a line, " (..) (..)", in malloc memory. */
static char *List(const TInt *aValues, TInt aCount, TInt aEach)
{
	char *text = calloc(1, (size_t)aCount * aEach * 16 + 1), *t = text;
	for (TInt i = 0; i < aCount * aEach; i++)
		t += sprintf(t, "%s%d%s", i % aEach == 0 ? " (" : ",", aValues[i], i % aEach == aEach - 1 ? ")" : "");
	return text;
}

void CWindowGc_SetClippingRegion(CWindowGc *aThis, const RRegion *aRegion)
{
	char *rects = List((const TInt *)aRegion->iRects, aRegion->iCount, 4);
	GC_LOG("SetClippingRegion", "%s", rects);
	free(rects);
}
ORDINAL(319, CWindowGc_SetClippingRegion)

TInt CWindowGc_DrawPolygon(CWindowGc *aThis, const TPoint *aPoints, TInt aCount, TInt aFillRule)
{
	char *points = List((const TInt *)aPoints, aCount, 2);
	GC_LOG("DrawPolygon", "%s %d", points, aFillRule);
	free(points);
	return KErrNone;
}
ORDINAL(301, CWindowGc_DrawPolygon)

TInt CWindowGc_DrawPolyline(CWindowGc *aThis, const TPoint *aPoints, TInt aCount)
{
	char *points = List((const TInt *)aPoints, aCount, 2);
	GC_LOG("DrawPolyline", "%s", points);
	free(points);
	return KErrNone;
}
ORDINAL(308, CWindowGc_DrawPolyline)
