/* Stand-in for the TSC label printer's native library TSCLib.dll (the printer is a device, not here):
 * only the entry points that 014's PrintBarcode.TSCBarcodePrint calls through BaseTSCPrint. Nothing is
 * printed; each call is appended as one line ("name arg,arg,...") to the file that the environment
 * variable TSCLIB_OUT names, so a test or a run can read the label commands back. Without TSCLIB_OUT
 * the calls are kept nowhere. Every call returns 1. Mono maps TSCLib.dll to libTSCLib.so through
 * AutoScaleBarcodePrintSystemClass.dll.config; 014's project builds it with gcc. */
#include <stdio.h>
#include <stdlib.h>
#include <stdarg.h>

static int keep(const char *fmt, ...)
{
    const char *path = getenv("TSCLIB_OUT");
    FILE *f;
    va_list ap;
    if (path == NULL || *path == '\0') return 1;
    f = fopen(path, "a");
    if (f == NULL) return 0;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    fclose(f);
    return 1;
}

#define S(s) ((s) ? (s) : "")

int openport(const char *port) { return keep("openport %s", S(port)); }
int closeport(void) { return keep("closeport"); }
int clearbuffer(void) { return keep("clearbuffer"); }
int sendcommand(const char *command) { return keep("sendcommand %s", S(command)); }
int printlabel(const char *a, const char *b) { return keep("printlabel %s,%s", S(a), S(b)); }

int setup(const char *width, const char *height, const char *speed, const char *density,
          const char *sensor, const char *vertical, const char *pchar)
{
    return keep("setup %s,%s,%s,%s,%s,%s,%s", S(width), S(height), S(speed), S(density), S(sensor), S(vertical), S(pchar));
}

int barcode(const char *x, const char *y, const char *codeType, const char *height, const char *readable,
            const char *rotation, const char *narrow, const char *wide, const char *code)
{
    return keep("barcode %s,%s,\"%s\",%s,%s,%s,%s,%s,\"%s\"", S(x), S(y), S(codeType), S(height), S(readable),
                S(rotation), S(narrow), S(wide), S(code));
}

int windowsfont(int x, int y, int fontHeight, int rotation, int fontStyle, int fontUnderline,
                const char *faceName, const char *content)
{
    return keep("windowsfont %d,%d,%d,%d,%d,%d,\"%s\",\"%s\"", x, y, fontHeight, rotation, fontStyle, fontUnderline,
                S(faceName), S(content));
}
