/* Stands in for the Windows kernel32 INI-file functions GetPrivateProfileString and
 * WritePrivateProfileString (ANSI), as 004 IniFile.cs and 006 INISupport declare them
 * (DllImport "kernel32", default CharSet Ansi: Mono passes the strings as UTF-8 here). Windows
 * keeps INI text in the ANSI code page and both classes decode the returned bytes as code page
 * 1252, so text is converted from UTF-8 to 1252 on the way in; a backslash in the file name is
 * a path separator. Semantics as on Windows: a null section lists the section names and a null
 * key the key names of a section, each ended by NUL, with a final NUL; the return value counts
 * the characters copied without the last NUL, cut to the buffer; a null value deletes the key,
 * a null key deletes the section; names match case-insensitively; the file is created on the
 * first write. Lines are "[section]" and "key=value", written with CRLF. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const unsigned short cp1252_high[32] = {
    0x20AC, 0, 0x201A, 0x0192, 0x201E, 0x2026, 0x2020, 0x2021, 0x02C6, 0x2030, 0x0160, 0x2039, 0x0152, 0, 0x017D, 0,
    0, 0x2018, 0x2019, 0x201C, 0x201D, 0x2022, 0x2013, 0x2014, 0x02DC, 0x2122, 0x0161, 0x203A, 0x0153, 0, 0x017E, 0x0178};

/* UTF-8 text to a new code page 1252 string (unmappable characters become '?'); NULL stays NULL. */
static char *to1252(const char *s)
{
    if (s == NULL)
        return NULL;
    const unsigned char *p = (const unsigned char *)s;
    char *out = malloc(strlen(s) + 1), *o = out;
    while (*p) {
        unsigned int c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x80 && c < 0xA0)
            c = '?';
        else if (c > 0xFF) {
            unsigned int i, m = '?';
            for (i = 0; i < 32; i++)
                if (cp1252_high[i] == c)
                    m = 0x80 + i;
            c = m;
        }
        *o++ = (char)c;
    }
    *o = 0;
    return out;
}

static int fold(unsigned char c)
{
    if ((c >= 'A' && c <= 'Z') || (c >= 0xC0 && c <= 0xDE && c != 0xD7))
        return c + 0x20;
    return c;
}

/* Case-insensitive compare of a name with the n characters at t. */
static int same(const char *name, const char *t, size_t n)
{
    if (strlen(name) != n)
        return 0;
    for (size_t i = 0; i < n; i++)
        if (fold((unsigned char)name[i]) != fold((unsigned char)t[i]))
            return 0;
    return 1;
}

