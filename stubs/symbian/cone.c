/*
 * Stand-in for Symbian's cone.dll: the running control environment, CCoeEnv (made by ws32).
 */
#include "ws.h"

CCoeEnv *CCoeEnv_Static(void)
{
	return standin_env();
}
ORDINAL(182, CCoeEnv_Static)

/* The front-end processor: none until a control first reports its input capabilities. */
void *CCoeEnv_Fep(CCoeEnv *aThis)
{
	standin_logf("cone", "CCoeEnv::Fep %p", aThis);
	return aThis->iFep;
}
ORDINAL(349, CCoeEnv_Fep)

void CCoeEnv_InputCapabilitiesChanged(CCoeEnv *aThis)
{
	standin_logf("cone", "CCoeEnv::InputCapabilitiesChanged %p", aThis);
	if (aThis->iFep == NULL)
		aThis->iFep = User_AllocZ(sizeof(CBase));
}
ORDINAL(169, CCoeEnv_InputCapabilitiesChanged)

void CCoeEnv_SyncNotifyFocusObserversOfChangeInFocus(CCoeEnv *aThis)
{
	standin_logf("cone", "CCoeEnv::SyncNotifyFocusObserversOfChangeInFocus %p", aThis);
}
ORDINAL(178, CCoeEnv_SyncNotifyFocusObserversOfChangeInFocus)
