/* Stand-in for Windows' mpr.dll: a table of mapped network drives held in memory,
   one remote name per drive letter, filled by WNetAddConnectionW and read by WNetGetConnectionW. */
#include <stdint.h>

#define NO_ERROR 0
#define ERROR_MORE_DATA 234
#define ERROR_NOT_CONNECTED 2250
#define MAX_REMOTE 260

typedef uint16_t WCHAR;

static WCHAR remotes[32][MAX_REMOTE];

static WCHAR *remote_of(const WCHAR *local)
{
    return remotes[local[0] & 31];
}

int WNetAddConnectionW(const WCHAR *remote, const WCHAR *password, const WCHAR *local)
{
    WCHAR *entry = remote_of(local);
    int i = 0;
    (void)password;
    for (; remote[i] != 0 && i < MAX_REMOTE - 1; i++)
        entry[i] = remote[i];
    entry[i] = 0;
    return NO_ERROR;
}

int WNetGetConnectionW(const WCHAR *local, WCHAR *remote, uint32_t *length)
{
    const WCHAR *entry = remote_of(local);
    uint32_t size = 0;
    if (entry[0] == 0)
        return ERROR_NOT_CONNECTED;
    while (entry[size] != 0)
        size++;
    if (*length < size + 1)
    {
        *length = size + 1;
        return ERROR_MORE_DATA;
    }
    for (uint32_t i = 0; i <= size; i++)
        remote[i] = entry[i];
    return NO_ERROR;
}
