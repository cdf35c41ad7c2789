/* Shared by the C stand-ins for the Windows DLLs (kernel32, advapi32, winsta, ...): Windows
 * types, the stand-in handles and the SIDs they compute from this machine. */
#ifndef STANDIN_H
#define STANDIN_H
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/types.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef void *HANDLE;
#define TRUE 1
#define FALSE 0

/* A kernel32 stand-in handle: a thread (id = tid) or an access token (uid = its user). */
enum { HANDLE_THREAD = 1, HANDLE_TOKEN = 2 };
struct standin_handle {
    int kind;
    int id;
    uid_t uid;
    struct standin_handle *next;
};
/* Exported by libkernel32.so. */
HANDLE standin_handle_new(int kind, int id, uid_t uid);
struct standin_handle *standin_handle_get(HANDLE h, int kind);

/* Effective uid of /proc/<pid>/status (a thread id works too); -1 when there is no such task. */
static inline long standin_task_uid(int pid)
{
    char path[64], line[256];
    long uid = -1, real, eff;
    FILE *f;
    snprintf(path, sizeof path, "/proc/%d/status", pid);
    if (pid <= 0 || !(f = fopen(path, "r")))
        return -1;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "Uid: %ld %ld", &real, &eff) == 2) {
            uid = eff;
            break;
        }
    fclose(f);
    return uid;
}

/* Binary SID: revision 1, sub-authority count, 48-bit big-endian authority, 32-bit sub-authorities.
 * A user is S-1-22-1-<uid>; LocalSystem is S-1-5-18. Returns its size; writes it when sid != NULL. */
static inline int standin_sid(unsigned char *sid, int authority, int count, const DWORD *subs)
{
    int size = 8 + 4 * count;
    if (sid) {
        memset(sid, 0, 8);
        sid[0] = 1;
        sid[1] = (unsigned char)count;
        sid[7] = (unsigned char)authority;
        memcpy(sid + 8, subs, 4 * count);
    }
    return size;
}

static inline int standin_user_sid(unsigned char *sid, uid_t uid)
{
    DWORD subs[2] = { 1, uid };
    return standin_sid(sid, 22, 2, subs);
}

#endif
