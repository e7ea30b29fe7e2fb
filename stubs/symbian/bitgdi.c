/*
 * Stand-in for Symbian's bitgdi.dll: CFbsBitmapDevice and its context CFbsBitGc, which draws into
 * the bitmap's memory. Plots, clears, rectangle fills and bitmap copies change the pixels; lines,
 * ellipses, polygons, polylines, text and settings with no other visible effect are logged.
 */
#include "ws.h"
#include <stdio.h>
#include <stdlib.h>

/* fbscli's CFbsBitmap members, for the duplicates that the device and the brush pattern hold. */
void CFbsBitmap_ctor(CFbsBitmap *aThis);
TInt CFbsBitmap_Duplicate(CFbsBitmap *aThis, TInt aHandle);
TInt CFbsBitmap_Handle(const CFbsBitmap *aThis);

enum { ENullPen, ESolidPen };
enum { ENullBrush, ESolidBrush, EPatternedBrush };

typedef struct CFbsBitmapDevice
{
	CBase iBase;
	CFbsBitmap *iBitmap; /* shares the pixels of the bitmap it was made for */
} CFbsBitmapDevice;

typedef struct CFbsBitGc
{
	CBase iBase;
	CFbsBitmapDevice *iDevice;
	TUint iPenColor, iBrushColor;
	TInt iPenStyle, iBrushStyle;
	TSize iPenSize;
	CFbsBitmap *iPattern; /* the brush pattern's pixels, or NULL */
	const void *iFont; /* kept only */
	const RRegion *iClip; /* NULL: no clipping */
} CFbsBitGc;

/* A new bitmap sharing aBitmap's pixels, as Symbian's Duplicate by handle; NULL on failure. */
static CFbsBitmap *Duplicate(const CFbsBitmap *aBitmap)
{
	CFbsBitmap *dup = User_AllocZ(sizeof *dup);
	if (dup == NULL)
		return NULL;
	CFbsBitmap_ctor(dup);
	if (CFbsBitmap_Duplicate(dup, CFbsBitmap_Handle(aBitmap)) == KErrNone)
		return dup;
	dup->iBase.destroy(dup);
	return NULL;
}

static void Release(CFbsBitmap *aBitmap)
{
	if (aBitmap != NULL)
		aBitmap->iBase.destroy(aBitmap);
}

static TInt Min(TInt a, TInt b) { return a < b ? a : b; }
static TInt Max(TInt a, TInt b) { return a > b ? a : b; }

/* CFbsBitmapDevice */

static void DeviceDestroy(void *aSelf)
{
	standin_logf("bitgdi", "CFbsBitmapDevice::~CFbsBitmapDevice %p", aSelf);
	Release(((CFbsBitmapDevice *)aSelf)->iBitmap);
	User_Free(aSelf);
}

CFbsBitmapDevice *CFbsBitmapDevice_NewL(const CFbsBitmap *aBitmap)
{
	CFbsBitmapDevice *self = User_AllocZ(sizeof *self);
	if (self == NULL)
		return NULL;
	self->iBase.destroy = DeviceDestroy;
	self->iBitmap = Duplicate(aBitmap);
	if (self->iBitmap != NULL)
		return self;
	User_Free(self);
	return NULL;
}
ORDINAL(44, CFbsBitmapDevice_NewL)

/* Both axes: rounded to the nearest pixel. */
TInt CFbsBitmapDevice_TwipsToPixels(const CFbsBitmapDevice *aThis, TInt aTwips)
{
	return standin_twips_to_pixels(aTwips, KBitmapTwipsPerPixel);
}
ORDINAL(182, CFbsBitmapDevice_TwipsToPixels)
ORDINAL(180, CFbsBitmapDevice_TwipsToPixels)

TInt CFbsBitmapDevice_PixelsToTwips(const CFbsBitmapDevice *aThis, TInt aPixels)
{
	return aPixels * KBitmapTwipsPerPixel;
}
ORDINAL(181, CFbsBitmapDevice_PixelsToTwips)
ORDINAL(179, CFbsBitmapDevice_PixelsToTwips)

