/*
 * Stand-in for Symbian's fbscli.dll: CFbsBitmap::Save, which writes BMP here, and the BMP reader
 * that the image decoder (imageconversion.dll) uses.
 */
#include "bmp.h"
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>

static TUint Get32(const uint8_t *p)
{
	return p[0] | p[1] << 8 | p[2] << 16 | (TUint)p[3] << 24;
}

static void Put32(uint8_t *p, TUint v)
{
	p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24;
}

TInt standin_bmp_parse(const uint8_t *aData, size_t aLength, TBmpInfo *aInfo)
{
	if (aLength < 54 || aData[0] != 'B' || aData[1] != 'M')
		return KErrCorrupt;
	TUint offset = Get32(aData + 10);
	TInt width = Get32(aData + 18), height = Get32(aData + 22), bits = aData[28] | aData[29] << 8;
	if (Get32(aData + 14) < 40 || width <= 0 || height == 0 || height == INT32_MIN)
		return KErrCorrupt;
	if ((bits != 24 && bits != 32) || Get32(aData + 30) != 0)
		return KErrNotSupported;
	uint64_t stride = ((uint64_t)width * bits / 8 + 3) & ~3u, rows = height < 0 ? -height : height;
	aInfo->iSize.iWidth = width;
	aInfo->iSize.iHeight = rows;
	aInfo->iBits = bits;
	aInfo->iStride = stride;
	aInfo->iTopDown = height < 0;
	aInfo->iPixels = aData + offset;
	return offset > aLength || stride > aLength || stride * rows > aLength - offset ? KErrUnderflow : KErrNone;
}

TUint standin_bmp_pixel(const TBmpInfo *aInfo, TInt aX, TInt aY)
{
	TInt row = aInfo->iTopDown ? aY : aInfo->iSize.iHeight - 1 - aY;
	const uint8_t *p = aInfo->iPixels + row * aInfo->iStride + aX * (aInfo->iBits / 8);
	return (aInfo->iBits == 32 ? (TUint)p[3] << 24 : 0xFF000000u) | p[2] << 16 | p[1] << 8 | p[0];
}

TInt standin_bmp_write(const CFbsBitmap *aBitmap, const char *aPath)
{
	const BitmapData *d = aBitmap->iData;
	if (d == NULL)
		return KErrGeneral;
	TInt w = d->iSize.iWidth, h = d->iSize.iHeight;
	TInt bytes = d->iMode == EColor16MA || d->iMode == EColor16MAP ? 4 : 3;
	TInt stride = (w * bytes + 3) & ~3, size = 54 + stride * h;
	uint8_t *file = calloc(1, size);
	if (file == NULL)
		return KErrNoMemory;
	file[0] = 'B';
	file[1] = 'M';
	Put32(file + 2, size);
	Put32(file + 10, 54);
	Put32(file + 14, 40);
	Put32(file + 18, w);
	Put32(file + 22, h);
	file[26] = 1;
	file[28] = bytes * 8;
	Put32(file + 34, stride * h);
	for (TInt y = 0; y < h; y++)
		for (TInt x = 0; x < w; x++)
		{
			uint8_t *p = file + 54 + (h - 1 - y) * stride + x * bytes;
			TUint argb = standin_bitmap_get(aBitmap, x, y);
			p[0] = argb; p[1] = argb >> 8; p[2] = argb >> 16;
			if (bytes == 4)
				p[3] = argb >> 24;
		}
	FILE *f = fopen(aPath, "wb");
	TInt err = f == NULL ? (errno == ENOENT || errno == ENOTDIR ? KErrPathNotFound :
		errno == EACCES ? KErrAccessDenied : KErrGeneral) : KErrNone;
	if (f != NULL)
	{
		size_t written = fwrite(file, 1, size, f);
		if (fclose(f) != 0 || written != (size_t)size)
			err = KErrGeneral;
	}
	free(file);
	return err;
}

TInt CFbsBitmap_Save(const CFbsBitmap *aThis, const TDesC16 *aFileName)
{
	char *path = standin_utf8(aFileName);
	TInt err = standin_bmp_write(aThis, path);
	free(path);
	return err;
}
ORDINAL(24, CFbsBitmap_Save)
