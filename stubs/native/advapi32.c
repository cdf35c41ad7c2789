/* Stand-in for the Windows DLL advapi32.dll (built as libadvapi32.so for Mono on Linux): access
 * tokens, privileges, SIDs and account names of this machine, and QueryServiceStatusEx for the
 * ServiceProcess stand-in's service handles. Strings are UTF-8 (CharSet.Auto under Mono). */
#include <pwd.h>
#include <stdlib.h>
#include <strings.h>
#include <unistd.h>
#include "standin.h"

typedef struct { DWORD LowPart; int32_t HighPart; } LUID;

/* The privileges the code enables, with their Windows LUIDs (SE_SECURITY_PRIVILEGE 8, SE_DEBUG_PRIVILEGE 20). */
static const struct { const char *name; DWORD luid; } privileges[] = {
    { "SeSecurityPrivilege", 8 },
    { "SeDebugPrivilege", 20 },
};

BOOL LookupPrivilegeValue(const char *system, const char *name, LUID *luid)
{
    size_t i;
    for (i = 0; i < sizeof privileges / sizeof privileges[0]; i++)
        if (name && strcasecmp(name, privileges[i].name) == 0) {
            luid->LowPart = privileges[i].luid;
            luid->HighPart = 0;
            return TRUE;
        }
    return FALSE;
}

/* Only the pseudo-handle of GetCurrentProcess resolves: a token for this process's user. */
BOOL OpenProcessToken(HANDLE process, DWORD access, HANDLE *token)
{
    if (process != (HANDLE)(intptr_t)-1)
        return FALSE;
    *token = standin_handle_new(HANDLE_TOKEN, getpid(), geteuid());
    return TRUE;
}

BOOL OpenThreadToken(HANDLE thread, DWORD access, BOOL openAsSelf, HANDLE *token)
{
    struct standin_handle *t = standin_handle_get(thread, HANDLE_THREAD);
    long uid = t ? standin_task_uid(t->id) : -1;
    if (uid < 0)
        return FALSE;
    *token = standin_handle_new(HANDLE_TOKEN, t->id, (uid_t)uid);
    return TRUE;
}

BOOL AdjustTokenPrivileges(HANDLE token, BOOL disableAll, void *newState, DWORD length,
    void *previousState, DWORD *returnLength)
{
    return standin_handle_get(token, HANDLE_TOKEN) != NULL;
}

BOOL ImpersonateSelf(int level)
{
    return TRUE;
}

/* TokenUser (1): a TOKEN_USER whose SID follows it in the same buffer; a first call with too
 * small a buffer fails and reports the size. */
BOOL GetTokenInformation(HANDLE token, int infoClass, void *info, DWORD length, DWORD *returnLength)
{
    struct standin_handle *t = standin_handle_get(token, HANDLE_TOKEN);
    struct { void *Sid; DWORD Attributes; } *user = info;
    DWORD size = sizeof *user;
    if (!t || infoClass != 1)
        return FALSE;
    size += standin_user_sid(NULL, t->uid);
    *returnLength = size;
    if (!info || length < size)
        return FALSE;
    user->Sid = (unsigned char *)info + sizeof *user;
    user->Attributes = 0;
    standin_user_sid(user->Sid, t->uid);
    return TRUE;
}

/* WinLocalSystemSid (22) only: S-1-5-18. */
BOOL CreateWellKnownSid(int type, void *domainSid, void *sid, DWORD *size)
{
    DWORD system = 18;
    DWORD need = standin_sid(NULL, 5, 1, &system);
    if (type != 22)
        return FALSE;
    if (!sid || *size < need) {
        *size = need;
        return FALSE;
    }
    *size = need;
    standin_sid(sid, 5, 1, &system);
    return TRUE;
}

static int sid_valid(const unsigned char *sid)
{
    return sid && sid[0] == 1 && sid[1] <= 15;
}

