/*
 * Stand-in for Symbian's gdi.dll: TFontStyle, CFont's metrics and TBidiText. Text is laid out
 * by the fixed-pitch stand-in font's advance and recorded, not drawn.
 */
#define _GNU_SOURCE
#include "font.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct TFontStyle { TUint iFlags; TInt iReserved1, iReserved2; } TFontStyle;

void TFontStyle_ctor(TFontStyle *aThis, TInt aPosture, TInt aStrokeWeight, TInt aPrintPosition)
{
	aThis->iFlags = (aPosture == 1 ? EItalic : 0) | (aStrokeWeight == 1 ? EBold : 0)
		| (aPrintPosition == 1 ? ESuper : aPrintPosition == 2 ? ESub : 0);
}
ORDINAL(16, TFontStyle_ctor)

TInt CFont_HeightInPixels(const CFont *aThis)
{
	return aThis->iSpec.iHeight;
}
ORDINAL(311, CFont_HeightInPixels)

TInt CFont_AscentInPixels(const CFont *aThis)
{
	return aThis->iAscent;
}
ORDINAL(310, CFont_AscentInPixels)

TInt CFont_DescentInPixels(const CFont *aThis)
{
	return aThis->iDescent;
}
ORDINAL(224, CFont_DescentInPixels)

/* Superscript sits a third of the ascent higher, subscript a descent lower. */
TInt CFont_BaselineOffsetInPixels(const CFont *aThis)
{
	TUint style = aThis->iSpec.iStyle;
	return style & ESuper ? -aThis->iAscent / 3 : style & ESub ? aThis->iDescent : 0;
}
ORDINAL(316, CFont_BaselineOffsetInPixels)

#define KFontCapitalAscent 0x1020498E
#define KFontMaxAscent 0x10204B10
#define KFontStandardDescent 0x10204B11
#define KFontLineGap 0x10204B12
#define KFontMaxDescent 0x10205AFC

TInt CFont_ExtendedFunction(const CFont *aThis, TInt aFunctionId, void *aParam)
{
	switch (aFunctionId)
	{
	case KFontCapitalAscent:
	case KFontMaxAscent: return aThis->iAscent;
	case KFontStandardDescent:
	case KFontMaxDescent: return aThis->iDescent;
	case KFontLineGap: return aThis->iLineGap;
	default: return KErrNotFound;
	}
}
ORDINAL(135, CFont_ExtendedFunction)

/* One cell (C# frees it with User::Free): the text, and the start and length of each line. */
typedef struct TBidiText
{
	TInt iLength;
	TInt iMaxLines;
	TInt iLines;
	TInt *iLine;
	TText16 *iText;
} TBidiText;

TBidiText *TBidiText_NewL(const TDesC16 *aText, TInt aMaxLines)
{
	TInt n = DES_LENGTH(aText);
	TBidiText *t = User_AllocZ(sizeof(TBidiText) + (n + 1) * 2 * sizeof(TInt) + n * sizeof(TText16));
	if (t == NULL)
		return NULL;
	t->iLength = n;
	t->iMaxLines = aMaxLines;
	t->iLine = (TInt *)(t + 1);
	t->iText = (TText16 *)(t->iLine + (n + 1) * 2);
	memcpy(t->iText, aText->iPtr, n * sizeof(TText16));
	return t;
}
ORDINAL(165, TBidiText_NewL)

/* Breaks the text into lines that fit the width, after the last space that fits, inside a word
 * longer than a line, and at each '\n'; at most aMaxLines unless that is negative. Returns the
 * count of lines (their start and length into aLine if given), the widest in pixels in *aWidest. */
static TInt Wrap(const TBidiText *aText, TInt aWidth, const CFont *aFont, TInt aMaxLines, TInt *aLine, TInt *aWidest)
{
	const TText16 *t = aText->iText;
	TInt n = aText->iLength, cols = aWidth / aFont->iAdvance, lines = 0, s = 0;
	if (cols < 1)
		cols = 1;
	*aWidest = 0;
	while (s < n && (aMaxLines < 0 || lines < aMaxLines))
	{
		TInt e = s, space = -1;
		for (; e < n && e - s < cols && t[e] != '\n'; e++)
			if (t[e] == ' ')
				space = e;
		if (e < n && t[e] != ' ' && t[e] != '\n' && space > s)
			e = space;
		if (aLine != NULL)
		{
			aLine[lines * 2] = s;
			aLine[lines * 2 + 1] = e - s;
		}
		lines++;
		if ((e - s) * aFont->iAdvance > *aWidest)
			*aWidest = (e - s) * aFont->iAdvance;
		s = e < n && (t[e] == ' ' || t[e] == '\n') ? e + 1 : e;
	}
	return lines;
}

void TBidiText_WrapText(TBidiText *aThis, TInt aWrappingWidth, const CFont *aFont, const void *aBreaker)
{
	TInt widest;
	aThis->iLines = Wrap(aThis, aWrappingWidth, aFont, aThis->iMaxLines, aThis->iLine, &widest);
}
ORDINAL(167, TBidiText_WrapText)

/* The lines wrapped to aMaxLines (negative: no limit), aLineGap empty pixels between two. */
TSize TBidiText_MinimumSize(const TBidiText *aThis, TInt aWrappingWidth, const CFont *aFont, TInt aLineGap, TInt aMaxLines, const void *aBreaker)
{
	TSize size;
	TInt lines = Wrap(aThis, aWrappingWidth, aFont, aMaxLines, NULL, &size.iWidth);
	size.iHeight = lines > 0 ? lines * aFont->iSpec.iHeight + (lines - 1) * aLineGap : 0;
	return size;
}
ORDINAL(308, TBidiText_MinimumSize)

/* Records the context, the position, the spacing, the alignment if any and the wrapped lines. */
static void LogDraw(const TBidiText *aThis, const void *aGc, const TPoint *aLeft, TInt aSpacing, const char *aAlign)
{
	char *lines = strdup(""), *next;
	for (TInt i = 0; i < aThis->iLines && lines != NULL; i++)
	{
		TDesC16 line = { aThis->iLine[i * 2 + 1], aThis->iText + aThis->iLine[i * 2] };
		char *text = standin_utf8(&line);
		if (asprintf(&next, "%s \"%s\"", lines, text) < 0)
			next = NULL;
		free(text);
		free(lines);
		lines = next;
	}
	standin_logf("gdi", "TBidiText::DrawText %p %p (%d,%d) %d%s%s", (void *)aThis, aGc, aLeft->iX, aLeft->iY,
		aSpacing, aAlign, lines != NULL ? lines : "");
	free(lines);
}

void TBidiText_DrawText(const TBidiText *aThis, void *aGc, const TPoint *aLeft, TInt aBaselineSpacing)
{
	LogDraw(aThis, aGc, aLeft, aBaselineSpacing, "");
}
ORDINAL(247, TBidiText_DrawText)

void TBidiText_DrawTextAligned(const TBidiText *aThis, void *aGc, const TPoint *aLeft, TInt aBaselineSpacing, TInt aAlignment)
{
	char align[16];
	snprintf(align, sizeof align, " %d", aAlignment);
	LogDraw(aThis, aGc, aLeft, aBaselineSpacing, align);
}
ORDINAL(248, TBidiText_DrawTextAligned)
