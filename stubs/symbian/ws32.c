/*
 * Stand-in for Symbian's ws32.dll: the window server. It keeps the window groups and windows,
 * each under the address of the client's RWindowGroup or RWindow memory, the session's queue of
 * events and the windows waiting for a redraw. The session, the screen device, the root window
 * group and the environment (cone's CCoeEnv) are made once.
 */
#include "ws.h"
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

/* A window group or window. Children are kept front to back: the first is ordinal 0. */
typedef struct Node
{
	void *iClient;
	TUint iHandle;
	TInt iId; /* a group's identifier, 0 for a window */
	struct Node *iParent, *iChild, *iNext, *iAll;
	TPoint iPos;
	TSize iSize;
	TInt iVisible, iActive;
	TInt iRedraw; /* its turn in the redraw queue, 0 when not queued */
	TRect iInvalid; /* the invalid region, as its bounding rectangle; empty is all zero */
} Node;

typedef struct RWindowGroup { TInt iWsHandle; TInt iPad; RWsSession *iSession; } RWindowGroup;
typedef struct TKeyEvent { TUint iCode; TInt iScanCode; TUint iModifiers; TInt iRepeats; } TKeyEvent;
typedef struct TWsEvent { TInt iType; TUint iHandle; int64_t iTime; TKeyEvent iKey; TInt iMore[2]; } TWsEvent;
typedef struct TWsRedrawEvent { TUint iHandle; TRect iRect; } TWsRedrawEvent;
typedef struct TTextCursor { TInt iType, iHeight, iAscent, iWidth; TUint iFlags; TRgb iColor; } TTextCursor;

enum { EEventKey = 1, KEventQueueLength = 32, KDoubleClickInterval = 500000, KDoubleClickDistance = 4 };

/* Finalizers close windows on another thread: the server's state is used under this lock. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
/* The screen is the parent of the groups; it is no node of the session's. */
static Node screen = { .iSize = { KScreenWidth, KScreenHeight } };
static Node *all, *root, *focus;
static TInt nextId = 1, redrawTurn;
static TWsEvent events[KEventQueueLength];
static TInt eventHead, eventCount;
static TRequestStatus *eventStatus, *redrawStatus;
TInt standin_ws_gc_count;

static pthread_once_t wsOnce = PTHREAD_ONCE_INIT;
static RWsSession *session;
static CWsScreenDevice *screenDevice;
static CCoeEnv *env;

static Node *Find(const void *aClient)
{
	Node *n = all;
	while (n != NULL && n->iClient != aClient)
		n = n->iAll;
	return n;
}

/* Takes the lock and finds the client's node. */
static Node *Lock(const void *aClient)
{
	pthread_mutex_lock(&lock);
	return Find(aClient);
}

static void Unlock(void)
{
	pthread_mutex_unlock(&lock);
}

/* Puts the node among its parent's children at that ordinal; past the end or negative: last. */
static void Insert(Node *aNode, Node *aParent, TInt aPos)
{
	Node **p = &aParent->iChild;
	while (*p != NULL && aPos-- != 0)
		p = &(*p)->iNext;
	aNode->iNext = *p;
	*p = aNode;
	aNode->iParent = aParent;
}

static void Unlink(Node *aNode)
{
	Node **p = &aNode->iParent->iChild;
	while (*p != aNode)
		p = &(*p)->iNext;
	*p = aNode->iNext;
}

/* A new group or window starts in front of its siblings, visible, with its parent's size. */
static Node *NewNode(void *aClient, TUint aHandle, Node *aParent)
{
	Node *n = calloc(1, sizeof(Node));
	n->iClient = aClient;
	n->iHandle = aHandle;
	n->iSize = aParent->iSize;
	n->iVisible = 1;
	n->iAll = all;
	all = n;
	Insert(n, aParent, 0);
	return n;
}

static void Remove(Node *aNode)
{
	while (aNode->iChild != NULL)
		Remove(aNode->iChild);
	Unlink(aNode);
	Node **p = &all;
	while (*p != aNode)
		p = &(*p)->iAll;
	*p = aNode->iAll;
	if (focus == aNode)
		focus = root;
	free(aNode);
}

static TUint HandleOf(const Node *aNode)
{
	return aNode != NULL && aNode != &screen ? aNode->iHandle : 0;
}

