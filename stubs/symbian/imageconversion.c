/*
 * Stand-in for Symbian's imageconversion.dll: CImageDecoder, which reads uncompressed 24- and
 * 32-bit BMP from a file or from memory, and CImageEncoder, which writes "image/bmp".
 */
#include "bmp.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Laid out as the C# TFrameInfo (CImageDecoder.cs). */
typedef struct TFrameInfo
{
	TInt iFrameCoords[4]; /* top left and bottom right */
	TSize iFrameSizeInTwips;
	TInt iBitsPerPixel;
	TInt iPadding;
	int64_t iDelay;
	TUint iFlags;
	TSize iOverallSizeInPixels;
	TInt iFrameDisplayMode;
	TUint iBackgroundColor;
	TInt iFrameDataOffset;
	TInt iCurrentDataOffset;
	TInt iCurrentFrameState;
	TInt iReserved[3];
} TFrameInfo;
_Static_assert(offsetof(TFrameInfo, iFlags) == 40 && sizeof(TFrameInfo) == 88, "C# TFrameInfo");

enum { EColor = 0x01, ETransparencyPossible = 0x02, EAlphaChannel = 0x20 };
enum { EFrameInfoProcessingComplete = 3 };

typedef struct CImageDecoder
{
	uint8_t *iData;
	TBmpInfo iBmp;
	TInt iError; /* KErrUnderflow when the pixels are cut short: the decode finds it */
	TFrameInfo iFrame;
} CImageDecoder;

/* Takes the bytes (malloc'd) of a BMP, whole or cut short; NULL, the bytes released, for
 * anything else. */
static CImageDecoder *NewDecoder(uint8_t *aData, size_t aLength)
{
	TBmpInfo bmp;
	CImageDecoder *self = NULL;
	TInt err = aData != NULL ? standin_bmp_parse(aData, aLength, &bmp) : KErrNoMemory;
	if (err == KErrNone || err == KErrUnderflow)
		self = User_AllocZ(sizeof(CImageDecoder));
	if (self == NULL)
	{
		free(aData);
		return NULL;
	}
	self->iData = aData;
	self->iBmp = bmp;
	self->iError = err;
	TFrameInfo *f = &self->iFrame;
	f->iFrameCoords[2] = f->iOverallSizeInPixels.iWidth = bmp.iSize.iWidth;
	f->iFrameCoords[3] = f->iOverallSizeInPixels.iHeight = bmp.iSize.iHeight;
	f->iBitsPerPixel = bmp.iBits;
	f->iFlags = bmp.iBits == 32 ? EColor | ETransparencyPossible | EAlphaChannel : EColor;
	f->iFrameDisplayMode = bmp.iBits == 32 ? EColor16MU : EColor16M;
	f->iFrameDataOffset = bmp.iPixels - aData;
	f->iCurrentFrameState = EFrameInfoProcessingComplete;
	return self;
}

CImageDecoder *CImageDecoder_FileNewL(const void *aFs, const TDesC16 *aFileName, TInt aOptions,
	TInt aImageType, TInt aImageSubType, TInt aDecoderUid)
{
	char *path = standin_utf8(aFileName);
	FILE *f = fopen(path, "rb");
	free(path);
	if (f == NULL)
		return NULL;
	uint8_t *data = NULL;
	long length = fseek(f, 0, SEEK_END) == 0 ? ftell(f) : -1;
	rewind(f);
	if (length > 0 && (data = malloc(length)) != NULL && fread(data, 1, length, f) != (size_t)length)
		length = 0;
	fclose(f);
	return NewDecoder(data, length > 0 ? length : 0);
}
ORDINAL(36, CImageDecoder_FileNewL)

CImageDecoder *CImageDecoder_DataNewL(const void *aFs, const TDesC8 *aSourceData, TInt aOptions,
	TInt aImageType, TInt aImageSubType, TInt aDecoderUid)
{
	TInt length = DES_LENGTH(aSourceData);
	uint8_t *data = malloc(length + 1);
	if (data != NULL)
		memcpy(data, aSourceData->iPtr, length);
	return NewDecoder(data, length);
}
ORDINAL(33, CImageDecoder_DataNewL)

TInt CImageDecoder_FrameCount(const CImageDecoder *aThis)
{
	return 1;
}
ORDINAL(287, CImageDecoder_FrameCount)

const TFrameInfo *CImageDecoder_FrameInfo(const CImageDecoder *aThis, TInt aFrameNumber)
{
	return aFrameNumber == 0 ? &aThis->iFrame : NULL;
}
ORDINAL(298, CImageDecoder_FrameInfo)

/* Decodes the frame into the bitmap and the alpha into the mask, where they have pixels; data cut
 * short completes with KErrUnderflow. */
void CImageDecoder_ConvertMask(CImageDecoder *aThis, TRequestStatus *aStatus, CFbsBitmap *aBitmap,
	CFbsBitmap *aMask, TInt aFrameNumber)
{
	const TBmpInfo *b = &aThis->iBmp;
	for (TInt y = 0; aFrameNumber == 0 && aThis->iError == KErrNone && y < b->iSize.iHeight; y++)
		for (TInt x = 0; x < b->iSize.iWidth; x++)
		{
			TUint argb = standin_bmp_pixel(b, x, y);
			standin_bitmap_set(aBitmap, x, y, argb);
			if (aMask != NULL)
				standin_bitmap_set(aMask, x, y, 0xFF000000u | (argb >> 24) * 0x010101u);
		}
	standin_complete(aStatus, aFrameNumber == 0 ? aThis->iError : KErrArgument);
}
ORDINAL(31, CImageDecoder_ConvertMask)

void CImageDecoder_Convert(CImageDecoder *aThis, TRequestStatus *aStatus, CFbsBitmap *aBitmap,
	TInt aFrameNumber)
{
	CImageDecoder_ConvertMask(aThis, aStatus, aBitmap, NULL, aFrameNumber);
}
ORDINAL(32, CImageDecoder_Convert)

void CImageDecoder_Destructor(CImageDecoder *aThis)
{
	free(aThis->iData);
	User_Free(aThis);
}
ORDINAL(45, CImageDecoder_Destructor)

/* The encoder keeps the file name and whether it can write the MIME type. */
typedef struct CImageEncoder
{
	char *iPath;
	TInt iBmp;
} CImageEncoder;

CImageEncoder *CImageEncoder_FileNewL(const void *aFs, const TDesC16 *aFileName,
	const TDesC8 *aMimeType, TInt aOptions)
{
	CImageEncoder *self = User_AllocZ(sizeof(CImageEncoder));
	if (self == NULL)
		return NULL;
	self->iPath = standin_utf8(aFileName);
	self->iBmp = DES_LENGTH(aMimeType) == 9 && memcmp(aMimeType->iPtr, "image/bmp", 9) == 0;
	return self;
}
ORDINAL(63, CImageEncoder_FileNewL)

void CImageEncoder_Convert(CImageEncoder *aThis, TRequestStatus *aStatus, const CFbsBitmap *aSource,
	const void *aFrameImageData)
{
	standin_complete(aStatus, aThis->iBmp ? standin_bmp_write(aSource, aThis->iPath) : KErrNotSupported);
}
ORDINAL(59, CImageEncoder_Convert)

void CImageEncoder_Destructor(CImageEncoder *aThis)
{
	free(aThis->iPath);
	User_Free(aThis);
}
ORDINAL(68, CImageEncoder_Destructor)
