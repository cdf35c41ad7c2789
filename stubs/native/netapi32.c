/* Stand-in for the Windows DLL netapi32.dll (built as libnetapi32.so for Mono on Linux):
 * NetUserEnum level 2 lists this machine's accounts from /etc/passwd and /etc/shadow as
 * USER_INFO_2 records with UTF-16 strings; NetApiBufferFree frees the buffer. */
#include <pwd.h>
#include <shadow.h>
#include <stdlib.h>
#include <time.h>
#include "standin.h"

typedef uint16_t WCHAR;

/* Laid out as Windows (and DalvaRio.Core's USER_INFO_2) lays it out. */
typedef struct {
    WCHAR *name, *password;
    DWORD password_age, priv;
    WCHAR *home_dir, *comment;
    DWORD flags;
    WCHAR *script_path;
    DWORD auth_flags;
    WCHAR *full_name, *usr_comment, *parms, *workstations;
    DWORD last_logon, last_logoff, acct_expires, max_storage, units_per_week;
    unsigned char *logon_hours;
    DWORD bad_pw_count, num_logons;
    WCHAR *logon_server;
    DWORD country_code, code_page;
} USER_INFO_2;

#define UF_SCRIPT 0x0001
#define UF_ACCOUNTDISABLE 0x0002
#define UF_PASSWD_NOTREQD 0x0020
#define UF_NORMAL_ACCOUNT 0x0200
#define NERR_Success 0
#define ERROR_INVALID_LEVEL 124

/* Copies UTF-8 text as NUL-terminated UTF-16 to *out and advances it; without *out only counts. */
static size_t put_utf16(WCHAR **out, const char *s, size_t n)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t units = 1;
    WCHAR *o = *out;
    while (n && *p) {
        uint32_t c = *p;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        for (p++, n--; more && n && (*p & 0xC0) == 0x80; more--, p++, n--)
            c = c << 6 | (*p & 0x3F);
        if (c >= 0x10000) {
            if (o) { *o++ = 0xD800 | ((c - 0x10000) >> 10); *o++ = 0xDC00 | (c & 0x3FF); }
            units += 2;
        } else {
            if (o) *o++ = (WCHAR)c;
            units++;
        }
    }
    if (o) {
        *o++ = 0;
        *out = o;
    }
    return units;
}

/* Fills one record (strings into *text) or, with info NULL, returns the bytes its strings need. */
static size_t user(USER_INFO_2 *info, WCHAR **text, const struct passwd *pw)
{
    struct spwd *sp = getspnam(pw->pw_name);
    const char *pass = sp ? sp->sp_pwdp : pw->pw_passwd;
    const char *host = "\\\\*";
    size_t gecos = strcspn(pw->pw_gecos, ",");
    WCHAR *none = NULL, **t = info ? text : &none;
    size_t units = 0;
    if (info) {
        memset(info, 0, sizeof *info);
        info->name = *t;
    }
    units += put_utf16(t, pw->pw_name, (size_t)-1);
    if (info) info->home_dir = *t;
    units += put_utf16(t, pw->pw_dir, (size_t)-1);
    if (info) info->full_name = *t;
    units += put_utf16(t, pw->pw_gecos, gecos);
    if (info) info->comment = info->script_path = info->usr_comment = info->parms = info->workstations = *t;
    units += put_utf16(t, "", 0);
    if (info) info->logon_server = *t;
    units += put_utf16(t, host, (size_t)-1);
    if (!info)
        return units * sizeof(WCHAR);
    info->priv = pw->pw_uid == 0 ? 2 : 1; /* USER_PRIV_ADMIN : USER_PRIV_USER */
    info->flags = UF_SCRIPT | UF_NORMAL_ACCOUNT;
    if (pass[0] == '!' || pass[0] == '*')
        info->flags |= UF_ACCOUNTDISABLE;
    if (pass[0] == 0)
        info->flags |= UF_PASSWD_NOTREQD;
    if (sp && sp->sp_lstchg > 0)
        info->password_age = (DWORD)(time(NULL) - sp->sp_lstchg * 86400L);
    info->acct_expires = sp && sp->sp_expire > 0 ? (DWORD)(sp->sp_expire * 86400L) : 0xFFFFFFFF; /* TIMEQ_FOREVER */
    info->max_storage = 0xFFFFFFFF; /* USER_MAXSTORAGE_UNLIMITED */
    info->units_per_week = 168;
    return 0;
}

/* Returns every account in one buffer (records first, then their strings), so no ERROR_MORE_DATA. */
DWORD NetUserEnum(const WCHAR *server, DWORD level, DWORD filter, unsigned char **buf, DWORD prefmaxlen,
    DWORD *entriesRead, DWORD *totalEntries, DWORD *resumeHandle)
{
    struct passwd *pw;
    size_t count = 0, strings = 0, i = 0;
    WCHAR *text;
    USER_INFO_2 *infos;
    if (level != 2)
        return ERROR_INVALID_LEVEL;
    setpwent();
    while ((pw = getpwent())) {
        count++;
        strings += user(NULL, NULL, pw);
    }
    infos = malloc(count * sizeof *infos + strings + 1);
    text = (WCHAR *)(infos + count);
    setpwent();
    while (i < count && (pw = getpwent()))
        user(&infos[i++], &text, pw);
    endpwent();
    *buf = (unsigned char *)infos;
    *entriesRead = *totalEntries = (DWORD)i;
    if (resumeHandle)
        *resumeHandle = 0;
    return NERR_Success;
}

DWORD NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}