static void GcDestroy(void *aSelf)
{
	standin_logf("bitgdi", "CFbsBitGc::~CFbsBitGc %p", aSelf);
	Release(((CFbsBitGc *)aSelf)->iPattern);
	User_Free(aSelf);
}

/* A context with Symbian's defaults: black 1-pixel solid pen, white null brush. */
TInt CFbsBitmapDevice_CreateContext(CFbsBitmapDevice *aThis, CFbsBitGc **aGc)
{
	CFbsBitGc *gc = User_AllocZ(sizeof *gc);
	*aGc = gc;
	if (gc == NULL)
		return KErrNoMemory;
	gc->iBase.destroy = GcDestroy;
	gc->iDevice = aThis;
	gc->iPenColor = 0xFF000000u;
	gc->iBrushColor = 0xFFFFFFFFu;
	gc->iPenStyle = ESolidPen;
	gc->iPenSize = (TSize){ 1, 1 };
	return KErrNone;
}
ORDINAL(14, CFbsBitmapDevice_CreateContext)

/* CFbsBitGc: pixel work */

CFbsBitmapDevice *CFbsBitGc_Device(const CFbsBitGc *aThis)
{
	return aThis->iDevice;
}
ORDINAL(201, CFbsBitGc_Device)

static CFbsBitmap *Target(const CFbsBitGc *aGc)
{
	return aGc->iDevice->iBitmap;
}

/* Writes a pixel of the device unless it lies outside the clipping region. */
static void Put(const CFbsBitGc *aGc, TInt aX, TInt aY, TUint aArgb)
{
	if (aGc->iClip == NULL || standin_region_contains(aGc->iClip, aX, aY))
		standin_bitmap_set(Target(aGc), aX, aY, aArgb);
}

/* The brush at a device pixel: its colour, or the pattern tiled from the device's origin. */
static int BrushAt(const CFbsBitGc *aGc, TInt aX, TInt aY, TUint *aArgb)
{
	const CFbsBitmap *p = aGc->iPattern;
	if (aGc->iBrushStyle == ESolidBrush)
		*aArgb = aGc->iBrushColor;
	else if (aGc->iBrushStyle == EPatternedBrush && p != NULL && p->iData->iSize.iWidth > 0 && p->iData->iSize.iHeight > 0)
		*aArgb = standin_bitmap_get(p, aX % p->iData->iSize.iWidth, aY % p->iData->iSize.iHeight);
	else
		return 0;
	return 1;
}

/* The interior in the brush, a border of the pen's size in the pen's colour. */
void CFbsBitGc_DrawRect(CFbsBitGc *aThis, const TRect *aRect)
{
	TRect r = *aRect;
	TSize s = Target(aThis)->iData->iSize;
	TInt pw = aThis->iPenStyle != ENullPen ? aThis->iPenSize.iWidth : 0;
	TInt ph = aThis->iPenStyle != ENullPen ? aThis->iPenSize.iHeight : 0;
	TUint c;
	for (TInt y = Max(r.iY, 0); y < Min(r.iY + r.iHeight, s.iHeight); y++)
		for (TInt x = Max(r.iX, 0); x < Min(r.iX + r.iWidth, s.iWidth); x++)
			if (x < r.iX + pw || x >= r.iX + r.iWidth - pw || y < r.iY + ph || y >= r.iY + r.iHeight - ph)
				Put(aThis, x, y, aThis->iPenColor);
			else if (BrushAt(aThis, x, y, &c))
				Put(aThis, x, y, c);
}
ORDINAL(151, CFbsBitGc_DrawRect)

/* The whole device in the brush colour, whatever the brush style. */
void CFbsBitGc_Clear(CFbsBitGc *aThis)
{
	TSize s = Target(aThis)->iData->iSize;
	for (TInt y = 0; y < s.iHeight; y++)
		for (TInt x = 0; x < s.iWidth; x++)
			Put(aThis, x, y, aThis->iBrushColor);
}
ORDINAL(135, CFbsBitGc_Clear)

