/*
 * Stand-in for Symbian's euser.dll: RRegion, a set of rectangles that never overlap. Each
 * operation is done on the rectangles for real; an empty rectangle adds nothing.
 */
#include "symbian.h"
#include <stdlib.h>

static int IsEmpty(const TRect *aRect)
{
	return aRect->iWidth <= 0 || aRect->iHeight <= 0;
}

static TRect Edges(TInt aLeft, TInt aTop, TInt aRight, TInt aBottom)
{
	TRect r = { aLeft, aTop, aRight - aLeft, aBottom - aTop };
	return r;
}

static TRect Intersection(const TRect *a, const TRect *b)
{
	TInt l = a->iX > b->iX ? a->iX : b->iX, t = a->iY > b->iY ? a->iY : b->iY;
	TInt r = a->iX + a->iWidth < b->iX + b->iWidth ? a->iX + a->iWidth : b->iX + b->iWidth;
	TInt btm = a->iY + a->iHeight < b->iY + b->iHeight ? a->iY + a->iHeight : b->iY + b->iHeight;
	return Edges(l, t, r, btm);
}

/* Appends a non-empty rectangle, growing by the granularity; on no memory the region is left
 * empty with its error set. */
static void Append(RRegion *aRegion, TRect aRect)
{
	if (IsEmpty(&aRect) || aRegion->iError)
		return;
	if (aRegion->iCount == aRegion->iAllocated)
	{
		TInt more = aRegion->iAllocated + (aRegion->iGranularity > 0 ? aRegion->iGranularity : 5);
		TRect *rects = realloc(aRegion->iRects, more * sizeof(TRect));
		if (rects == NULL)
		{
			aRegion->iError = 1;
			aRegion->iCount = 0;
			return;
		}
		aRegion->iRects = rects;
		aRegion->iAllocated = more;
	}
	aRegion->iRects[aRegion->iCount++] = aRect;
}

/* Takes aCut out of every rectangle: what is left of each is at most four pieces (the bands
 * above and below the cut, and beside it). What was taken goes to aTaken if given. */
static void Subtract(RRegion *aRegion, const TRect *aCut, RRegion *aTaken)
{
	RRegion out = { 0, 0, aRegion->iGranularity, aRegion->iError, NULL };
	TInt cl = aCut->iX, ct = aCut->iY, cr = cl + aCut->iWidth, cb = ct + aCut->iHeight;
	for (TInt i = 0; i < aRegion->iCount; i++)
	{
		const TRect *a = &aRegion->iRects[i];
		TRect in = Intersection(a, aCut);
		if (IsEmpty(&in))
		{
			Append(&out, *a);
			continue;
		}
		TInt al = a->iX, at = a->iY, ar = al + a->iWidth, ab = at + a->iHeight;
		Append(&out, Edges(al, at, ar, ct));
		Append(&out, Edges(al, cb, ar, ab));
		Append(&out, Edges(al, in.iY, cl, in.iY + in.iHeight));
		Append(&out, Edges(cr, in.iY, ar, in.iY + in.iHeight));
		if (aTaken != NULL)
			Append(aTaken, in);
	}
	free(aRegion->iRects);
	*aRegion = out;
}

void RRegion_ctor(RRegion *aThis)
{
	RRegion empty = { 0, 0, 5, 0, NULL };
	*aThis = empty;
}
ORDINAL(1146, RRegion_ctor)

void RRegion_AddRect(RRegion *aThis, const TRect *aRect);

void RRegion_ctorRect(RRegion *aThis, const TRect *aRect, TInt aGranularity)
{
	RRegion empty = { 0, 0, aGranularity, 0, NULL };
	*aThis = empty;
	RRegion_AddRect(aThis, aRect);
}
ORDINAL(1147, RRegion_ctorRect)

void RRegion_Close(RRegion *aThis)
{
	free(aThis->iRects);
	aThis->iRects = NULL;
	aThis->iCount = aThis->iAllocated = 0;
}
ORDINAL(1139, RRegion_Close)

void RRegion_Clear(RRegion *aThis)
{
	RRegion_Close(aThis);
	aThis->iError = 0;
}
ORDINAL(1184, RRegion_Clear)

