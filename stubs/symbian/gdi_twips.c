/*
 * Stand-in for Symbian's gdi.dll: MGraphicsDeviceMap's conversions of points and rectangles
 * between twips and pixels, through the device's own factor: the screen's 10 twips a pixel, a
 * bitmap device's 15.
 */
#include "ws.h"

static TInt PerPixel(const void *aDevice)
{
	return aDevice == standin_screen_device() ? KScreenTwipsPerPixel : KBitmapTwipsPerPixel;
}

TRect MGraphicsDeviceMap_PixelsToTwipsRect(const void *aDevice, const TRect *aRect)
{
	TInt f = PerPixel(aDevice);
	return (TRect){ aRect->iX * f, aRect->iY * f, aRect->iWidth * f, aRect->iHeight * f };
}
ORDINAL(203, MGraphicsDeviceMap_PixelsToTwipsRect)

TPoint MGraphicsDeviceMap_PixelsToTwips(const void *aDevice, const TPoint *aPoint)
{
	TInt f = PerPixel(aDevice);
	return (TPoint){ aPoint->iX * f, aPoint->iY * f };
}
ORDINAL(204, MGraphicsDeviceMap_PixelsToTwips)

/* The corners are converted, so the size is what lies between them in pixels. */
TRect MGraphicsDeviceMap_TwipsToPixelsRect(const void *aDevice, const TRect *aRect)
{
	TInt f = PerPixel(aDevice);
	TInt x = standin_twips_to_pixels(aRect->iX, f), y = standin_twips_to_pixels(aRect->iY, f);
	return (TRect){ x, y, standin_twips_to_pixels(aRect->iX + aRect->iWidth, f) - x,
		standin_twips_to_pixels(aRect->iY + aRect->iHeight, f) - y };
}
ORDINAL(205, MGraphicsDeviceMap_TwipsToPixelsRect)

TPoint MGraphicsDeviceMap_TwipsToPixels(const void *aDevice, const TPoint *aPoint)
{
	TInt f = PerPixel(aDevice);
	return (TPoint){ standin_twips_to_pixels(aPoint->iX, f), standin_twips_to_pixels(aPoint->iY, f) };
}
ORDINAL(206, MGraphicsDeviceMap_TwipsToPixels)