void CFbsBitGc_Plot(CFbsBitGc *aThis, const TPoint *aPoint)
{
	if (aThis->iPenStyle != ENullPen)
		Put(aThis, aPoint->iX, aPoint->iY, aThis->iPenColor);
}
ORDINAL(133, CFbsBitGc_Plot)

/* aSrc over aDst, channel by channel, by the mask value (255: the source). */
static TUint Blend(TUint aSrc, TUint aDst, TUint aMask)
{
	TUint out = 0xFF000000u;
	for (int shift = 0; shift < 24; shift += 8)
		out |= ((aSrc >> shift & 255) * aMask + (aDst >> shift & 255) * (255 - aMask) + 127) / 255 << shift;
	return out;
}

/*
 * Copies aSrc of aBitmap onto aDest, stretched by nearest pixel. The mask (tiled, in the source's
 * coordinates) blends by its grey value; a black pixel leaves the device as it is, or, with
 * aInvert, a white one does.
 */
static void Copy(CFbsBitGc *aGc, TRect aDest, const CFbsBitmap *aBitmap, TRect aSrc, const CFbsBitmap *aMask, TInt aInvert)
{
	if (aBitmap->iData == NULL || aSrc.iWidth <= 0 || aSrc.iHeight <= 0)
		return;
	TSize bs = aBitmap->iData->iSize, ds = Target(aGc)->iData->iSize;
	TSize ms = aMask != NULL && aMask->iData != NULL ? aMask->iData->iSize : (TSize){ 0, 0 };
	for (TInt y = Max(aDest.iY, 0); y < Min(aDest.iY + aDest.iHeight, ds.iHeight); y++)
		for (TInt x = Max(aDest.iX, 0); x < Min(aDest.iX + aDest.iWidth, ds.iWidth); x++)
		{
			TInt sx = aSrc.iX + (TInt)((int64_t)(x - aDest.iX) * aSrc.iWidth / aDest.iWidth);
			TInt sy = aSrc.iY + (TInt)((int64_t)(y - aDest.iY) * aSrc.iHeight / aDest.iHeight);
			if (sx < 0 || sy < 0 || sx >= bs.iWidth || sy >= bs.iHeight)
				continue;
			TUint c = standin_bitmap_get(aBitmap, sx, sy), m = 255;
			if (ms.iWidth > 0 && ms.iHeight > 0)
			{
				m = standin_bitmap_get(aMask, sx % ms.iWidth, sy % ms.iHeight) & 255;
				if (aInvert)
					m = 255 - m;
			}
			if (m > 0)
				Put(aGc, x, y, m < 255 ? Blend(c, standin_bitmap_get(Target(aGc), x, y), m) : c);
		}
}

void CFbsBitGc_BitBlt(CFbsBitGc *aThis, const TPoint *aPoint, const CFbsBitmap *aBitmap)
{
	TSize s = aBitmap->iData != NULL ? aBitmap->iData->iSize : (TSize){ 0, 0 };
	TRect dest = { aPoint->iX, aPoint->iY, s.iWidth, s.iHeight }, src = { 0, 0, s.iWidth, s.iHeight };
	Copy(aThis, dest, aBitmap, src, NULL, 0);
}
ORDINAL(137, CFbsBitGc_BitBlt)

void CFbsBitGc_BitBltRect(CFbsBitGc *aThis, const TPoint *aPoint, const CFbsBitmap *aBitmap, const TRect *aSrc)
{
	TRect dest = { aPoint->iX, aPoint->iY, aSrc->iWidth, aSrc->iHeight };
	Copy(aThis, dest, aBitmap, *aSrc, NULL, 0);
}
ORDINAL(138, CFbsBitGc_BitBltRect)

void CFbsBitGc_BitBltMasked(CFbsBitGc *aThis, const TPoint *aPoint, const CFbsBitmap *aBitmap, const TRect *aSrc, const CFbsBitmap *aMask, TInt aInvertMask)
{
	TRect dest = { aPoint->iX, aPoint->iY, aSrc->iWidth, aSrc->iHeight };
	Copy(aThis, dest, aBitmap, *aSrc, aMask, aInvertMask);
}
ORDINAL(92, CFbsBitGc_BitBltMasked)

