/*
 * Stand-in for Symbian's fonts (gdi, fbscli, bitgdi, ws32): the font spec and the font that
 * their files share. A font is a fixed-pitch stand-in whose metrics follow from its height.
 */
#ifndef SYMBIAN_STANDIN_FONT_H
#define SYMBIAN_STANDIN_FONT_H

#include "symbian.h"

#define KMaxTypefaceNameLength 24

/* TFontSpec as the C# struct lays it out: 72 bytes. */
typedef struct TFontSpec
{
	TInt iNameLength;
	TText16 iName[KMaxTypefaceNameLength];
	TUint iFlags;
	TInt iHeight;
	TUint iStyle;
	TInt iReserved[2];
} TFontSpec;

/* TFontStyle's flags: posture, weight and print position; the glyph bitmap type from bit 16. */
enum { EItalic = 1, EBold = 2, ESuper = 4, ESub = 8 };

typedef struct CFont
{
	TFontSpec iSpec;
	TInt iAscent;
	TInt iDescent;
	TInt iAdvance;
	TInt iLineGap;
} CFont;

/* fbscli: a new font of the spec's height into *aFont; KErrArgument for a negative height,
 * KErrNoMemory. A device gives it back with User_Free. */
TInt standin_font_new(CFont **aFont, const TFontSpec *aSpec);

#endif
