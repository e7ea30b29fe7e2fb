/*
 * Stand-in for Symbian's efsrv.dll: the file server session. Files are this machine's own.
 */
#include "symbian.h"

typedef struct RFs { TInt iHandle; } RFs;

TInt RFs_Connect(RFs *aThis, TInt aMessageSlots)
{
	aThis->iHandle = 1;
	standin_logf("efsrv", "RFs::Connect %d", aMessageSlots);
	return KErrNone;
}
ORDINAL(68, RFs_Connect)
