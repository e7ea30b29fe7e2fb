/*
 * Stand-in for Symbian's fbscli.dll: the font and bitmap server session and CFbsBitmap. Bitmaps
 * keep their pixels in this process; a handle names the pixels for Duplicate.
 */
#include "symbian.h"
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

static pthread_mutex_t bitmapLock = PTHREAD_MUTEX_INITIALIZER;
static BitmapData **bitmaps;
static TInt bitmapCount, bitmapCapacity, nextHandle = 1;

static void ReleaseData(BitmapData *aData)
{
	if (aData == NULL)
		return;
	pthread_mutex_lock(&bitmapLock);
	int last = --aData->iRefs == 0;
	if (last)
		for (TInt i = 0; i < bitmapCount; i++)
			if (bitmaps[i] == aData)
			{
				bitmaps[i] = bitmaps[--bitmapCount];
				break;
			}
	pthread_mutex_unlock(&bitmapLock);
	if (last)
	{
		User_Free(aData->iPixels);
		free(aData);
	}
}

static void BitmapDestroy(void *aSelf)
{
	ReleaseData(((CFbsBitmap *)aSelf)->iData);
	User_Free(aSelf);
}

TInt RFbsSession_Connect(void)
{
	standin_logf("fbscli", "RFbsSession::Connect");
	return KErrNone;
}
ORDINAL(41, RFbsSession_Connect)

void RFbsSession_Disconnect(void)
{
	standin_logf("fbscli", "RFbsSession::Disconnect");
}
ORDINAL(36, RFbsSession_Disconnect)

void CFbsBitmap_ctor(CFbsBitmap *aThis)
{
	aThis->iBase.destroy = BitmapDestroy;
	aThis->iData = NULL;
}
ORDINAL(31, CFbsBitmap_ctor)

TInt standin_scanline_length(TInt aWidth, TInt aMode)
{
	switch (aMode)
	{
	case EGray2: return (aWidth + 31) / 32 * 4;
	case EGray4: return (aWidth + 15) / 16 * 4;
	case EGray16: return (aWidth + 7) / 8 * 4;
	case EGray256: return (aWidth + 3) / 4 * 4;
	case EColor4K:
	case EColor64K: return (aWidth + 1) / 2 * 4;
	case EColor16M: return (aWidth * 3 + 3) / 4 * 4;
	case EColor16MU:
	case EColor16MA:
	case EColor16MAP: return aWidth * 4;
	default: return -1;
	}
}

TInt standin_bitmap_create(CFbsBitmap *aBitmap, TSize aSize, TInt aMode)
{
	if (aSize.iWidth < 0 || aSize.iHeight < 0)
		return KErrArgument;
	/* A bitmap that its 32-bit sizes cannot hold: no memory for it. */
	if (aSize.iWidth > INT32_MAX / 4 - 8)
		return KErrNoMemory;
	TInt stride = standin_scanline_length(aSize.iWidth, aMode);
	if (stride < 0)
		return aMode == EColor16 || aMode == EColor256 ? KErrNotSupported : KErrArgument;
	if ((int64_t)stride * aSize.iHeight > INT32_MAX)
		return KErrNoMemory;
	BitmapData *data = calloc(1, sizeof(BitmapData));
	data->iPixels = User_AllocZ(stride * aSize.iHeight);
	if (data->iPixels == NULL)
	{
		free(data);
		return KErrNoMemory;
	}
	data->iRefs = 1;
	data->iSize = aSize;
	data->iMode = aMode;
	data->iStride = stride;
	pthread_mutex_lock(&bitmapLock);
	data->iHandle = nextHandle++;
	if (bitmapCount == bitmapCapacity)
	{
		bitmapCapacity = bitmapCapacity ? bitmapCapacity * 2 : 16;
		bitmaps = realloc(bitmaps, sizeof(BitmapData *) * bitmapCapacity);
	}
	bitmaps[bitmapCount++] = data;
	pthread_mutex_unlock(&bitmapLock);
	ReleaseData(aBitmap->iData);
	aBitmap->iData = data;
	return KErrNone;
}

TInt CFbsBitmap_Create(CFbsBitmap *aThis, const TSize *aSize, TInt aMode)
{
	return standin_bitmap_create(aThis, *aSize, aMode);
}
ORDINAL(26, CFbsBitmap_Create)

TSize CFbsBitmap_SizeInPixels(const CFbsBitmap *aThis)
{
	TSize none = { 0, 0 };
	return aThis->iData != NULL ? aThis->iData->iSize : none;
}
ORDINAL(117, CFbsBitmap_SizeInPixels)

TInt CFbsBitmap_DisplayMode(const CFbsBitmap *aThis)
{
	return aThis->iData != NULL ? aThis->iData->iMode : ENone;
}
ORDINAL(109, CFbsBitmap_DisplayMode)

TUint *CFbsBitmap_DataAddress(const CFbsBitmap *aThis)
{
	return aThis->iData != NULL ? (TUint *)aThis->iData->iPixels : NULL;
}
ORDINAL(108, CFbsBitmap_DataAddress)

