/*
 * Stand-in for Symbian's window server (ws32) and UI environment (cone, eikcore): what ws32
 * shares with the other stand-in DLLs.
 */
#ifndef SYMBIAN_STANDIN_WS_H
#define SYMBIAN_STANDIN_WS_H

#include "symbian.h"

/* The fixed screen: one mode, its size in pixels, its display mode, 10 twips to a pixel. */
enum { KScreenWidth = 240, KScreenHeight = 320, KScreenMode = EColor16MU, KScreenTwipsPerPixel = 10 };
/* A bitmap device: 1440 twips an inch at its 96 dpi. */
enum { KBitmapTwipsPerPixel = 15 };

/* The session that the environment holds (RWsSession's SafeHandle carries its address). */
typedef struct RWsSession { TInt iHandle; } RWsSession;

/* The screen device: the fixed screen, made once by the environment. */
typedef struct CWsScreenDevice { CBase iBase; RWsSession *iSession; } CWsScreenDevice;

/* The control environment: its session, app UI, and the front-end processor once loaded. */
typedef struct CCoeEnv { CBase iBase; RWsSession *iSession; void *iAppUi; void *iFep; } CCoeEnv;

/* The running environment and its session, screen device and root window group (made once). */
CCoeEnv *standin_env(void);
RWsSession *standin_ws_session(void);
CWsScreenDevice *standin_screen_device(void);
void *standin_root_group(void);

/* Rounds a twips value to pixels at that many twips a pixel, halves away from zero. */
static inline TInt standin_twips_to_pixels(TInt aTwips, TInt aPerPixel)
{
	return aTwips >= 0 ? (aTwips + aPerPixel / 2) / aPerPixel : -((-aTwips + aPerPixel / 2) / aPerPixel);
}

/* ws32's own: the graphics contexts alive (the session's ResourceCount counts them). */
extern TInt standin_ws_gc_count;

/* Log formats for points and rectangles. */
#define PT "(%d,%d)"
#define PTA(p) (p)->iX, (p)->iY
#define RC "(%d,%d,%d,%d)"
#define RCA(r) (r)->iX, (r)->iY, (r)->iWidth, (r)->iHeight

#endif
