/* Stand-in for the Windows DLL user32.dll (built as libuser32.so for Mono on Linux): there is no
 * Windows shell here, so there is no taskbar window to find or repaint and a settings broadcast
 * has nobody to reach; icons are the Windows default 32 pixels wide. */
#include "standin.h"

#define SM_CXICON 11
#define SM_CYICON 12

BOOL DestroyIcon(HANDLE icon)
{
    return TRUE;
}

int GetSystemMetrics(int index)
{
    return index == SM_CXICON || index == SM_CYICON ? 32 : 0;
}

/* The broadcast succeeds at once; the result is 0. */
intptr_t SendMessageTimeout(HANDLE wnd, unsigned int msg, uintptr_t wParam, intptr_t lParam,
    unsigned int flags, unsigned int timeout, uintptr_t *result)
{
    if (result)
        *result = 0;
    return 1;
}

HANDLE FindWindow(const char *className, const char *windowName)
{
    return NULL;
}

BOOL UpdateWindow(HANDLE wnd)
{
    return FALSE;
}

intptr_t SendMessage(HANDLE wnd, unsigned int msg, uintptr_t wParam, intptr_t lParam)
{
    return 0;
}
