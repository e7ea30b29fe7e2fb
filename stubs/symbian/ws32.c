/*
 * Stand-in for Symbian's ws32.dll: the window server that the environment is connected to.
 */
#include "ws.h"
#include <pthread.h>

/* The root window group, as RWindowGroup's native memory holds it. */
typedef struct RWindowGroup { TInt iWsHandle; TInt iPad; RWsSession *iSession; } RWindowGroup;

static pthread_once_t wsOnce = PTHREAD_ONCE_INIT;
static RWsSession *session;
static CWsScreenDevice *screenDevice;
static RWindowGroup *rootGroup;

static void StartWs(void)
{
	session = User_AllocZ(sizeof(RWsSession));
	session->iHandle = 1;
	screenDevice = User_AllocZ(sizeof(CWsScreenDevice));
	screenDevice->iSession = session;
	rootGroup = User_AllocZ(sizeof(RWindowGroup));
	rootGroup->iWsHandle = 1;
	rootGroup->iSession = session;
}

RWsSession *standin_ws_session(void)
{
	pthread_once(&wsOnce, StartWs);
	return session;
}

CWsScreenDevice *standin_screen_device(void)
{
	pthread_once(&wsOnce, StartWs);
	return screenDevice;
}

void *standin_root_group(void)
{
	pthread_once(&wsOnce, StartWs);
	return rootGroup;
}
