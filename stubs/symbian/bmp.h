/*
 * Stand-in for Symbian's fbscli.dll and imageconversion.dll: the BMP reader and writer that
 * fbscli exports (fbscli_save.c) for CFbsBitmap::Save and the image decoder and encoder.
 */
#ifndef SYMBIAN_STANDIN_BMP_H
#define SYMBIAN_STANDIN_BMP_H

#include "symbian.h"

/* An uncompressed 24- or 32-bit BMP in memory: its size, bits per pixel and first stored row. */
typedef struct TBmpInfo
{
	TSize iSize;
	TInt iBits;
	TInt iStride;
	TInt iTopDown;
	const uint8_t *iPixels;
} TBmpInfo;

/* Reads the headers: KErrCorrupt for what is no BMP, KErrNotSupported for other kinds,
 * KErrUnderflow (aInfo filled) when the data ends before the last row of pixels. */
TInt standin_bmp_parse(const uint8_t *aData, size_t aLength, TBmpInfo *aInfo);
/* The pixel at (x,y), top row first, as 0xAARRGGBB; alpha 0xFF in a 24-bit image. */
TUint standin_bmp_pixel(const TBmpInfo *aInfo, TInt aX, TInt aY);
/* Writes the bitmap's pixels to the file: 32-bit with alpha for the alpha modes, else 24-bit. */
TInt standin_bmp_write(const CFbsBitmap *aBitmap, const char *aPath);

#endif
