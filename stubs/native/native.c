/*
 * Stand-in, on Linux, for the agent's native helper library (Melmeto.Csua.Mac.Native) and for the
 * few calls of macOS system libraries that Native.cs and OsLog make (System, CoreFoundation,
 * Foundation, Security). One library serves them all; the build installs it under each name.
 *
 * Keychain items are files under $HOME/.csua-keychain/<service hex>/<account hex>.
 * os_log lines are written to standard error.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

enum { errSecSuccess = 0, errSecNoSuchKeychain = -25294, errSecDuplicateItem = -25299,
       errSecItemNotFound = -25300, errSecIO = -36 };

/* A CoreFoundation object: CFData (bytes) or CFString (UTF-16 units). */
typedef struct { int32_t kind; int64_t length; uint8_t bytes[]; } cf_object;

void CFRelease(void *cf) { free(cf); }

static cf_object *cf_new(int32_t kind, int64_t length, size_t size) {
    cf_object *cf = malloc(sizeof(cf_object) + size);
    if (cf) { cf->kind = kind; cf->length = length; }
    return cf;
}

/* ---- keychain ---- */

static void hex(char *out, const uint8_t *in, int length) {
    for (int i = 0; i < length; i++) sprintf(out + 2 * i, "%02x", in[i]);
    out[2 * length] = 0;
}

/* Builds $HOME/.csua-keychain/<service>/<account>; creates the folders when asked. */
static int item_path(char *path, size_t size, const uint8_t *service, int serviceLength,
                     const uint8_t *account, int accountLength, int create) {
    const char *home = getenv("HOME");
    char serviceHex[2 * 256 + 1], accountHex[2 * 256 + 1];
    if (!home || serviceLength > 256 || accountLength > 256) return errSecNoSuchKeychain;
    hex(serviceHex, service, serviceLength);
    hex(accountHex, account, accountLength);
    snprintf(path, size, "%s/.csua-keychain", home);
    if (create) mkdir(path, 0700);
    snprintf(path, size, "%s/.csua-keychain/%s", home, serviceHex);
    if (create) mkdir(path, 0700);
    snprintf(path, size, "%s/.csua-keychain/%s/%s", home, serviceHex, accountHex);
    return errSecSuccess;
}

int32_t GetGenericPassword(const uint8_t *service, int serviceLength, const uint8_t *account,
                           int accountLength, void **cfData, int *dataLength) {
    char path[4096];
    int status = item_path(path, sizeof path, service, serviceLength, account, accountLength, 0);
    *cfData = NULL;
    *dataLength = 0;
    if (status) return status;
    FILE *file = fopen(path, "rb");
    if (!file) return errno == ENOENT ? errSecItemNotFound : errSecIO;
    fseek(file, 0, SEEK_END);
    long length = ftell(file);
    fseek(file, 0, SEEK_SET);
    cf_object *data = cf_new(1, length, length);
    if (!data || fread(data->bytes, 1, length, file) != (size_t)length) {
        fclose(file);
        free(data);
        return errSecIO;
    }
    fclose(file);
    *cfData = data;
    *dataLength = (int)length;
    return errSecSuccess;
}

void GetCFDataBytes(void *source, uint8_t *dest, int destLength) {
    cf_object *data = source;
    memcpy(dest, data->bytes, destLength < data->length ? destLength : data->length);
}

/* Like adding a keychain item: an existing item is not overwritten. */
int32_t SetGenericPassword(const uint8_t *service, int serviceLength, const uint8_t *account,
                           int accountLength, const uint8_t *data, int dataLength, int isPublic) {
    char path[4096];
    int status = item_path(path, sizeof path, service, serviceLength, account, accountLength, 1);
    if (status) return status;
    if (access(path, F_OK) == 0) return errSecDuplicateItem;
    FILE *file = fopen(path, "wb");
    if (!file) return errSecIO;
    size_t written = fwrite(data, 1, dataLength, file);
    fclose(file);
    chmod(path, isPublic ? 0644 : 0600);
    return written == (size_t)dataLength ? errSecSuccess : errSecIO;
}

int32_t DeleteGenericPassword(const uint8_t *service, int serviceLength, const uint8_t *account,
                              int accountLength) {
    char path[4096];
    int status = item_path(path, sizeof path, service, serviceLength, account, accountLength, 0);
    if (status) return status;
    if (unlink(path) != 0) return errno == ENOENT ? errSecItemNotFound : errSecIO;
    return errSecSuccess;
}

void *SecCopyErrorMessageString(int32_t status, void *reserved) {
    const char *text;
    char other[64];
    switch (status) {
    case errSecSuccess: text = "No error."; break;
    case errSecNoSuchKeychain: text = "The specified keychain could not be found."; break;
    case errSecDuplicateItem: text = "The specified item already exists in the keychain."; break;
    case errSecItemNotFound: text = "The specified item could not be found in the keychain."; break;
    case errSecIO: text = "I/O error."; break;
    default: snprintf(other, sizeof other, "Keychain error %d.", status); text = other; break;
    }
    size_t length = strlen(text);
    cf_object *string = cf_new(2, length, 2 * length);
    if (!string) return NULL;
    for (size_t i = 0; i < length; i++) {
        string->bytes[2 * i] = (uint8_t)text[i];
        string->bytes[2 * i + 1] = 0;
    }
    return string;
}

int CFStringGetLength(void *str) { return (int)((cf_object *)str)->length; }

typedef struct { int64_t location, length; } CFRange;

void CFStringGetCharacters(void *str, CFRange range, uint8_t *buffer) {
    memcpy(buffer, ((cf_object *)str)->bytes + 2 * range.location, 2 * range.length);
}

/* ---- os_log ---- */

typedef struct { char *subsystem, *category; } os_log_t;

void *os_log_create(const char *subsystem, const char *category) {
    os_log_t *log = malloc(sizeof *log);
    log->subsystem = strdup(subsystem ? subsystem : "");
    log->category = strdup(category ? category : "");
    return log;
}

/* Debug lines are shown only when CSUA_LOG_DEBUG is set, as the unified log hides them. */
int OsLogTypeEnabled(void *log, uint8_t type) { return type != 0x02 || getenv("CSUA_LOG_DEBUG") != NULL; }

void OsLogWithType(void *log, uint8_t type, const char *message) {
    const char *level = type == 0x01 ? "Info" : type == 0x02 ? "Debug" : type == 0x10 ? "Error"
                      : type == 0x11 ? "Fault" : "Default";
    char stamp[32];
    time_t now = time(NULL);
    strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
    os_log_t *handle = log;
    fprintf(stderr, "%s %-7s %s:%s %s%s", stamp, level, handle ? handle->subsystem : "",
            handle ? handle->category : "", message,
            *message && message[strlen(message) - 1] == '\n' ? "" : "\n");
    fflush(stderr);
}
