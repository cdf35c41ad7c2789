/* Stand-in for the Windows DLL winsta.dll (built as libwinsta.so for Mono on Linux):
 * WinStationGetProcessSid gives the SID of a process's owner, S-1-22-1-<uid> from /proc/<pid>/status. */
#include "standin.h"

typedef struct { DWORD dwLowDateTime, dwHighDateTime; } FILETIME;

/* A first call with too small a buffer fails and reports the SID's size; a missing process fails. */
int WinStationGetProcessSid(HANDLE server, DWORD pid, FILETIME startTime, unsigned char *sid, DWORD *size)
{
    long uid = standin_task_uid((int)pid);
    DWORD need;
    if (uid < 0)
        return FALSE;
    need = standin_user_sid(NULL, (uid_t)uid);
    if (!sid || *size < need) {
        *size = need;
        return FALSE;
    }
    *size = need;
    standin_user_sid(sid, (uid_t)uid);
    return TRUE;
}
