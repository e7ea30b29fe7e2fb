/*
 * Stand-in for Symbian's window server (ws32) and UI environment (cone, eikcore): what ws32
 * shares with the other stand-in DLLs.
 */
#ifndef SYMBIAN_STANDIN_WS_H
#define SYMBIAN_STANDIN_WS_H

#include "symbian.h"

/* The session that the environment holds. */
typedef struct RWsSession { TInt iHandle; } RWsSession;

/* The screen device: a fixed screen. */
typedef struct CWsScreenDevice { CBase iBase; RWsSession *iSession; } CWsScreenDevice;

/* The running environment's session, screen device and root window group. */
RWsSession *standin_ws_session(void);
CWsScreenDevice *standin_screen_device(void);
void *standin_root_group(void);

#endif
