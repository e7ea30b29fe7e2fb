/*
 * Stand-in for Symbian's euser.dll: memory (below 2^31, as on the 32-bit phone), CBase::Delete,
 * request completion and waits, the active scheduler, and the stand-in's call log.
 */
#define _GNU_SOURCE
#include "symbian.h"
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

/* Each cell is mapped on its own, its size kept in front of it. */
#define CELL_HEADER 16

#ifdef MAP_32BIT
static void *MapLow(size_t aSize)
{
	return mmap(NULL, aSize, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
}
#else
/* No MAP_32BIT (aarch64): each mapping is asked for at a low hint, the next past the last cell.
 * The kernel maps a free hint as it is and a taken one high; a high mapping is given back and the
 * next hint tried. Past 2^31 the hints start again from the bottom, where freed cells left room. */
#define LOW_BOTTOM ((uintptr_t)0x10000000)
#define LOW_TOP ((uintptr_t)0x80000000)
static pthread_mutex_t lowLock = PTHREAD_MUTEX_INITIALIZER;
static uintptr_t lowHint = LOW_BOTTOM;

static void *MapLow(size_t aSize)
{
	uintptr_t page = (uintptr_t)sysconf(_SC_PAGESIZE);
	uintptr_t span = (aSize + page - 1) & ~(page - 1);
	void *p = MAP_FAILED;
	pthread_mutex_lock(&lowLock);
	uintptr_t hint = lowHint;
	for (uintptr_t tried = 0; span <= LOW_TOP - LOW_BOTTOM && tried < LOW_TOP - LOW_BOTTOM; tried += span, hint += span) {
		if (hint + span > LOW_TOP)
			hint = LOW_BOTTOM;
		p = mmap((void *)hint, span, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
		if (p != MAP_FAILED && (uintptr_t)p + span <= LOW_TOP) {
			lowHint = (uintptr_t)p + span;
			break;
		}
		if (p != MAP_FAILED)
			munmap(p, span);
		p = MAP_FAILED;
	}
	pthread_mutex_unlock(&lowLock);
	return p;
}
#endif

void *User_Alloc(TInt aSize)
{
	if (aSize < 0)
		return NULL;
	size_t total = (size_t)aSize + CELL_HEADER;
	void *p = MapLow(total);
	if (p == MAP_FAILED)
		return NULL;
	*(size_t *)p = total;
	return (char *)p + CELL_HEADER;
}
ORDINAL(646, User_Alloc)

/* Fresh mappings are already zero. */
void *User_AllocZ(TInt aSize)
{
	return User_Alloc(aSize);
}
ORDINAL(652, User_AllocZ)

void User_Free(void *aCell)
{
	if (aCell == NULL)
		return;
	char *p = (char *)aCell - CELL_HEADER;
	munmap(p, *(size_t *)p);
}
ORDINAL(644, User_Free)

void CBase_Delete(CBase *aObj)
{
	if (aObj != NULL && aObj->destroy != NULL)
		aObj->destroy(aObj);
}
ORDINAL(677, CBase_Delete)

/* Requests: completion wakes every waiter, each checks its own status. */
static pthread_mutex_t requestLock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t requestDone = PTHREAD_COND_INITIALIZER;

void standin_complete(TRequestStatus *aStatus, TInt aCode)
{
	pthread_mutex_lock(&requestLock);
	aStatus->iStatus = aCode;
	pthread_cond_broadcast(&requestDone);
	pthread_mutex_unlock(&requestLock);
}

void User_WaitForRequest(TRequestStatus *aStatus)
{
	pthread_mutex_lock(&requestLock);
	while (__atomic_load_n(&aStatus->iStatus, __ATOMIC_SEQ_CST) == KRequestPending)
		pthread_cond_wait(&requestDone, &requestLock);
	pthread_mutex_unlock(&requestLock);
}
ORDINAL(604, User_WaitForRequest)

/* The active scheduler: one per thread, installed by the caller. */
typedef struct CActiveScheduler { CBase iBase; } CActiveScheduler;

static __thread CActiveScheduler *currentScheduler;

static void SchedulerDestroy(void *aSelf)
{
	if (currentScheduler == aSelf)
		currentScheduler = NULL;
	User_Free(aSelf);
}

CActiveScheduler *CActiveScheduler_Current(void)
{
	return currentScheduler;
}
ORDINAL(427, CActiveScheduler_Current)

void CActiveScheduler_ctor(CActiveScheduler *aThis)
{
	aThis->iBase.destroy = SchedulerDestroy;
}
ORDINAL(430, CActiveScheduler_ctor)

void CActiveScheduler_Install(CActiveScheduler *aScheduler)
{
	currentScheduler = aScheduler;
}
ORDINAL(428, CActiveScheduler_Install)

/* The stand-in's active objects are never scheduled: taking one off is recorded. */
void CActive_Deque(void *aThis)
{
	standin_logf("euser", "CActive::Deque %p", aThis);
}
ORDINAL(1087, CActive_Deque)

/* The call log. */
static pthread_mutex_t logLock = PTHREAD_MUTEX_INITIALIZER;
static char *logText;
static size_t logLength, logCapacity;
static char *logHandedOut;

void standin_logf(const char *dll, const char *fmt, ...)
{
	char *body = NULL;
	va_list ap;
	va_start(ap, fmt);
	if (vasprintf(&body, fmt, ap) < 0)
		body = NULL;
	va_end(ap);
	if (body == NULL)
		return;
	pthread_mutex_lock(&logLock);
	size_t need = strlen(dll) + 1 + strlen(body) + 2;
	if (logLength + need > logCapacity)
	{
		logCapacity = (logLength + need) * 2;
		logText = realloc(logText, logCapacity);
	}
	logLength += sprintf(logText + logLength, "%s %s\n", dll, body);
	if (getenv("SYMBIAN_STANDIN_LOG") != NULL)
		fprintf(stderr, "%s %s\n", dll, body);
	pthread_mutex_unlock(&logLock);
	free(body);
}

/* The log so far as UTF-8 text, which is then emptied. Valid until the next call. */
const char *standin_log(void)
{
	pthread_mutex_lock(&logLock);
	free(logHandedOut);
	logHandedOut = logText != NULL ? logText : strdup("");
	if (logText == NULL)
		logHandedOut[0] = '\0';
	logText = NULL;
	logLength = logCapacity = 0;
	pthread_mutex_unlock(&logLock);
	return logHandedOut;
}

char *standin_utf8(const TDesC16 *aDes)
{
	TInt n = DES_LENGTH(aDes);
	char *out = malloc((size_t)n * 3 + 1), *o = out;
	for (TInt i = 0; i < n; i++)
	{
		unsigned c = aDes->iPtr[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && aDes->iPtr[i + 1] >= 0xDC00 && aDes->iPtr[i + 1] < 0xE000)
		{
			unsigned c2 = 0x10000 + ((c - 0xD800) << 10) + (aDes->iPtr[++i] - 0xDC00);
			*o++ = 0xF0 | (c2 >> 18); *o++ = 0x80 | ((c2 >> 12) & 0x3F);
			*o++ = 0x80 | ((c2 >> 6) & 0x3F); *o++ = 0x80 | (c2 & 0x3F);
		}
		else if (c < 0x80)
			*o++ = c;
		else if (c < 0x800)
		{
			*o++ = 0xC0 | (c >> 6); *o++ = 0x80 | (c & 0x3F);
		}
		else
		{
			*o++ = 0xE0 | (c >> 12); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F);
		}
	}
	*o = '\0';
	return out;
}
