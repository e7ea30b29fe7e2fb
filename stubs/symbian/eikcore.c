/*
 * Stand-in for Symbian's eikcore.dll: CEikonEnv, over the environment that ws32 makes.
 */
#include "ws.h"

/* The screen's display mode. */
TInt CEikonEnv_DefaultDisplayMode(CCoeEnv *aThis)
{
	return KScreenMode;
}
ORDINAL(339, CEikonEnv_DefaultDisplayMode)
