/*
 * Stand-in for Symbian's cone.dll: the running control environment, CCoeEnv.
 */
#include "ws.h"
#include <pthread.h>

typedef struct CCoeEnv { CBase iBase; RWsSession *iSession; } CCoeEnv;

static pthread_once_t envOnce = PTHREAD_ONCE_INIT;
static CCoeEnv *env;

static void StartEnv(void)
{
	env = User_AllocZ(sizeof(CCoeEnv));
	env->iSession = standin_ws_session();
}

CCoeEnv *CCoeEnv_Static(void)
{
	pthread_once(&envOnce, StartEnv);
	return env;
}
ORDINAL(182, CCoeEnv_Static)
