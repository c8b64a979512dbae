/* Stand-in for the Windows SetupPackageTool.dll that PosUpdate calls (it can't be had):
 * SetupRenameDirectory moves a file or folder, SetupCopyDirectory copies one (folders recursively,
 * overwriting files). Paths come as Windows paths, so '\' is read as a separator. Results are a
 * 4-byte BOOL. Built by PosUpdate/PosUpdate.csproj into libSetupPackageTool.so. */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static char *unix_path(const char *path)
{
    char *s = strdup(path ? path : ""), *p;
    for (p = s; *p; p++)
        if (*p == '\\') *p = '/';
    return s;
}

static int copy_file(const char *from, const char *to)
{
    char buf[65536];
    size_t n;
    int ok = 1;
    FILE *in = fopen(from, "rb"), *out;
    if (!in) return 0;
    out = fopen(to, "wb");
    if (!out) { fclose(in); return 0; }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0)
        if (fwrite(buf, 1, n, out) != n) { ok = 0; break; }
    if (ferror(in)) ok = 0;
    fclose(in);
    if (fclose(out) != 0) ok = 0;
    return ok;
}

/* Copies (or, with remove_source, moves) a file or folder tree. */
static int copy_tree(const char *from, const char *to, int remove_source)
{
    struct stat st;
    DIR *dir;
    struct dirent *e;
    int ok = 1;
    if (stat(from, &st) != 0) return 0;
    if (!S_ISDIR(st.st_mode))
        return copy_file(from, to) && (!remove_source || remove(from) == 0);
    if (mkdir(to, 0755) != 0 && errno != EEXIST) return 0;
    if (!(dir = opendir(from))) return 0;
    while ((e = readdir(dir)) != NULL) {
        char *a, *b;
        if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
        if (asprintf(&a, "%s/%s", from, e->d_name) < 0) { ok = 0; break; }
        if (asprintf(&b, "%s/%s", to, e->d_name) < 0) { free(a); ok = 0; break; }
        if (!copy_tree(a, b, remove_source)) ok = 0;
        free(a);
        free(b);
    }
    closedir(dir);
    return ok && (!remove_source || remove(from) == 0);
}

int SetupCopyDirectory(const char *oldDirectory, const char *newDirectory)
{
    char *from = unix_path(oldDirectory), *to = unix_path(newDirectory);
    int ok = copy_tree(from, to, 0);
    free(from);
    free(to);
    return ok;
}

int SetupRenameDirectory(const char *oldDirectory, const char *newDirectory)
{
    char *from = unix_path(oldDirectory), *to = unix_path(newDirectory);
    int ok = rename(from, to) == 0;
    if (!ok && errno == EXDEV) ok = copy_tree(from, to, 1); /* another file system */
    free(from);
    free(to);
    return ok;
}
