/*
 * Stand-in for Symbian OS's native libraries (euser, efsrv, fbscli, bitgdi, gdi, ws32, cone,
 * eikcore, egul, imageconversion, nativehelper): what crosses DLLs. Not Symbian: a plain
 * replacement so that the library's wrappers run on this machine.
 *
 * Each export is a plain C function aliased to its ordinal, "#n", as the C# DllImports ask for it.
 * Structures follow the C# side: rectangles cross as System.Drawing.Rectangle (x, y, width,
 * height) and TRgb as the library packs it (0xAARRGGBB).
 */
#ifndef SYMBIAN_STANDIN_H
#define SYMBIAN_STANDIN_H

#include <stdint.h>
#include <stddef.h>

#define ORDINAL(n, fn) extern __typeof__(fn) fn##_at_##n __asm__("\"#" #n "\"") __attribute__((alias(#fn)));

typedef int32_t TInt;
typedef uint32_t TUint;
typedef uint16_t TText16;

typedef struct { TInt iX, iY; } TPoint;
typedef struct { TInt iWidth, iHeight; } TSize;
typedef struct { TInt iX, iY, iWidth, iHeight; } TRect;
typedef struct { TUint iValue; } TRgb;
typedef struct { TInt iStatus; TInt iFlags; } TRequestStatus;
/* Descriptors: the length in the low 28 bits, the type in the top 4, then the data. */
typedef struct { TUint iLength; const TText16 *iPtr; } TDesC16;
typedef struct { TUint iLength; const uint8_t *iPtr; } TDesC8;
#define DES_LENGTH(d) ((TInt)((d)->iLength & 0x0FFFFFFF))

#define KRequestPending ((TInt)0x80000001)

enum
{
	KErrNone = 0, KErrNotFound = -1, KErrGeneral = -2, KErrCancel = -3, KErrNoMemory = -4,
	KErrNotSupported = -5, KErrArgument = -6, KErrBadHandle = -8, KErrUnderflow = -10, KErrPathNotFound = -12,
	KErrCorrupt = -20, KErrAccessDenied = -21, KErrEof = -25, KErrBadName = -28
};

enum TDisplayMode
{
	ENone, EGray2, EGray4, EGray16, EGray256, EColor16, EColor256, EColor64K, EColor16M, ERgb,
	EColor4K, EColor16MU, EColor16MA, EColor16MAP
};

/* Objects deleted through CBase::Delete start with this; destroy releases the whole object. */
typedef struct CBase { void (*destroy)(void *self); } CBase;

/* euser: memory below 2^31, the call log, request completion. */
void *User_Alloc(TInt aSize);
void *User_AllocZ(TInt aSize);
void User_Free(void *aCell);
/* Appends one line "dll function args" to the call log. */
void standin_logf(const char *dll, const char *fmt, ...) __attribute__((format(printf, 2, 3)));
/* Sets the status and wakes any User::WaitForRequest on it. */
void standin_complete(TRequestStatus *aStatus, TInt aCode);
/* A NUL-terminated UTF-8 copy of a 16-bit descriptor; release it with free(). */
char *standin_utf8(const TDesC16 *aDes);

/* fbscli: bitmaps. The pixels are shared by a bitmap and its duplicates. */
typedef struct BitmapData
{
	TInt iRefs;
	TInt iHandle;
	TSize iSize;
	TInt iMode;
	TInt iStride;
	uint8_t *iPixels;
} BitmapData;

typedef struct CFbsBitmap
{
	CBase iBase;
	BitmapData *iData;
} CFbsBitmap;

/* Bytes in a scan line of that width, 4-byte aligned. -1 for a mode without pixels. */
TInt standin_scanline_length(TInt aWidth, TInt aMode);
/* Gives the bitmap new zeroed pixels; an error code for a bad size or mode. */
TInt standin_bitmap_create(CFbsBitmap *aBitmap, TSize aSize, TInt aMode);
/* A pixel as 0xAARRGGBB (alpha 0xFF but in the alpha modes); opaque black outside. */
TUint standin_bitmap_get(const CFbsBitmap *aBitmap, TInt aX, TInt aY);
/* Stores 0xAARRGGBB at the pixel in the bitmap's mode; nothing outside. */
void standin_bitmap_set(CFbsBitmap *aBitmap, TInt aX, TInt aY, TUint aArgb);

/* euser: regions, as RRegion's native memory holds them. */
typedef struct RRegion
{
	TInt iCount;
	TInt iAllocated;
	TInt iGranularity;
	TInt iError;
	TRect *iRects;
} RRegion;

static inline int standin_region_contains(const RRegion *aRegion, TInt aX, TInt aY)
{
	for (TInt i = 0; i < aRegion->iCount; i++)
	{
		const TRect *r = &aRegion->iRects[i];
		if (aX >= r->iX && aY >= r->iY && aX < r->iX + r->iWidth && aY < r->iY + r->iHeight)
			return 1;
	}
	return 0;
}

#endif
