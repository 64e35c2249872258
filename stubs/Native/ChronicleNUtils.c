/* Stand-in for the native library ChronicleNUtils that src/NativePlugin.cs imports by
   DllImport. Plain work only: files saved and loaded as they are, SHA-1 checksums that the game
   server stand-in computes the same way, session and device information kept as given. The
   scramble and break functions change nothing: no hidden string or data is decoded here. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*log_func)(const char *log);

typedef struct {
    unsigned char *data;
    int len;
} kept;

static log_func log_info, log_warning, log_error;
static kept native_data, session_id;
static int session_uid;
static int64_t random_seed;
static int eneset_num;
static int64_t play_log[1024];
static int play_log_num;

static void keep(kept *k, const void *data, int len)
{
    free(k->data);
    k->data = NULL;
    k->len = 0;
    if (data == NULL || len <= 0)
        return;
    k->data = malloc(len);
    memcpy(k->data, data, len);
    k->len = len;
}

/* SHA-1 (FIPS 180-4) */
static uint32_t rol(uint32_t x, int n) { return (x << n) | (x >> (32 - n)); }

static void sha1_block(uint32_t h[5], const unsigned char *p)
{
    uint32_t w[80], a = h[0], b = h[1], c = h[2], d = h[3], e = h[4], f, k, t;
    for (int i = 0; i < 16; i++)
        w[i] = (uint32_t)p[4 * i] << 24 | (uint32_t)p[4 * i + 1] << 16 | (uint32_t)p[4 * i + 2] << 8 | p[4 * i + 3];
    for (int i = 16; i < 80; i++)
        w[i] = rol(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16], 1);
    for (int i = 0; i < 80; i++) {
        if (i < 20) { f = (b & c) | (~b & d); k = 0x5A827999; }
        else if (i < 40) { f = b ^ c ^ d; k = 0x6ED9EBA1; }
        else if (i < 60) { f = (b & c) | (b & d) | (c & d); k = 0x8F1BBCDC; }
        else { f = b ^ c ^ d; k = 0xCA62C1D6; }
        t = rol(a, 5) + f + e + k + w[i];
        e = d; d = c; c = rol(b, 30); b = a; a = t;
    }
    h[0] += a; h[1] += b; h[2] += c; h[3] += d; h[4] += e;
}

static void sha1(const unsigned char *data, int len, unsigned char out[20])
{
    uint32_t h[5] = { 0x67452301, 0xEFCDAB89, 0x98BADCFE, 0x10325476, 0xC3D2E1F0 };
    unsigned char block[64];
    int i = 0;
    for (; i + 64 <= len; i += 64)
        sha1_block(h, data + i);
    int rest = len - i;
    memset(block, 0, 64);
    memcpy(block, data + i, rest);
    block[rest] = 0x80;
    if (rest >= 56) {
        sha1_block(h, block);
        memset(block, 0, 64);
    }
    uint64_t bits = (uint64_t)len * 8;
    for (int j = 0; j < 8; j++)
        block[63 - j] = (unsigned char)(bits >> (8 * j));
    sha1_block(h, block);
    for (int j = 0; j < 20; j++)
        out[j] = (unsigned char)(h[j / 4] >> (24 - 8 * (j % 4)));
}

static int hex(const unsigned char *data, int len, char *out, int out_size)
{
    int n = 0;
    for (; n / 2 < len && n + 2 < out_size; n += 2)
        sprintf(out + n, "%02x", data[n / 2]);
    if (out_size > 0)
        out[n] = '\0';
    return n;
}

int saveFile(const char *path, const void *data, int data_size)
{
    FILE *f = fopen(path, "wb");
    if (f == NULL) {
        if (log_error) log_error("saveFile: cannot open file");
        return -1;
    }
    int written = (int)fwrite(data, 1, data_size, f);
    fclose(f);
    return (written == data_size) ? written : -2;
}

int loadFile(const char *path, void *data, int data_size)
{
    FILE *f = fopen(path, "rb");
    if (f == NULL) {
        if (log_error) log_error("loadFile: cannot open file");
        return -1;
    }
    int read = (int)fread(data, 1, data_size, f);
    int failed = ferror(f);
    fclose(f);
    return failed ? -2 : read;
}

void setLogDelegate(log_func func) { log_info = func; }
void setLogWarnningDelegate(log_func func) { log_warning = func; }
void setLogErrorDelegate(log_func func) { log_error = func; }

/* Copies the text as it is: nothing is scrambled. */
int scrambleStringFunc(void *dst, int dst_buf_size, const void *src, int src_buf_size)
{
    if (src_buf_size > dst_buf_size)
        return -1;
    memcpy(dst, src, src_buf_size);
    return src_buf_size;
}

/* The server stand-in sends its data plain, so the data is left as it is. */
unsigned char breakData_(void *data, int data_size, int bd)
{
    (void)data; (void)data_size;
    return (unsigned char)bd;
}

void initializeNative(const void *data, int data_size) { keep(&native_data, data, data_size); }

/* The kept session id, in hex. */
void getWebClientString(char *build, int size) { hex(session_id.data, session_id.len, build, size); }

/* The SHA-1 of the text, in hex. */
int makeWebClientString(char *data, int data_size, const void *hash_data, int hash_size)
{
    unsigned char digest[20];
    sha1(hash_data, hash_size, digest);
    return (data_size > 40) ? hex(digest, 20, data, data_size) : -1;
}

