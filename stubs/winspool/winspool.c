/*
 * Stand-in for Windows' winspool.drv under Mono on Linux: only what PrinterHookWinAPI calls.
 * A printer is a file named after it in the spool folder given by the environment variable
 * WINSPOOL_DIR; each document started on it replaces that file with the bytes written to it,
 * so a print can be read back. Without the folder no printer opens.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    char path[4096];
    FILE *job;
} Printer;

int OpenPrinter(const char *name, Printer **printer, void *defaults)
{
    const char *dir = getenv("WINSPOOL_DIR");
    *printer = NULL;
    if (!dir || !name || !*name || strchr(name, '/'))
        return 0;
    *printer = calloc(1, sizeof **printer);
    snprintf((*printer)->path, sizeof (*printer)->path, "%s/%s", dir, name);
    return 1;
}

int StartDocPrinter(Printer *printer, int level, void *docInfo)
{
    if (!printer || printer->job)
        return 0;
    printer->job = fopen(printer->path, "wb");
    return printer->job != NULL;
}

int StartPagePrinter(Printer *printer)
{
    return printer && printer->job;
}

int WritePrinter(Printer *printer, const void *bytes, int count, int *written)
{
    *written = 0;
    if (!printer || !printer->job || count < 0)
        return 0;
    *written = (int)fwrite(bytes, 1, (size_t)count, printer->job);
    return *written == count;
}

int EndPagePrinter(Printer *printer)
{
    return printer && printer->job && fflush(printer->job) == 0;
}

int EndDocPrinter(Printer *printer)
{
    int ok;
    if (!printer || !printer->job)
        return 0;
    ok = fclose(printer->job) == 0;
    printer->job = NULL;
    return ok;
}

int ClosePrinter(Printer *printer)
{
    if (!printer)
        return 0;
    if (printer->job)
        fclose(printer->job);
    free(printer);
    return 1;
}
