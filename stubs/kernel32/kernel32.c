/*
 * Stand-in for the two functions of Windows' kernel32.dll that SQLStarter calls through P/Invoke
 * (NativeMethods): GetPrivateProfileString and GetDiskFreeSpaceEx. Mono maps "kernel32.dll" to this
 * library (libkernel32.so) through the dllmap in SQLStarter.exe.config; .NET Framework ignores the map.
 * Windows paths may use '\', which is taken as '/'.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/statvfs.h>

static void to_unix_path(char *path)
{
    for (; *path; path++)
        if (*path == '\\')
            *path = '/';
}

static char *trim(char *text)
{
    char *end;
    while (isspace((unsigned char)*text))
        text++;
    end = text + strlen(text);
    while (end > text && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return text;
}

/* Reads the whole file as 8-bit text; a UTF-16LE file (BOM FF FE) is narrowed to its low bytes. */
static char *read_text(const char *fileName)
{
    char *path = strdup(fileName), *data = NULL;
    long length;
    FILE *file;
    to_unix_path(path);
    file = fopen(path, "rb");
    free(path);
    if (!file)
        return NULL;
    fseek(file, 0, SEEK_END);
    length = ftell(file);
    rewind(file);
    data = calloc(1, length + 1);
    if (data && fread(data, 1, length, file) != (size_t)length)
        length = 0;
    fclose(file);
    if (data && length >= 2 && (unsigned char)data[0] == 0xFF && (unsigned char)data[1] == 0xFE) {
        long i;
        for (i = 2; i + 1 < length; i += 2)
            data[i / 2 - 1] = data[i];
        data[i / 2 - 1] = '\0';
    } else if (data && length >= 3 && memcmp(data, "\xEF\xBB\xBF", 3) == 0) {
        memmove(data, data + 3, length - 2);
    }
    return data;
}

/* Copies the value of key in section (both compared case-blind) or the default into retVal; returns its length. */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *retVal, int size, const char *filePath)
{
    const char *found = def ? def : "";
    char *text = (section && key && filePath) ? read_text(filePath) : NULL;
    char *line, *next, *value = NULL;
    int inSection = 0, length;

    for (line = text; line && !value; line = next) {
        char *equals;
        next = strchr(line, '\n');
        if (next)
            *next++ = '\0';
        line = trim(line);
        if (*line == '[') {
            char *close = strchr(line, ']');
            if (close)
                *close = '\0';
            inSection = strcasecmp(trim(line + 1), section) == 0;
        } else if (inSection && *line != ';' && (equals = strchr(line, '=')) != NULL) {
            *equals = '\0';
            if (strcasecmp(trim(line), key) == 0)
                value = trim(equals + 1);
        }
    }
    if (value) {
        size_t valueLength = strlen(value);
        if (valueLength >= 2 && (value[0] == '"' || value[0] == '\'') && value[valueLength - 1] == value[0]) {
            value[valueLength - 1] = '\0';
            value++;
        }
        found = value;
    }
    if (size <= 0) {
        free(text);
        return 0;
    }
    length = (int)strlen(found);
    if (length > size - 1)
        length = size - 1;
    memcpy(retVal, found, length);
    retVal[length] = '\0';
    free(text);
    return length;
}

/* Free and total bytes of the file system that holds the directory (UTF-16 name, as CharSet.Unicode passes it). */
int GetDiskFreeSpaceEx(const uint16_t *directoryName, uint64_t *freeBytesAvailable, uint64_t *totalNumberOfBytes, uint64_t *totalNumberOfFreeBytes)
{
    char path[4096];
    size_t i = 0;
    struct statvfs stat;

    if (directoryName)
        for (; directoryName[i] && i < sizeof(path) - 1; i++)
            path[i] = directoryName[i] < 0x80 ? (char)directoryName[i] : '?';
    path[i] = '\0';
    if (i == 0)
        strcpy(path, ".");
    to_unix_path(path);
    if (statvfs(path, &stat) != 0)
        return 0;
    if (freeBytesAvailable)
        *freeBytesAvailable = (uint64_t)stat.f_bavail * stat.f_frsize;
    if (totalNumberOfBytes)
        *totalNumberOfBytes = (uint64_t)stat.f_blocks * stat.f_frsize;
    if (totalNumberOfFreeBytes)
        *totalNumberOfFreeBytes = (uint64_t)stat.f_bfree * stat.f_frsize;
    return 1;
}