void CFbsBitGc_DrawBitmap(CFbsBitGc *aThis, const TRect *aDest, const CFbsBitmap *aBitmap, const TRect *aSrc)
{
	Copy(aThis, *aDest, aBitmap, *aSrc, NULL, 0);
}
ORDINAL(78, CFbsBitGc_DrawBitmap)

void CFbsBitGc_DrawBitmapMasked(CFbsBitGc *aThis, const TRect *aDest, const CFbsBitmap *aBitmap, const TRect *aSrc, const CFbsBitmap *aMask, TInt aInvertMask)
{
	Copy(aThis, *aDest, aBitmap, *aSrc, aMask, aInvertMask);
}
ORDINAL(246, CFbsBitGc_DrawBitmapMasked)

/* CFbsBitGc: settings */

void CFbsBitGc_SetPenColor(CFbsBitGc *aThis, const TRgb *aColor)
{
	aThis->iPenColor = aColor->iValue;
	standin_logf("bitgdi", "CFbsBitGc::SetPenColor %p #%08X", aThis, aColor->iValue);
}
ORDINAL(90, CFbsBitGc_SetPenColor)

void CFbsBitGc_SetPenStyle(CFbsBitGc *aThis, TInt aStyle)
{
	aThis->iPenStyle = aStyle;
	standin_logf("bitgdi", "CFbsBitGc::SetPenStyle %p %d", aThis, aStyle);
}
ORDINAL(91, CFbsBitGc_SetPenStyle)

void CFbsBitGc_SetPenSize(CFbsBitGc *aThis, const TSize *aSize)
{
	aThis->iPenSize = *aSize;
	standin_logf("bitgdi", "CFbsBitGc::SetPenSize %p (%d,%d)", aThis, aSize->iWidth, aSize->iHeight);
}
ORDINAL(82, CFbsBitGc_SetPenSize)

void CFbsBitGc_SetBrushColor(CFbsBitGc *aThis, const TRgb *aColor)
{
	aThis->iBrushColor = aColor->iValue;
	standin_logf("bitgdi", "CFbsBitGc::SetBrushColor %p #%08X", aThis, aColor->iValue);
}
ORDINAL(99, CFbsBitGc_SetBrushColor)

void CFbsBitGc_SetBrushStyle(CFbsBitGc *aThis, TInt aStyle)
{
	aThis->iBrushStyle = aStyle;
	standin_logf("bitgdi", "CFbsBitGc::SetBrushStyle %p %d", aThis, aStyle);
}
ORDINAL(100, CFbsBitGc_SetBrushStyle)

/* The pattern's pixels are shared, so the caller's bitmap may go before the context. */
void CFbsBitGc_UseBrushPattern(CFbsBitGc *aThis, const CFbsBitmap *aBitmap)
{
	Release(aThis->iPattern);
	aThis->iPattern = Duplicate(aBitmap);
	standin_logf("bitgdi", "CFbsBitGc::UseBrushPattern %p %p", aThis, aBitmap);
}
ORDINAL(107, CFbsBitGc_UseBrushPattern)

void CFbsBitGc_DiscardBrushPattern(CFbsBitGc *aThis)
{
	Release(aThis->iPattern);
	aThis->iPattern = NULL;
	standin_logf("bitgdi", "CFbsBitGc::DiscardBrushPattern %p", aThis);
}
ORDINAL(120, CFbsBitGc_DiscardBrushPattern)

void CFbsBitGc_UseFont(CFbsBitGc *aThis, const void *aFont)
{
	aThis->iFont = aFont;
	standin_logf("bitgdi", "CFbsBitGc::UseFont %p %p", aThis, aFont);
}
ORDINAL(146, CFbsBitGc_UseFont)

void CFbsBitGc_SetUnderlineStyle(CFbsBitGc *aThis, TInt aStyle)
{
	standin_logf("bitgdi", "CFbsBitGc::SetUnderlineStyle %p %d", aThis, aStyle);
}
ORDINAL(116, CFbsBitGc_SetUnderlineStyle)