/* Opens the file, each backslash in its name read as '/'. */
static FILE *openFile(const char *file, const char *mode)
{
    char *path = strdup(file), *p;
    for (p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    FILE *f = fopen(path, mode);
    free(path);
    return f;
}

typedef struct { char **line; int count; } Lines;

static int readLines(const char *file, Lines *l)
{
    l->line = NULL;
    l->count = 0;
    FILE *f = openFile(file, "rb");
    if (f == NULL)
        return 0;
    char *buf = NULL;
    size_t cap = 0;
    ssize_t n;
    while ((n = getline(&buf, &cap, f)) >= 0) {
        while (n > 0 && (buf[n - 1] == '\n' || buf[n - 1] == '\r'))
            buf[--n] = 0;
        l->line = realloc(l->line, sizeof(char *) * (l->count + 1));
        l->line[l->count++] = strdup(buf);
    }
    free(buf);
    fclose(f);
    return 1;
}

static void freeLines(Lines *l)
{
    for (int i = 0; i < l->count; i++)
        free(l->line[i]);
    free(l->line);
}

static void trim(const char **start, size_t *len)
{
    while (*len > 0 && (**start == ' ' || **start == '\t')) {
        (*start)++;
        (*len)--;
    }
    while (*len > 0 && ((*start)[*len - 1] == ' ' || (*start)[*len - 1] == '\t'))
        (*len)--;
}

/* If the line is "[name]", gives the name's start and length. */
static int sectionName(const char *line, const char **name, size_t *len)
{
    const char *s = line;
    size_t n = strlen(s);
    trim(&s, &n);
    if (n < 1 || s[0] != '[')
        return 0;
    const char *end = memchr(s, ']', n);
    *name = s + 1;
    *len = end ? (size_t)(end - s - 1) : n - 1;
    trim(name, len);
    return 1;
}

/* If the line holds a key (not a comment or a blank), gives the key's start and length. */
static int keyName(const char *line, const char **name, size_t *len)
{
    const char *s = line;
    size_t n = strlen(s);
    trim(&s, &n);
    if (n == 0 || s[0] == ';')
        return 0;
    const char *eq = memchr(s, '=', n);
    *name = s;
    *len = eq ? (size_t)(eq - s) : n;
    trim(name, len);
    return 1;
}

/* Index of the section's header line, or -1; *end is set to the line after its last line. */
static int findSection(Lines *l, const char *section, int *end)
{
    const char *name;
    size_t len;
    for (int i = 0; i < l->count; i++) {
        if (sectionName(l->line[i], &name, &len) && same(section, name, len)) {
            int j = i + 1;
            while (j < l->count && !sectionName(l->line[j], &name, &len))
                j++;
            *end = j;
            return i;
        }
    }
    return -1;
}

static int findKey(Lines *l, int from, int to, const char *key)
{
    const char *name;
    size_t len;
    for (int i = from; i < to; i++)
        if (keyName(l->line[i], &name, &len) && same(key, name, len))
            return i;
    return -1;
}

/* Copies a list of names (each NUL-ended) into the buffer as Windows does. */
static int putName(char *buf, unsigned int size, unsigned int *pos, const char *name, size_t len)
{
    if (*pos + len + 2 > size) {
        if (size < 2)
            return 0;
        len = size - 2 - *pos;
        memcpy(buf + *pos, name, len);
        buf[size - 2] = buf[size - 1] = 0;
        *pos = size - 2;
        return 0;
    }
    memcpy(buf + *pos, name, len);
    *pos += len;
    buf[(*pos)++] = 0;
    buf[*pos] = 0;
    return 1;
}

unsigned int GetPrivateProfileString(const char *section8, const char *key8, const char *default8,
                                     char *buf, unsigned int size, const char *file)
{
    char *section = to1252(section8), *key = to1252(key8), *def = to1252(default8);
    Lines l;
    unsigned int pos = 0;
    const char *name;
    size_t len;
    int end, i, found = 0;

    if (buf == NULL || size == 0)
        goto done;
    buf[0] = 0;
    readLines(file, &l);
    if (section == NULL) {
        for (i = 0; i < l.count; i++)
            if (sectionName(l.line[i], &name, &len) && !putName(buf, size, &pos, name, len))
                break;
        found = 1;
    } else if ((i = findSection(&l, section, &end)) >= 0 && key == NULL) {
        for (i = i + 1; i < end; i++)
            if (keyName(l.line[i], &name, &len) && !putName(buf, size, &pos, name, len))
                break;
        found = 1;
    } else if (i >= 0 && (i = findKey(&l, i + 1, end, key)) >= 0) {
        const char *eq = strchr(l.line[i], '=');
        name = eq ? eq + 1 : "";
        len = strlen(name);
        trim(&name, &len);
        if (len > 1 && (name[0] == '"' || name[0] == '\'') && name[len - 1] == name[0]) {
            name++;
            len -= 2;
        }
        found = 1;
    }
    if (found && key != NULL && section != NULL) {
        pos = len < size ? len : size - 1;
        memcpy(buf, name, pos);
        buf[pos] = 0;
    } else if (!found && key != NULL) {
        /* Not found: the default, without trailing blanks. */
        name = def ? def : "";
        len = strlen(name);
        while (len > 0 && name[len - 1] == ' ')
            len--;
        pos = len < size ? len : size - 1;
        memcpy(buf, name, pos);
        buf[pos] = 0;
    } else if (!found && size > 1) {
        buf[1] = 0;
    }
    freeLines(&l);
done:
    free(section);
    free(key);
    free(def);
    return pos;
}

int WritePrivateProfileString(const char *section8, const char *key8, const char *value8, const char *file)
{
    char *section = to1252(section8), *key = to1252(key8), *value = to1252(value8);
    Lines l;
    int ok = 1, end, s, k, i;

    if (section == NULL) {
        free(key);
        free(value);
        return 0;
    }
    readLines(file, &l);
    s = findSection(&l, section, &end);
    if (key == NULL) {
        if (s >= 0) { /* delete the section with all its keys */
            for (i = s; i < end; i++)
                free(l.line[i]);
            memmove(l.line + s, l.line + end, sizeof(char *) * (l.count - end));
            l.count -= end - s;
        }
    } else if (value == NULL) {
        if (s >= 0 && (k = findKey(&l, s + 1, end, key)) >= 0) {
            free(l.line[k]);
            memmove(l.line + k, l.line + k + 1, sizeof(char *) * (l.count - k - 1));
            l.count--;
        }
    } else {
        char *line = malloc(strlen(key) + strlen(value) + 2);
        sprintf(line, "%s=%s", key, value);
        if (s < 0) { /* a new section at the end of the file */
            l.line = realloc(l.line, sizeof(char *) * (l.count + 2));
            l.line[l.count] = malloc(strlen(section) + 3);
            sprintf(l.line[l.count++], "[%s]", section);
            l.line[l.count++] = line;
        } else if ((k = findKey(&l, s + 1, end, key)) >= 0) {
            free(l.line[k]);
            l.line[k] = line;
        } else { /* a new key after the last non-blank line of the section */
            while (end > s + 1 && l.line[end - 1][strspn(l.line[end - 1], " \t")] == 0)
                end--;
            l.line = realloc(l.line, sizeof(char *) * (l.count + 1));
            memmove(l.line + end + 1, l.line + end, sizeof(char *) * (l.count - end));
            l.line[end] = line;
            l.count++;
        }
    }
    if (s >= 0 || (key != NULL && value != NULL)) {
        FILE *f = openFile(file, "wb");
        if (f == NULL)
            ok = 0;
        else {
            for (i = 0; i < l.count; i++)
                fprintf(f, "%s\r\n", l.line[i]);
            ok = fclose(f) == 0;
        }
    }
    freeLines(&l);
    free(section);
    free(key);
    free(value);
    return ok;
}