static void StartWs(void)
{
	session = User_AllocZ(sizeof(RWsSession));
	session->iHandle = 1;
	screenDevice = User_AllocZ(sizeof(CWsScreenDevice));
	screenDevice->iSession = session;
	RWindowGroup *group = User_AllocZ(sizeof(RWindowGroup));
	group->iSession = session;
	root = focus = NewNode(group, (TUint)(uintptr_t)group, &screen);
	root->iId = group->iWsHandle = nextId++;
	env = User_AllocZ(sizeof(CCoeEnv));
	env->iSession = session;
	env->iAppUi = User_AllocZ(sizeof(CBase));
}

CCoeEnv *standin_env(void)
{
	pthread_once(&wsOnce, StartWs);
	return env;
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
	return root->iClient;
}

/* Rectangles: the common part (all zero if none) and the bounding rectangle of two. */
static TRect Clip(TRect a, TRect b)
{
	TInt x = a.iX > b.iX ? a.iX : b.iX, y = a.iY > b.iY ? a.iY : b.iY;
	TInt r = a.iX + a.iWidth < b.iX + b.iWidth ? a.iX + a.iWidth : b.iX + b.iWidth;
	TInt d = a.iY + a.iHeight < b.iY + b.iHeight ? a.iY + a.iHeight : b.iY + b.iHeight;
	return r > x && d > y ? (TRect){ x, y, r - x, d - y } : (TRect){ 0 };
}

static TRect Bound(TRect a, TRect b)
{
	if (a.iWidth == 0)
		return b;
	TInt x = a.iX < b.iX ? a.iX : b.iX, y = a.iY < b.iY ? a.iY : b.iY;
	TInt r = a.iX + a.iWidth > b.iX + b.iWidth ? a.iX + a.iWidth : b.iX + b.iWidth;
	TInt d = a.iY + a.iHeight > b.iY + b.iHeight ? a.iY + a.iHeight : b.iY + b.iHeight;
	return (TRect){ x, y, r - x, d - y };
}

/* The window that is next for a redraw: active and visible, queued first. */
static Node *NextRedraw(void)
{
	Node *next = NULL;
	for (Node *n = all; n != NULL; n = n->iAll)
		if (n->iRedraw != 0 && n->iActive && n->iVisible && (next == NULL || n->iRedraw < next->iRedraw))
			next = n;
	return next;
}

/* Completes the waiting requests that now have something to read. */
static void Wake(void)
{
	if (eventStatus != NULL && eventCount > 0)
	{
		standin_complete(eventStatus, KErrNone);
		eventStatus = NULL;
	}
	if (redrawStatus != NULL && NextRedraw() != NULL)
	{
		standin_complete(redrawStatus, KErrNone);
		redrawStatus = NULL;
	}
}

static TRect Whole(const Node *aNode)
{
	return (TRect){ 0, 0, aNode->iSize.iWidth, aNode->iSize.iHeight };
}

static void Invalidate(Node *aNode, TRect aRect)
{
	aRect = Clip(aRect, Whole(aNode));
	if (aRect.iWidth == 0)
		return;
	aNode->iInvalid = Bound(aNode->iInvalid, aRect);
	if (aNode->iRedraw == 0)
		aNode->iRedraw = ++redrawTurn;
	Wake();
}

/* A redraw of a rectangle validates the invalid region if it covers it. */
static void Validate(Node *aNode, TRect aRect)
{
	TRect common = Clip(aNode->iInvalid, aRect);
	if (memcmp(&common, &aNode->iInvalid, sizeof(TRect)) == 0)
	{
		aNode->iInvalid = (TRect){ 0 };
		aNode->iRedraw = 0;
	}
}

/* RWindowTreeNode: what windows and groups share. */
void RWindowTreeNode_Close(void *aThis)
{
	Node *n = Lock(aThis);
	if (n != NULL)
		Remove(n);
	Unlock();
}
ORDINAL(224, RWindowTreeNode_Close)

void RWindowTreeNode_Destroy(void *aThis)
{
	RWindowTreeNode_Close(aThis);
	User_Free(aThis);
}
ORDINAL(225, RWindowTreeNode_Destroy)

TUint RWindowTreeNode_Parent(void *aThis)
{
	Node *n = Lock(aThis);
	TUint h = n != NULL ? HandleOf(n->iParent) : 0;
	Unlock();
	return h;
}
ORDINAL(426, RWindowTreeNode_Parent)

TUint RWindowTreeNode_Child(void *aThis)
{
	Node *n = Lock(aThis);
	TUint h = n != NULL ? HandleOf(n->iChild) : 0;
	Unlock();
	return h;
}
ORDINAL(425, RWindowTreeNode_Child)

TUint RWindowTreeNode_NextSibling(void *aThis)
{
	Node *n = Lock(aThis);
	TUint h = n != NULL ? HandleOf(n->iNext) : 0;
	Unlock();
	return h;
}
ORDINAL(419, RWindowTreeNode_NextSibling)