static uint64_t sid_authority(const unsigned char *sid)
{
    uint64_t a = 0;
    int i;
    for (i = 2; i < 8; i++)
        a = a << 8 | sid[i];
    return a;
}

static DWORD sid_sub(const unsigned char *sid, int i)
{
    DWORD v;
    memcpy(&v, sid + 8 + 4 * i, 4);
    return v;
}

/* The S-1-... text, in malloc'd memory that Mono frees (g_free) after copying the string. */
BOOL ConvertSidToStringSid(const unsigned char *sid, char **text)
{
    char *s;
    int i, n;
    if (!sid_valid(sid))
        return FALSE;
    s = malloc(32 + 11 * sid[1]);
    n = sprintf(s, "S-1-%llu", (unsigned long long)sid_authority(sid));
    for (i = 0; i < sid[1]; i++)
        n += sprintf(s + n, "-%u", sid_sub(sid, i));
    *text = s;
    return TRUE;
}

/* S-1-5-18 is SYSTEM in NT AUTHORITY; S-1-22-1-<uid> is that account's login on this machine.
 * When either buffer is too small both lengths are set to the sizes needed (with the NUL). */
BOOL LookupAccountSid(const char *system, const unsigned char *sid, char *name, DWORD *cchName,
    char *domain, DWORD *cchDomain, int *use)
{
    char host[256], pwbuf[4096];
    const char *n, *d;
    struct passwd pw, *found = NULL;
    if (!sid_valid(sid))
        return FALSE;
    if (sid_authority(sid) == 5 && sid[1] == 1 && sid_sub(sid, 0) == 18) {
        n = "SYSTEM";
        d = "NT AUTHORITY";
        *use = 5; /* SidTypeWellKnownGroup */
    } else if (sid_authority(sid) == 22 && sid[1] == 2 && sid_sub(sid, 0) == 1) {
        getpwuid_r(sid_sub(sid, 1), &pw, pwbuf, sizeof pwbuf, &found);
        if (!found)
            return FALSE;
        gethostname(host, sizeof host);
        host[sizeof host - 1] = 0;
        host[strcspn(host, ".")] = 0;
        n = found->pw_name;
        d = host;
        *use = 1; /* SidTypeUser */
    } else {
        return FALSE;
    }
    if (!name || !domain || *cchName <= strlen(n) || *cchDomain <= strlen(d)) {
        *cchName = strlen(n) + 1;
        *cchDomain = strlen(d) + 1;
        return FALSE;
    }
    strcpy(name, n);
    strcpy(domain, d);
    *cchName = strlen(n);
    *cchDomain = strlen(d);
    return TRUE;
}

/* The handle is the full path of the service's pid file (see the ServiceProcess stand-in): no
 * file, no process or a zombie is SERVICE_STOPPED with pid 0, state T is SERVICE_PAUSED, any
 * other state SERVICE_RUNNING. Info level 0 is SC_STATUS_PROCESS_INFO. */
BOOL QueryServiceStatusEx(const char *service, int level, DWORD *status, DWORD size, DWORD *needed)
{
    char path[64], line[512], *paren, state = 0;
    int pid = 0;
    FILE *f;
    if (!service || level != 0)
        return FALSE;
    *needed = 9 * sizeof(DWORD);
    if (size < *needed)
        return FALSE;
    if ((f = fopen(service, "r"))) {
        if (fscanf(f, "%d", &pid) != 1)
            pid = 0;
        fclose(f);
    }
    snprintf(path, sizeof path, "/proc/%d/stat", pid);
    if (pid > 0 && (f = fopen(path, "r"))) {
        if (fgets(line, sizeof line, f) && (paren = strrchr(line, ')')))
            state = paren[2];
        fclose(f);
    }
    memset(status, 0, *needed);
    status[0] = 16; /* SERVICE_WIN32_OWN_PROCESS */
    if (!state || state == 'Z') {
        status[1] = 1;
    } else {
        status[1] = state == 'T' ? 7 : 4;
        status[7] = (DWORD)pid;
    }
    return TRUE;
}
