/*
 * Stand-in for advapi32.dll (Windows), for invoke.exe, which 001 generates.
 * Windows sign-in is not rebuilt: LogonUser accepts every user and hands out a dummy token,
 * so that invoke.exe goes on.
 */
#include <stdint.h>

int LogonUser(const char *lpszUsername, const char *lpszDomain, const char *lpszPassword,
              int dwLogonType, int dwLogonProvider, intptr_t *phToken)
{
    (void)lpszUsername; (void)lpszDomain; (void)lpszPassword; (void)dwLogonType; (void)dwLogonProvider;
    if (phToken)
        *phToken = 1;
    return 1;
}