TUint RWindowTreeNode_PrevSibling(void *aThis)
{
	Node *n = Lock(aThis), *prev = NULL;
	if (n != NULL)
		for (Node *s = n->iParent->iChild; s != n; s = s->iNext)
			prev = s;
	TUint h = HandleOf(prev);
	Unlock();
	return h;
}
ORDINAL(420, RWindowTreeNode_PrevSibling)

TInt RWindowTreeNode_OrdinalPosition(void *aThis)
{
	Node *n = Lock(aThis);
	TInt pos = n != NULL ? 0 : KErrNotFound;
	for (Node *s = n != NULL ? n->iParent->iChild : NULL; s != n; s = s->iNext)
		pos++;
	Unlock();
	return pos;
}
ORDINAL(421, RWindowTreeNode_OrdinalPosition)

void RWindowTreeNode_SetOrdinalPosition(void *aThis, TInt aPos)
{
	Node *n = Lock(aThis);
	if (n != NULL)
	{
		Unlink(n);
		Insert(n, n->iParent, aPos);
	}
	Unlock();
}
ORDINAL(211, RWindowTreeNode_SetOrdinalPosition)

/* RWindow and RWindowBase. RWindow's own memory holds the session's handle. */
void RWindow_ctor(TInt *aThis, RWsSession *aSession)
{
	*aThis = aSession->iHandle;
}
ORDINAL(278, RWindow_ctor)

/* The parent must be a group or window of the server's. */
TInt RWindow_Construct(void *aThis, void *aParent, TUint aHandle)
{
	Node *parent = Lock(aParent);
	if (parent != NULL)
		NewNode(aThis, aHandle, parent);
	Unlock();
	return parent != NULL ? KErrNone : KErrArgument;
}
ORDINAL(275, RWindow_Construct)

void RWindow_SetExtent(void *aThis, const TPoint *aPos, const TSize *aSize)
{
	Node *n = Lock(aThis);
	if (n != NULL)
	{
		n->iPos = *aPos;
		n->iSize = *aSize;
	}
	Unlock();
}
ORDINAL(277, RWindow_SetExtent)

void RWindowBase_SetPosition(void *aThis, const TPoint *aPos)
{
	Node *n = Lock(aThis);
	if (n != NULL)
		n->iPos = *aPos;
	Unlock();
}
ORDINAL(85, RWindowBase_SetPosition)

TPoint RWindowBase_Position(void *aThis)
{
	Node *n = Lock(aThis);
	TPoint p = n != NULL ? n->iPos : (TPoint){ 0, 0 };
	Unlock();
	return p;
}
ORDINAL(388, RWindowBase_Position)

TSize RWindowBase_Size(void *aThis)
{
	Node *n = Lock(aThis);
	TSize s = n != NULL ? n->iSize : (TSize){ 0, 0 };
	Unlock();
	return s;
}
ORDINAL(387, RWindowBase_Size)

static TPoint Origin(const Node *aNode)
{
	TPoint p = { 0, 0 };
	for (; aNode != NULL; aNode = aNode->iParent)
	{
		p.iX += aNode->iPos.iX;
		p.iY += aNode->iPos.iY;
	}
	return p;
}

/* Where this window's origin lies from the other's. */
TPoint RWindowBase_InquireOffset(void *aThis, void *aOther)
{
	Node *n = Lock(aThis);
	TPoint a = Origin(n), b = Origin(Find(aOther));
	Unlock();
	return (TPoint){ a.iX - b.iX, a.iY - b.iY };
}
ORDINAL(386, RWindowBase_InquireOffset)

/* A window is shown, and so gets its first redraw, once it is activated. */
void RWindowBase_Activate(void *aThis)
{
	Node *n = Lock(aThis);
	if (n != NULL)
	{
		n->iActive = 1;
		Invalidate(n, Whole(n));
	}
	Unlock();
}
ORDINAL(107, RWindowBase_Activate)

void RWindowBase_SetVisible(void *aThis, TInt aVisible)
{
	Node *n = Lock(aThis);
	if (n != NULL)
	{
		n->iVisible = aVisible != 0;
		Wake();
	}
	Unlock();
}
ORDINAL(81, RWindowBase_SetVisible)

TInt RWindowBase_SetPointerCapture(void *aThis, TInt aFlags)
{
	standin_logf("ws32", "RWindowBase::SetPointerCapture %p %d", aThis, aFlags);
	return KErrNone;
}
ORDINAL(95, RWindowBase_SetPointerCapture)

