/* Stand-in for Windows' psapi.dll, built to libpsapi.so beside each program: EmptyWorkingSet
 * hands the process's free heap memory back to the system (malloc_trim) and returns non-zero,
 * as the Windows call does on success. Both programs use it. */
#include <malloc.h>

int EmptyWorkingSet(void *process)
{
    (void)process;
    malloc_trim(0);
    return 1;
}
