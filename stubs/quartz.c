/* Stand-in for quartz.dll's AMGetErrorTextW: the text of the HRESULTs that the library returns. */
#include <stdint.h>

static const char *error_text(int32_t hr)
{
    switch ((uint32_t)hr)
    {
        case 0x00000000u: return "No error.";
        case 0x80004005u: return "Unspecified error.";
        case 0x80040216u: return "The requested object was not found.";
        default: return "";
    }
}

/* Writes the text as UTF-16 into buffer, at most maxLen characters with the terminating zero. */
uint32_t AMGetErrorTextW(int32_t hr, uint16_t *buffer, uint32_t maxLen)
{
    const char *text = error_text(hr);
    uint32_t i = 0;
    if (buffer == 0 || maxLen == 0)
        return 0;
    for (; text[i] != 0 && i + 1 < maxLen; i++)
        buffer[i] = (uint16_t)(unsigned char)text[i];
    buffer[i] = 0;
    return i;
}