/* 0 when the hash is the SHA-1 of the data, otherwise -1. */
int Native_CheckHashM(const void *data, int data_size, const void *hash_data, int hash_size)
{
    unsigned char digest[20];
    sha1(data, data_size, digest);
    return (hash_size == 20 && memcmp(digest, hash_data, 20) == 0) ? 0 : -1;
}

static void get_hash(const void *data, int data_size, unsigned char *hash_data, int hash_size)
{
    unsigned char digest[20];
    sha1(data, data_size, digest);
    memcpy(hash_data, digest, hash_size < 20 ? hash_size : 20);
}

void Native_GetHashEn(const void *data, int data_size, void *hash_data, int hash_size) { get_hash(data, data_size, hash_data, hash_size); }
void Native_GetHashCh(const void *data, int data_size, void *hash_data, int hash_size) { get_hash(data, data_size, hash_data, hash_size); }
void Native_GetHashCd(const void *data, int data_size, void *hash_data, int hash_size) { get_hash(data, data_size, hash_data, hash_size); }

void sessionInitialize(const void *sid, int len, int uid)
{
    keep(&session_id, sid, len);
    session_uid = uid;
}

void sessionInitializeDelete(void)
{
    keep(&session_id, NULL, 0);
    session_uid = 0;
}

/* Device information, kept as given and written out by DeviceInfoInitialize_run. */
#define DEVICE_INFO(X) X(ver) X(rev) X(tm) X(language) X(devicemodel) X(devicename) X(processor) \
    X(graphics) X(osver) X(uuid) X(ram) X(vram) X(uuid_err) X(os) X(generation) X(token) X(finish)
#define DEVICE_INFO_FIELD(name) static kept device_##name;
#define DEVICE_INFO_SETTER(name) \
    void DeviceInfoInitialize_##name(const void *data, int len) { keep(&device_##name, data, len); }
DEVICE_INFO(DEVICE_INFO_FIELD)
DEVICE_INFO(DEVICE_INFO_SETTER)

static int append(char *out, int size, int pos, const void *text, int len)
{
    if (pos < 0 || pos + len > size)
        return -1;
    memcpy(out + pos, text, len);
    return pos + len;
}

static int append_field(char *out, int size, int pos, const char *name, const kept *k)
{
    if (pos > 0)
        pos = append(out, size, pos, "&", 1);
    pos = append(out, size, pos, name, (int)strlen(name));
    pos = append(out, size, pos, "=", 1);
    return append(out, size, pos, k->data, k->len);
}

/* Writes the kept fields as name=value pairs joined by '&' and returns the length written. */
int DeviceInfoInitialize_run(char *data, int len)
{
    int pos = 0;
#define DEVICE_INFO_WRITE(name) pos = append_field(data, len, pos, #name, &device_##name);
    DEVICE_INFO(DEVICE_INFO_WRITE)
    return pos < 0 ? 0 : pos;
}

/* The enemy set is only counted; the play log keeps the time of each enemy made. */
void InitializeEnesetDataNative(const void *data, int len)
{
    (void)data;
    eneset_num = len;
    play_log_num = 0;
}

void DisposeEnesetDataNative(void)
{
    eneset_num = 0;
    play_log_num = 0;
}

void InitializeRandomSeedNative(void *data, int64_t time)
{
    (void)data;
    random_seed = time;
}

void PlayLoggingNative_CreateEnemy(void *data, int64_t time)
{
    (void)data;
    if (play_log_num < (int)(sizeof play_log / sizeof play_log[0]))
        play_log[play_log_num++] = time;
}

/* Mixes the time into the hash (each byte XORed with a byte of the time), so the same hash sent
   at another time differs; the same XOR gives the hash back. */
void normalizeEnesetHashNative(unsigned char *data, int len, int64_t time)
{
    for (int i = 0; i < len; i++)
        data[i] ^= (unsigned char)((uint64_t)time >> (8 * (i % 8)));
}

void getExDataNative(void **data, int *len)
{
    *data = play_log;
    *len = play_log_num * (int)sizeof play_log[0];
}

/* MemShuffle keeps values masked in memory: a value is stored XORed with its key, and the same
   XOR gives it back. The random keys come from the C library's generator. */
uint8_t en_value_byte(uint8_t a, uint8_t b) { return a ^ b; }
uint8_t de_value_byte(uint8_t a, uint8_t b) { return a ^ b; }
uint16_t en_value_ushort(uint16_t a, uint16_t b) { return a ^ b; }
uint16_t de_value_ushort(uint16_t a, uint16_t b) { return a ^ b; }
uint32_t en_value_uint(uint32_t a, uint32_t b) { return a ^ b; }
uint32_t de_value_uint(uint32_t a, uint32_t b) { return a ^ b; }
uint64_t en_value_uint64(uint64_t a, uint64_t b) { return a ^ b; }
uint64_t de_value_uint64(uint64_t a, uint64_t b) { return a ^ b; }
uint32_t uint_rand(void) { return ((uint32_t)rand() << 16) ^ (uint32_t)rand(); }
uint64_t uint64_rand(void) { return ((uint64_t)uint_rand() << 32) | uint_rand(); }
