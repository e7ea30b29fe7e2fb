/*
 * Stand-in for the library's native helper (nativehelper.dll): the environment's session,
 * screen device and root window group.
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
