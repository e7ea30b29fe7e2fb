/*
 * Stand-in for the library's native helper (nativehelper.dll): the environment's app UI, session,
 * screen device and root window group, and putting the environment back on the scheduler.
 */
#include "ws.h"

void *RootWin(void)
{
	return standin_root_group();
}
ORDINAL(3, RootWin)

RWsSession *WsSession(void)
{
	return standin_ws_session();
}
ORDINAL(6, WsSession)

CWsScreenDevice *ScreenDevice(void)
{
	return standin_screen_device();
}
ORDINAL(9, ScreenDevice)

void *AppUi(void)
{
	return standin_env()->iAppUi;
}
ORDINAL(20, AppUi)

void ReAddCoeEnv(void)
{
	standin_logf("nativehelper", "ReAddCoeEnv %p", standin_env());
}
ORDINAL(96, ReAddCoeEnv)
