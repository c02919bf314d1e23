/*
 * Stand-in for Windows' kernel32 GlobalMemoryStatusEx under Mono on Linux (the one kernel32
 * function that OSInfo calls), answered from /proc/meminfo and /proc/self/status.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct {
    uint32_t dwLength;
    uint32_t dwMemoryLoad;
    uint64_t ullTotalPhys;
    uint64_t ullAvailPhys;
    uint64_t ullTotalPageFile;
    uint64_t ullAvailPageFile;
    uint64_t ullTotalVirtual;
    uint64_t ullAvailVirtual;
    uint64_t ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

/* The value in kB of "key:" in a /proc file, in bytes. */
static uint64_t read_kb(const char *file, const char *key)
{
    char line[256];
    unsigned long long kb = 0;
    size_t len = strlen(key);
    FILE *f = fopen(file, "r");
    if (!f)
        return 0;
    while (fgets(line, sizeof line, f))
        if (strncmp(line, key, len) == 0 && line[len] == ':') {
            sscanf(line + len + 1, "%llu", &kb);
            break;
        }
    fclose(f);
    return (uint64_t)kb * 1024;
}

int GlobalMemoryStatusEx(MEMORYSTATUSEX *m)
{
    if (!m || m->dwLength != sizeof *m)
        return 0;
    m->ullTotalPhys = read_kb("/proc/meminfo", "MemTotal");
    m->ullAvailPhys = read_kb("/proc/meminfo", "MemAvailable");
    m->ullTotalPageFile = m->ullTotalPhys + read_kb("/proc/meminfo", "SwapTotal");
    m->ullAvailPageFile = m->ullAvailPhys + read_kb("/proc/meminfo", "SwapFree");
    m->ullTotalVirtual = sizeof(void *) == 8 ? (uint64_t)1 << 47 : (uint64_t)1 << 31;
    m->ullAvailVirtual = m->ullTotalVirtual - read_kb("/proc/self/status", "VmSize");
    m->ullAvailExtendedVirtual = 0;
    m->dwMemoryLoad = m->ullTotalPhys ? (uint32_t)(100 * (m->ullTotalPhys - m->ullAvailPhys) / m->ullTotalPhys) : 0;
    return 1;
}
