/* Stand-in for NVRLog.dll, the log library DebugView.cs declares (Log_Write). Each call appends one
   line to <app>_<yyyymmdd>.log in the folder "log" beside this library (created when missing).
   The three strings are read up to their terminating NUL byte. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

int Log_Write(const char *szAppName, int eType, const char *szStringID, const char *szArg)
{
    Dl_info info;
    char dir[4096], path[4200];
    const char *slash;
    time_t now = time(NULL);
    struct tm tm;
    FILE *f;

    if (!dladdr((void *)Log_Write, &info) || !info.dli_fname || !(slash = strrchr(info.dli_fname, '/')))
        return -1;
    snprintf(dir, sizeof(dir), "%.*s/log", (int)(slash - info.dli_fname), info.dli_fname);
    mkdir(dir, 0777);
    localtime_r(&now, &tm);
    snprintf(path, sizeof(path), "%s/%s_%04d%02d%02d.log", dir, szAppName ? szAppName : "",
             tm.tm_year + 1900, tm.tm_mon + 1, tm.tm_mday);
    if (!(f = fopen(path, "a")))
        return -1;
    fprintf(f, "%02d:%02d:%02d %d %s %s\n", tm.tm_hour, tm.tm_min, tm.tm_sec, eType,
            szStringID ? szStringID : "", szArg ? szArg : "");
    fclose(f);
    return 0;
}
