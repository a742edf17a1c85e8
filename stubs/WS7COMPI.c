/*
 * Stand-in for the native activation library WS7COMPI.dll, which cannot be had here. It is built
 * as libWS7COMPI.so so that the tool's DllImport declarations load it under Mono on Linux.
 * The system number is computed from this machine's identity; the licence checks always refuse.
 */
#include <stdio.h>
#include <unistd.h>

/* Reports the activation command available. */
int _WS7COMPI_CommandAvailable(const char *path, int *command)
{
    (void)path;
    *command = 1;
    return 1;
}

/* Licence check: no licence is ever found activated (non-zero), and the key buffer stays empty. */
int IsAppActivated(const char *path, const char *licenseFile, char *licenseKey)
{
    (void)path;
    (void)licenseFile;
    (void)licenseKey;
    return 1;
}

/* Activation key check: never 1, so no key is accepted. */
int _WS7COMPI_Check(const char *serial, const char *sysNr, const char *activationKey)
{
    (void)serial;
    (void)sysNr;
    (void)activationKey;
    return 0;
}

/* Writes an FNV-1a hash of /etc/machine-id (else the host name) as 8 hex digits, then the suffix. */
int _WS7COMPI_GetSys(const char *path, const char *suffix, char *sysNr)
{
    char identity[256] = "";
    unsigned int hash = 2166136261u;
    FILE *file = fopen("/etc/machine-id", "r");
    (void)path;

    if (file == NULL || fgets(identity, sizeof identity, file) == NULL)
    {
        gethostname(identity, sizeof identity - 1);
    }
    if (file != NULL)
    {
        fclose(file);
    }
    if (identity[0] == '\0')
    {
        return -1;
    }
    for (const char *c = identity; *c != '\0' && *c != '\n'; c++)
    {
        hash = (hash ^ (unsigned char)*c) * 16777619u;
    }
    sprintf(sysNr, "%08X%s", hash, suffix);
    return 0;
}
