/*
 * Stand-in for shell32.dll (Windows), for invoke.exe, which 001 generates.
 * SHGetFolderPath knows CSIDL_COMMON_DOCUMENTS (the public documents folder) only:
 * on this machine it is $TMPDIR/CommonDocuments (or /tmp/CommonDocuments),
 * created when CSIDL_FLAG_CREATE is given.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

#define CSIDL_COMMON_DOCUMENTS 0x002e
#define CSIDL_FLAG_CREATE      0x8000
#define S_OK                   0
#define E_FAIL                 ((int)0x80004005)
#define E_INVALIDARG           ((int)0x80070057)
#define MAX_PATH               260

int SHGetFolderPath(intptr_t hwndOwner, int nFolder, intptr_t hToken, unsigned int dwFlags, char *pszPath)
{
    (void)hwndOwner; (void)hToken; (void)dwFlags;
    if ((nFolder & 0xff) != CSIDL_COMMON_DOCUMENTS || pszPath == NULL)
        return E_INVALIDARG;

    const char *tmp = getenv("TMPDIR");
    snprintf(pszPath, MAX_PATH, "%s/CommonDocuments", (tmp && *tmp) ? tmp : "/tmp");
    if ((nFolder & CSIDL_FLAG_CREATE) && mkdir(pszPath, 0777) != 0) {
        struct stat st;
        if (stat(pszPath, &st) != 0 || !S_ISDIR(st.st_mode))
            return E_FAIL;
    }
    return S_OK;
}