void RWindow_SetBackgroundColor(void *aThis, TRgb aColor)
{
	standin_logf("ws32", "RWindow::SetBackgroundColor %p #%08X", aThis, aColor.iValue);
}
ORDINAL(269, RWindow_SetBackgroundColor)

void RWindow_Invalidate(void *aThis)
{
	Node *n = Lock(aThis);
	if (n != NULL)
		Invalidate(n, Whole(n));
	Unlock();
}
ORDINAL(264, RWindow_Invalidate)

void RWindow_InvalidateRect(void *aThis, const TRect *aRect)
{
	Node *n = Lock(aThis);
	if (n != NULL)
		Invalidate(n, *aRect);
	Unlock();
}
ORDINAL(263, RWindow_InvalidateRect)

void RWindow_BeginRedraw(void *aThis)
{
	Node *n = Lock(aThis);
	if (n != NULL)
		Validate(n, Whole(n));
	Unlock();
}
ORDINAL(266, RWindow_BeginRedraw)

void RWindow_BeginRedrawRect(void *aThis, const TRect *aRect)
{
	Node *n = Lock(aThis);
	if (n != NULL)
		Validate(n, *aRect);
	Unlock();
}
ORDINAL(265, RWindow_BeginRedrawRect)

void RWindow_EndRedraw(void *aThis)
{
	standin_logf("ws32", "RWindow::EndRedraw %p", aThis);
}
ORDINAL(276, RWindow_EndRedraw)

/* Sets the region to the invalid region; its rectangles are malloc memory, as euser's. */
void RWindow_GetInvalidRegion(void *aThis, RRegion *aRegion)
{
	Node *n = Lock(aThis);
	aRegion->iCount = 0;
	if (n != NULL && n->iInvalid.iWidth != 0)
	{
		if (aRegion->iAllocated < 1)
		{
			aRegion->iRects = realloc(aRegion->iRects, sizeof(TRect));
			aRegion->iAllocated = 1;
		}
		aRegion->iRects[0] = n->iInvalid;
		aRegion->iCount = 1;
	}
	Unlock();
}
ORDINAL(267, RWindow_GetInvalidRegion)

/* Moves what the clip rectangle shows by the offset (not drawn); the strips it uncovers become
 * invalid. */
void RWindow_Scroll(void *aThis, const TRect *aClip, const TPoint *aOffset)
{
	standin_logf("ws32", "RWindow::Scroll %p " RC " " PT, aThis, RCA(aClip), PTA(aOffset));
	Node *n = Lock(aThis);
	if (n != NULL)
	{
		TRect c = Clip(*aClip, Whole(n));
		TInt dx = aOffset->iX, dy = aOffset->iY;
		if (dy != 0)
			Invalidate(n, Clip(c, (TRect){ c.iX, dy > 0 ? c.iY : c.iY + c.iHeight + dy, c.iWidth, dy > 0 ? dy : -dy }));
		if (dx != 0)
			Invalidate(n, Clip(c, (TRect){ dx > 0 ? c.iX : c.iX + c.iWidth + dx, c.iY, dx > 0 ? dx : -dx, c.iHeight }));
	}
	Unlock();
}
ORDINAL(202, RWindow_Scroll)

/* RWindowGroup: groups stand side by side on the screen; their Parent is 0. */
void RWindowGroup_ctor(RWindowGroup *aThis, RWsSession *aSession)
{
	aThis->iSession = aSession;
}
ORDINAL(160, RWindowGroup_ctor)

TInt RWindowGroup_Construct(RWindowGroup *aThis, TUint aHandle, TInt aFocus)
{
	Lock(NULL);
	Node *n = NewNode(aThis, aHandle, &screen);
	n->iId = aThis->iWsHandle = nextId++;
	if (aFocus)
		focus = n;
	Unlock();
	return KErrNone;
}
ORDINAL(157, RWindowGroup_Construct)

void RWindowGroup_SetTextCursor(RWindowGroup *aThis, void *aWindow, const TPoint *aPos, const TTextCursor *aCursor)
{
	standin_logf("ws32", "RWindowGroup::SetTextCursor %p %p " PT " %d %d %d %d %u #%08X", aThis, aWindow,
		PTA(aPos), aCursor->iType, aCursor->iHeight, aCursor->iAscent, aCursor->iWidth, aCursor->iFlags, aCursor->iColor.iValue);
}
ORDINAL(134, RWindowGroup_SetTextCursor)

void RWindowGroup_CancelTextCursor(RWindowGroup *aThis)
{
	standin_logf("ws32", "RWindowGroup::CancelTextCursor %p", aThis);
}
ORDINAL(142, RWindowGroup_CancelTextCursor)