void CFbsBitGc_SetStrikethroughStyle(CFbsBitGc *aThis, TInt aStyle)
{
	standin_logf("bitgdi", "CFbsBitGc::SetStrikethroughStyle %p %d", aThis, aStyle);
}
ORDINAL(127, CFbsBitGc_SetStrikethroughStyle)

/* The region is used, not copied: the caller keeps it while it is set. */
void CFbsBitGc_SetClippingRegion(CFbsBitGc *aThis, const RRegion *aRegion)
{
	aThis->iClip = aRegion;
	standin_logf("bitgdi", "CFbsBitGc::SetClippingRegion %p %p", aThis, aRegion);
}
ORDINAL(266, CFbsBitGc_SetClippingRegion)

void CFbsBitGc_CancelClippingRegion(CFbsBitGc *aThis)
{
	aThis->iClip = NULL;
	standin_logf("bitgdi", "CFbsBitGc::CancelClippingRegion %p", aThis);
}
ORDINAL(123, CFbsBitGc_CancelClippingRegion)

/* No clipping rectangle is ever set: nothing to cancel. */
void CFbsBitGc_CancelClippingRect(CFbsBitGc *aThis)
{
	standin_logf("bitgdi", "CFbsBitGc::CancelClippingRect %p", aThis);
}
ORDINAL(117, CFbsBitGc_CancelClippingRect)

/* CFbsBitGc: recorded calls */

void CFbsBitGc_DrawLine(CFbsBitGc *aThis, const TPoint *aP1, const TPoint *aP2)
{
	standin_logf("bitgdi", "CFbsBitGc::DrawLine %p (%d,%d) (%d,%d)", aThis, aP1->iX, aP1->iY, aP2->iX, aP2->iY);
}
ORDINAL(150, CFbsBitGc_DrawLine)

void CFbsBitGc_DrawEllipse(CFbsBitGc *aThis, const TRect *aRect)
{
	standin_logf("bitgdi", "CFbsBitGc::DrawEllipse %p (%d,%d,%d,%d)", aThis, aRect->iX, aRect->iY, aRect->iWidth, aRect->iHeight);
}
ORDINAL(85, CFbsBitGc_DrawEllipse)

/* "(x,y) (x,y) ..."; release with free(). */
static char *Points(const TPoint *aPoints, TInt aCount)
{
	char *text = malloc((size_t)Max(aCount, 0) * 26 + 1), *p = text;
	*p = '\0';
	for (TInt i = 0; i < aCount; i++)
		p += sprintf(p, i > 0 ? " (%d,%d)" : "(%d,%d)", aPoints[i].iX, aPoints[i].iY);
	return text;
}

TInt CFbsBitGc_DrawPolygon(CFbsBitGc *aThis, const TPoint *aPoints, TInt aCount, TInt aFillRule)
{
	char *points = Points(aPoints, aCount);
	standin_logf("bitgdi", "CFbsBitGc::DrawPolygon %p %s %d", aThis, points, aFillRule);
	free(points);
	return KErrNone;
}
ORDINAL(86, CFbsBitGc_DrawPolygon)

TInt CFbsBitGc_DrawPolyline(CFbsBitGc *aThis, const TPoint *aPoints, TInt aCount)
{
	char *points = Points(aPoints, aCount);
	standin_logf("bitgdi", "CFbsBitGc::DrawPolyline %p %s", aThis, points);
	free(points);
	return KErrNone;
}
ORDINAL(94, CFbsBitGc_DrawPolyline)

void CFbsBitGc_DrawText(CFbsBitGc *aThis, const TDesC16 *aText, const TPoint *aPoint)
{
	char *text = standin_utf8(aText);
	standin_logf("bitgdi", "CFbsBitGc::DrawText %p \"%s\" (%d,%d)", aThis, text, aPoint->iX, aPoint->iY);
	free(text);
}
ORDINAL(156, CFbsBitGc_DrawText)
