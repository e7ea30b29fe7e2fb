/*
 * Stand-in for Symbian's egul.dll: ColorUtils' gradient bitmap.
 */
#include "ws.h"

enum { EBitmapOrientationVertical, EBitmapOrientationHorizontal };

static TUint Channel(TUint aStart, TUint aEnd, TInt aShift, TInt aStep, TInt aSteps)
{
	TInt s = aStart >> aShift & 255, e = aEnd >> aShift & 255;
	return (TUint)(s + (e - s) * aStep / (aSteps > 1 ? aSteps - 1 : 1)) << aShift;
}

/* Makes the bitmap a strip aBreadth across and one pixel for each step of colour along the
 * orientation (top to bottom when vertical), from the start colour to the end colour, in
 * 16MU colour. Leaves (does nothing) when the bitmap cannot be made. */
void CreateGradientBitmapL(CFbsBitmap *aBitmap, const RWsSession *aWs, TInt aBreadth, TInt aOrientation, TRgb aStart, TRgb aEnd)
{
	TInt steps = 1;
	for (TInt shift = 0; shift < 32; shift += 8)
	{
		TInt d = (TInt)(aStart.iValue >> shift & 255) - (TInt)(aEnd.iValue >> shift & 255);
		if ((d < 0 ? -d : d) + 1 > steps)
			steps = (d < 0 ? -d : d) + 1;
	}
	int vertical = aOrientation == EBitmapOrientationVertical;
	TSize size = { vertical ? aBreadth : steps, vertical ? steps : aBreadth };
	if (standin_bitmap_create(aBitmap, size, EColor16MU) != KErrNone)
		return;
	for (TInt i = 0; i < steps; i++)
	{
		TUint c = 0;
		for (TInt shift = 0; shift < 32; shift += 8)
			c |= Channel(aStart.iValue, aEnd.iValue, shift, i, steps);
		for (TInt j = 0; j < aBreadth; j++)
			standin_bitmap_set(aBitmap, vertical ? j : i, vertical ? i : j, c);
	}
}
ORDINAL(21, CreateGradientBitmapL)