/* Adds the parts of the rectangle that the region does not cover yet. */
void RRegion_AddRect(RRegion *aThis, const TRect *aRect)
{
	RRegion add = { 0, 0, 5, 0, NULL };
	Append(&add, *aRect);
	for (TInt i = 0; i < aThis->iCount && add.iCount > 0; i++)
		Subtract(&add, &aThis->iRects[i], NULL);
	for (TInt i = 0; i < add.iCount; i++)
		Append(aThis, add.iRects[i]);
	free(add.iRects);
}
ORDINAL(1188, RRegion_AddRect)

void RRegion_SubRect(RRegion *aThis, const TRect *aRect, RRegion *aSubtractedRegion)
{
	Subtract(aThis, aRect, aSubtractedRegion);
}
ORDINAL(1189, RRegion_SubRect)

void RRegion_Copy(RRegion *aThis, const RRegion *aRegion)
{
	if (aThis == aRegion)
		return;
	aThis->iCount = 0;
	aThis->iError = aRegion->iError;
	for (TInt i = 0; i < aRegion->iCount; i++)
		Append(aThis, aRegion->iRects[i]);
}
ORDINAL(1180, RRegion_Copy)

void RRegion_Union(RRegion *aThis, const RRegion *aRegion)
{
	if (aThis == aRegion)
		return;
	for (TInt i = 0; i < aRegion->iCount; i++)
		RRegion_AddRect(aThis, &aRegion->iRects[i]);
}
ORDINAL(1185, RRegion_Union)

/* Both sets are disjoint, so their pieces in common are too. */
void RRegion_Intersect(RRegion *aThis, const RRegion *aRegion)
{
	RRegion out = { 0, 0, aThis->iGranularity, aThis->iError || aRegion->iError, NULL };
	for (TInt i = 0; i < aThis->iCount; i++)
		for (TInt j = 0; j < aRegion->iCount; j++)
			Append(&out, Intersection(&aThis->iRects[i], &aRegion->iRects[j]));
	free(aThis->iRects);
	*aThis = out;
}
ORDINAL(1191, RRegion_Intersect)

void RRegion_SubRegion(RRegion *aThis, const RRegion *aRegion, RRegion *aSubtractedRegion)
{
	if (aThis == aRegion)
	{
		RRegion_Clear(aThis);
		return;
	}
	for (TInt i = 0; i < aRegion->iCount; i++)
		Subtract(aThis, &aRegion->iRects[i], aSubtractedRegion);
}
ORDINAL(1192, RRegion_SubRegion)

void RRegion_ClipRect(RRegion *aThis, const TRect *aRect)
{
	TInt n = 0;
	for (TInt i = 0; i < aThis->iCount; i++)
	{
		TRect r = Intersection(&aThis->iRects[i], aRect);
		if (!IsEmpty(&r))
			aThis->iRects[n++] = r;
	}
	aThis->iCount = n;
}
ORDINAL(1190, RRegion_ClipRect)

void RRegion_Offset(RRegion *aThis, TInt aDx, TInt aDy)
{
	for (TInt i = 0; i < aThis->iCount; i++)
	{
		aThis->iRects[i].iX += aDx;
		aThis->iRects[i].iY += aDy;
	}
}
ORDINAL(1187, RRegion_Offset)

TRect RRegion_BoundingRect(const RRegion *aThis)
{
	if (aThis->iCount == 0)
		return Edges(0, 0, 0, 0);
	TRect b = aThis->iRects[0];
	TInt l = b.iX, t = b.iY, r = b.iX + b.iWidth, btm = b.iY + b.iHeight;
	for (TInt i = 1; i < aThis->iCount; i++)
	{
		const TRect *a = &aThis->iRects[i];
		l = a->iX < l ? a->iX : l;
		t = a->iY < t ? a->iY : t;
		r = a->iX + a->iWidth > r ? a->iX + a->iWidth : r;
		btm = a->iY + a->iHeight > btm ? a->iY + a->iHeight : btm;
	}
	return Edges(l, t, r, btm);
}
ORDINAL(1829, RRegion_BoundingRect)

TInt RRegion_IsEmpty(const RRegion *aThis)
{
	return aThis->iCount == 0 && !aThis->iError;
}
ORDINAL(1831, RRegion_IsEmpty)

TInt RRegion_Contains(const RRegion *aThis, const TPoint *aPoint)
{
	return standin_region_contains(aThis, aPoint->iX, aPoint->iY);
}
ORDINAL(1832, RRegion_Contains)

const TRect *RRegion_Index(const RRegion *aThis, TInt aIndex)
{
	return &aThis->iRects[aIndex];
}
ORDINAL(1833, RRegion_Index)
