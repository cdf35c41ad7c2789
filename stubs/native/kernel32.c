/* Stand-in for the Windows DLL kernel32.dll (built as libkernel32.so for Mono on Linux):
 * GetCurrentProcess, OpenThread and CloseHandle, plus the handle table that the advapi32
 * stand-in's tokens live in. */
#include <pthread.h>
#include <stdlib.h>
#include "standin.h"

static struct standin_handle *handles;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

HANDLE standin_handle_new(int kind, int id, uid_t uid)
{
    struct standin_handle *h = calloc(1, sizeof *h);
    h->kind = kind;
    h->id = id;
    h->uid = uid;
    pthread_mutex_lock(&lock);
    h->next = handles;
    handles = h;
    pthread_mutex_unlock(&lock);
    return h;
}

/* The handle when it is a live stand-in handle of that kind (0 = any); foreign values are not read. */
struct standin_handle *standin_handle_get(HANDLE h, int kind)
{
    struct standin_handle *p;
    pthread_mutex_lock(&lock);
    for (p = handles; p && p != h; p = p->next)
        ;
    pthread_mutex_unlock(&lock);
    return p && (!kind || p->kind == kind) ? p : NULL;
}

/* The pseudo-handle of the calling process. */
HANDLE GetCurrentProcess(void)
{
    return (HANDLE)(intptr_t)-1;
}

/* A handle for an existing thread id (/proc/<tid>); NULL when there is none. */
HANDLE OpenThread(DWORD access, BOOL inherit, DWORD tid)
{
    if (standin_task_uid((int)tid) < 0)
        return NULL;
    return standin_handle_new(HANDLE_THREAD, (int)tid, 0);
}

BOOL CloseHandle(HANDLE h)
{
    struct standin_handle **p;
    BOOL found = FALSE;
    pthread_mutex_lock(&lock);
    for (p = &handles; *p; p = &(*p)->next)
        if (*p == h) {
            *p = (*p)->next;
            free(h);
            found = TRUE;
            break;
        }
    pthread_mutex_unlock(&lock);
    return found;
}
