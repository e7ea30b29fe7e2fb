/*
 * Stand-in for the library's native helper (nativehelper.dll): the transparency mask that
 * Bitmap.BuildTransparentMask asks for.
 */
#include "symbian.h"

/*
 * Fills the mask aCopy, the original's size: 0 where aOriginal's pixel has aColor to the
 * precision of aMode (the original's display mode), 255 elsewhere.
 */
void MakeDirectL(const CFbsBitmap *aOriginal, const TRgb *aColor, CFbsBitmap *aCopy, TInt aMode)
{
	/* The colour as a pixel of that mode holds it. */
	TUint cell = 0;
	BitmapData data = { .iSize = { 1, 1 }, .iMode = aMode, .iStride = 4, .iPixels = (uint8_t *)&cell };
	CFbsBitmap one = { { NULL }, &data };
	standin_bitmap_set(&one, 0, 0, aColor->iValue);
	TUint key = standin_bitmap_get(&one, 0, 0) & 0xFFFFFF;
	TSize size = aOriginal->iData->iSize;
	for (TInt y = 0; y < size.iHeight; y++)
		for (TInt x = 0; x < size.iWidth; x++)
			standin_bitmap_set(aCopy, x, y, (standin_bitmap_get(aOriginal, x, y) & 0xFFFFFF) == key ? 0xFF000000u : 0xFFFFFFFFu);
}
ORDINAL(78, MakeDirectL)
