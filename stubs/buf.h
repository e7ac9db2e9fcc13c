/* A growing text buffer, shared by the stand-ins' writers (stubs/ace, stubs/odgeom). */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

typedef struct { char *s; size_t n, cap; } buf;
static void put(buf *b, const char *fmt, ...)
{
    va_list a, c;
    va_start(a, fmt);
    va_copy(c, a);
    int k = vsnprintf(NULL, 0, fmt, c);
    va_end(c);
    if (b->n + k + 1 > b->cap) b->s = realloc(b->s, b->cap = 2 * (b->n + k + 1));
    vsnprintf(b->s + b->n, k + 1, fmt, a);
    b->n += k;
    va_end(a);
}
