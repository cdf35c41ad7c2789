/* Stand-in for the Windows DLL shell32.dll (built as libshell32.so for Mono on Linux): Linux
 * files carry no Windows icons, so ExtractIconEx and SHGetFileInfo find none and the caller
 * falls back to its default icons. */
#include "standin.h"

/* The number of icons extracted: none. */
unsigned int ExtractIconEx(const char *file, int index, HANDLE *large, HANDLE *small, unsigned int count)
{
    return 0;
}

/* SHFILEINFO begins with hIcon; with no icon it stays NULL and the call fails (0). */
uintptr_t SHGetFileInfo(const char *path, DWORD attributes, HANDLE *info, unsigned int size, unsigned int flags)
{
    if (info)
        *info = NULL;
    return 0;
}