/* RWsSession: the one session's events and redraws. A request waits in its slot until
 * something can complete it, or is cancelled. */
static void Request(TRequestStatus **aSlot, TRequestStatus *aStatus)
{
	Lock(NULL);
	aStatus->iStatus = KRequestPending;
	*aSlot = aStatus;
	Wake();
	Unlock();
}

static void Cancel(TRequestStatus **aSlot)
{
	Lock(NULL);
	if (*aSlot != NULL)
		standin_complete(*aSlot, KErrCancel);
	*aSlot = NULL;
	Unlock();
}

void RWsSession_EventReady(RWsSession *aThis, TRequestStatus *aStatus)
{
	Request(&eventStatus, aStatus);
}
ORDINAL(1, RWsSession_EventReady)

void RWsSession_EventReadyCancel(RWsSession *aThis)
{
	Cancel(&eventStatus);
}
ORDINAL(23, RWsSession_EventReadyCancel)

/* The oldest event; EEventNull (all zero) when none waits. */
void RWsSession_GetEvent(RWsSession *aThis, TWsEvent *aEvent)
{
	Lock(NULL);
	memset(aEvent, 0, sizeof(TWsEvent));
	if (eventCount > 0)
	{
		*aEvent = events[eventHead];
		eventHead = (eventHead + 1) % KEventQueueLength;
		eventCount--;
	}
	Unlock();
}
ORDINAL(72, RWsSession_GetEvent)

/* A key event for the group with focus; a full queue drops it. */
void RWsSession_SimulateKeyEvent(RWsSession *aThis, TKeyEvent aKey)
{
	Lock(NULL);
	if (eventCount < KEventQueueLength)
	{
		events[(eventHead + eventCount++) % KEventQueueLength] = (TWsEvent){ EEventKey, HandleOf(focus), 0, aKey, { 0, 0 } };
		Wake();
	}
	Unlock();
}
ORDINAL(27, RWsSession_SimulateKeyEvent)

void RWsSession_RedrawReady(RWsSession *aThis, TRequestStatus *aStatus)
{
	Request(&redrawStatus, aStatus);
}
ORDINAL(7, RWsSession_RedrawReady)

void RWsSession_RedrawReadyCancel(RWsSession *aThis)
{
	Cancel(&redrawStatus);
}
ORDINAL(29, RWsSession_RedrawReadyCancel)

/* The next window to redraw, with its invalid rectangle; handle 0 when none. */
void RWsSession_GetRedraw(RWsSession *aThis, TWsRedrawEvent *aEvent)
{
	Lock(NULL);
	Node *n = NextRedraw();
	*aEvent = n != NULL ? (TWsRedrawEvent){ n->iHandle, n->iInvalid } : (TWsRedrawEvent){ 0 };
	if (n != NULL)
		n->iRedraw = 0;
	Unlock();
}
ORDINAL(73, RWsSession_GetRedraw)

void RWsSession_Flush(RWsSession *aThis)
{
	standin_logf("ws32", "RWsSession::Flush %p", aThis);
}
ORDINAL(69, RWsSession_Flush)

void RWsSession_LogCommand(RWsSession *aThis, TInt aCommand)
{
	standin_logf("ws32", "RWsSession::LogCommand %p %d", aThis, aCommand);
}
ORDINAL(2, RWsSession_LogCommand)

/* The groups and windows that the session holds, and its graphics contexts. */
TInt RWsSession_ResourceCount(RWsSession *aThis)
{
	Lock(NULL);
	TInt count = standin_ws_gc_count;
	for (Node *n = all; n != NULL; n = n->iAll)
		count++;
	Unlock();
	return count;
}
ORDINAL(11, RWsSession_ResourceCount)

TInt RWsSession_GetDoubleClickSettings(RWsSession *aThis, TInt *aInterval, TInt *aDistance)
{
	*aInterval = KDoubleClickInterval;
	*aDistance = KDoubleClickDistance;
	return KErrNone;
}
ORDINAL(43, RWsSession_GetDoubleClickSettings)

/* The client handle of the group with that identifier; 0 for none. */
TInt RWsSession_GetWindowGroupHandle(RWsSession *aThis, TInt aIdentifier)
{
	Node *n = Lock(NULL);
	for (n = all; n != NULL; n = n->iAll)
		if (n->iId != 0 && n->iId == aIdentifier)
			break;
	TInt h = (TInt)HandleOf(n);
	Unlock();
	return h;
}
ORDINAL(35, RWsSession_GetWindowGroupHandle)