TInt CFbsBitmap_DataStride(const CFbsBitmap *aThis)
{
	return aThis->iData != NULL ? aThis->iData->iStride : 0;
}
ORDINAL(225, CFbsBitmap_DataStride)

TInt CFbsBitmap_Handle(const CFbsBitmap *aThis)
{
	return aThis->iData != NULL ? aThis->iData->iHandle : 0;
}
ORDINAL(130, CFbsBitmap_Handle)

TInt CFbsBitmap_Duplicate(CFbsBitmap *aThis, TInt aHandle)
{
	BitmapData *found = NULL;
	pthread_mutex_lock(&bitmapLock);
	for (TInt i = 0; i < bitmapCount && found == NULL; i++)
		if (bitmaps[i]->iHandle == aHandle)
			found = bitmaps[i];
	if (found != NULL)
		found->iRefs++;
	pthread_mutex_unlock(&bitmapLock);
	if (found == NULL)
		return KErrBadHandle;
	ReleaseData(aThis->iData);
	aThis->iData = found;
	return KErrNone;
}
ORDINAL(30, CFbsBitmap_Duplicate)

static TUint Grey(TUint v)
{
	return 0xFF000000u | v << 16 | v << 8 | v;
}

TUint standin_bitmap_get(const CFbsBitmap *aBitmap, TInt aX, TInt aY)
{
	const BitmapData *d = aBitmap->iData;
	if (d == NULL || aX < 0 || aY < 0 || aX >= d->iSize.iWidth || aY >= d->iSize.iHeight)
		return 0xFF000000u;
	const uint8_t *line = d->iPixels + aY * d->iStride;
	switch (d->iMode)
	{
	case EGray2: return Grey((line[aX / 8] >> (aX % 8) & 1) * 255);
	case EGray4: return Grey((line[aX / 4] >> (aX % 4 * 2) & 3) * 85);
	case EGray16: return Grey((line[aX / 2] >> (aX % 2 * 4) & 15) * 17);
	case EGray256: return Grey(line[aX]);
	case EColor4K:
	{
		TUint v = ((const uint16_t *)line)[aX];
		return 0xFF000000u | ((v >> 8 & 15) * 17) << 16 | ((v >> 4 & 15) * 17) << 8 | (v & 15) * 17;
	}
	case EColor64K:
	{
		TUint v = ((const uint16_t *)line)[aX];
		TUint r = v >> 11 & 31, g = v >> 5 & 63, b = v & 31;
		return 0xFF000000u | (r << 3 | r >> 2) << 16 | (g << 2 | g >> 4) << 8 | (b << 3 | b >> 2);
	}
	case EColor16M:
		return 0xFF000000u | (TUint)line[aX * 3 + 2] << 16 | (TUint)line[aX * 3 + 1] << 8 | line[aX * 3];
	case EColor16MU: return 0xFF000000u | ((const TUint *)line)[aX];
	default: return ((const TUint *)line)[aX];
	}
}

void standin_bitmap_set(CFbsBitmap *aBitmap, TInt aX, TInt aY, TUint aArgb)
{
	BitmapData *d = aBitmap->iData;
	if (d == NULL || aX < 0 || aY < 0 || aX >= d->iSize.iWidth || aY >= d->iSize.iHeight)
		return;
	uint8_t *line = d->iPixels + aY * d->iStride;
	TUint r = aArgb >> 16 & 255, g = aArgb >> 8 & 255, b = aArgb & 255;
	TUint grey = (r * 2 + g * 5 + b) / 8;
	switch (d->iMode)
	{
	case EGray2:
		line[aX / 8] = (line[aX / 8] & ~(1 << (aX % 8))) | (grey >= 128) << (aX % 8);
		break;
	case EGray4:
		line[aX / 4] = (line[aX / 4] & ~(3 << (aX % 4 * 2))) | (grey >> 6) << (aX % 4 * 2);
		break;
	case EGray16:
		line[aX / 2] = (line[aX / 2] & ~(15 << (aX % 2 * 4))) | (grey >> 4) << (aX % 2 * 4);
		break;
	case EGray256: line[aX] = grey; break;
	case EColor4K: ((uint16_t *)line)[aX] = (r >> 4) << 8 | (g >> 4) << 4 | b >> 4; break;
	case EColor64K: ((uint16_t *)line)[aX] = (r >> 3) << 11 | (g >> 2) << 5 | b >> 3; break;
	case EColor16M: line[aX * 3] = b; line[aX * 3 + 1] = g; line[aX * 3 + 2] = r; break;
	case EColor16MU: ((TUint *)line)[aX] = 0xFF000000u | (aArgb & 0xFFFFFF); break;
	default: ((TUint *)line)[aX] = aArgb; break;
	}
}

void CFbsBitmap_GetPixel(const CFbsBitmap *aThis, TRgb *aColor, const TPoint *aPixel)
{
	aColor->iValue = standin_bitmap_get(aThis, aPixel->iX, aPixel->iY);
}
ORDINAL(132, CFbsBitmap_GetPixel)
