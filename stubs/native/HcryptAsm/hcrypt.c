/* Stand-in for the native crypto library lib/libhcrypt_asm-2.4.so that DrabeTia.B2BApp's X11HcryptApiWrapper
 * P/Invokes: the exports it declares, computed with Debian's OpenSSL libcrypto.
 *
 * Results: 0 = done; -1 = bad argument, unknown algorithm or no key; -2 = output buffer too small
 * (the length argument then holds the size needed); -3 = the crypto step failed (bad padding, wrong
 * key, signature mismatch). Every in/out length (mdl, outl, sigl) holds the buffer's capacity on the
 * way in and the bytes written on the way out.
 * Algorithm ids: hashalg 1 MD5, 2 SHA-1, 3 SHA-256, 4 SHA-512; convalg 1 AES-128-CBC, 2 AES-256-CBC,
 * 3 AES-128-ECB, 4 DES-EDE3-CBC (PKCS#7 padding); pkcalg 1 RSA.
 * hash/hmac/conv contexts are caller-allocated blocks of at least 16 bytes (they are passed by value):
 * xxxCreate fills the block, xxxDestroy frees what Create put in it. pkcCreate allocates its context
 * and hands it back by ref; pkcDestroy frees it.
 *   hashInit/Update/Final, hashData (init+update+final on a context), hashAlgData: the digest of data.
 *   hashCtrl/hashAlgCtrl type 1: returns the digest size.
 *   hmacInit(key)/Update/Final, hmacData, hmacAlgData: HMAC of data under key with the hash.
 *   convInit(key, iv, enc 1 = encrypt / 0 = decrypt)/Update/Final, convData: the cipher, key and iv
 *   as long as the algorithm needs (convCtrl type 2 / 3 give them); convCtrl type 1 arg 0 turns
 *   padding off; type 4 gives the block size; convAlgCtrl answers types 2-4 by algorithm.
 *   convBytesToKey: keyl bytes of D1|D2|..., Di = hash^count(D(i-1) | data | salt), D0 empty
 *   (OpenSSL's EVP_BytesToKey key part, any salt length).
 *   pkcCtrl type 1: load the public key, type 2: the private key, from ptr/arg (DER or PEM,
 *   SubjectPublicKeyInfo / PKCS#1 / PKCS#8, e.g. .NET's ExportSubjectPublicKeyInfo()); type 3:
 *   returns the key size in bytes.
 *   pkcEncrypt: the first min(inl, strlen) bytes of the string (UTF-8) cut into chunks of k-11 bytes
 *   (mode 0/1, PKCS#1 v1.5) or k-42 bytes (mode 4, OAEP with SHA-1), at least one chunk, each chunk
 *   RSA-encrypted with the public key into k bytes (k = key size), the blocks concatenated.
 *   pkcDecrypt: the reverse with the private key (inl a multiple of k, outl's capacity at least inl).
 *   pkcSign/pkcVerify: RSA PKCS#1 v1.5 signature of the ready digest md made with hashalg
 *   (.NET: SignHash/VerifyHash with RSASignaturePadding.Pkcs1).
 *   randSeed mixes buf into the generator, randBytes writes num random bytes.
 *   hcryptInit loads OpenSSL's algorithms; hcryptEnd and hcryptFree have nothing to release. */
#include <stdlib.h>
#include <string.h>
#include <openssl/core_names.h>
#include <openssl/decoder.h>
#include <openssl/evp.h>
#include <openssl/rand.h>
#include <openssl/rsa.h>

enum { OK = 0, E_ARG = -1, E_BUF = -2, E_CRYPTO = -3 };

typedef struct { int alg; int pad; void *p; } hc_ctx;   /* the caller's block */
typedef struct { EVP_PKEY *key; } pkc_ctx;

static const EVP_MD *md_of(int alg)
{
    switch (alg) {
    case 1: return EVP_md5();
    case 2: return EVP_sha1();
    case 3: return EVP_sha256();
    case 4: return EVP_sha512();
    default: return NULL;
    }
}

static const EVP_CIPHER *cipher_of(int alg)
{
    switch (alg) {
    case 1: return EVP_aes_128_cbc();
    case 2: return EVP_aes_256_cbc();
    case 3: return EVP_aes_128_ecb();
    case 4: return EVP_des_ede3_cbc();
    default: return NULL;
    }
}

/* ---- hash ---- */
int hashCreate(int hashalg, hc_ctx *c)
{
    if (!c || !md_of(hashalg)) return E_ARG;
    c->alg = hashalg;
    c->p = EVP_MD_CTX_new();
    return c->p && EVP_DigestInit_ex(c->p, md_of(hashalg), NULL) ? OK : E_CRYPTO;
}

void hashDestroy(hc_ctx *c)
{
    if (c) { EVP_MD_CTX_free(c->p); c->p = NULL; }
}

int hashCopy(hc_ctx *dst, hc_ctx *src)
{
    if (!dst || !src || !dst->p || !src->p) return E_ARG;
    dst->alg = src->alg;
    return EVP_MD_CTX_copy_ex(dst->p, src->p) ? OK : E_CRYPTO;
}

int hashInit(hc_ctx *c)
{
    if (!c || !c->p) return E_ARG;
    return EVP_DigestInit_ex(c->p, md_of(c->alg), NULL) ? OK : E_CRYPTO;
}

int hashUpdate(hc_ctx *c, const void *data, int datal)
{
    if (!c || !c->p || datal < 0 || (!data && datal)) return E_ARG;
    return EVP_DigestUpdate(c->p, data, datal) ? OK : E_CRYPTO;
}

int hashFinal(hc_ctx *c, unsigned char *md, int *mdl)
{
    if (!c || !c->p || !md || !mdl) return E_ARG;
    int size = EVP_MD_get_size(md_of(c->alg));
    if (*mdl < size) { *mdl = size; return E_BUF; }
    unsigned int n = 0;
    if (!EVP_DigestFinal_ex(c->p, md, &n)) return E_CRYPTO;
    *mdl = (int)n;
    return OK;
}

int hashData(hc_ctx *c, const void *data, int datal, unsigned char *md, int *mdl)
{
    int r = hashInit(c);
    if (r == OK) r = hashUpdate(c, data, datal);
    return r == OK ? hashFinal(c, md, mdl) : r;
}

int hashAlgData(int hashalg, const void *data, int datal, unsigned char *md, int *mdl)
{
    hc_ctx c = { 0 };
    int r = hashCreate(hashalg, &c);
    if (r == OK) r = hashData(&c, data, datal, md, mdl);
    hashDestroy(&c);
    return r;
}

int hashAlgCtrl(int hashalg, int type, int arg, void *ptr, void *ptr1, void *ptr2)
{
    if (!md_of(hashalg) || type != 1) return E_ARG;
    return EVP_MD_get_size(md_of(hashalg));
}

int hashCtrl(hc_ctx *c, int type, int arg, void *ptr, void *ptr1, void *ptr2)
{
    return c ? hashAlgCtrl(c->alg, type, arg, ptr, ptr1, ptr2) : E_ARG;
}

/* ---- hmac ---- */
int hmacCreate(int hashalg, hc_ctx *c)
{
    if (!c || !md_of(hashalg)) return E_ARG;
    EVP_MAC *mac = EVP_MAC_fetch(NULL, "HMAC", NULL);
    c->alg = hashalg;
    c->p = mac ? EVP_MAC_CTX_new(mac) : NULL;
    EVP_MAC_free(mac);
    return c->p ? OK : E_CRYPTO;
}

void hmacDestroy(hc_ctx *c)
{
    if (c) { EVP_MAC_CTX_free(c->p); c->p = NULL; }
}

int hmacInit(hc_ctx *c, const void *key, int keyl)
{
    if (!c || !c->p || keyl < 0 || (!key && keyl)) return E_ARG;
    OSSL_PARAM params[] = {
        OSSL_PARAM_construct_utf8_string(OSSL_MAC_PARAM_DIGEST, (char *)EVP_MD_get0_name(md_of(c->alg)), 0),
        OSSL_PARAM_construct_end()
    };
    static const unsigned char none;
    return EVP_MAC_init(c->p, keyl ? key : &none, keyl, params) ? OK : E_CRYPTO;
}

int hmacUpdate(hc_ctx *c, const void *data, int datal)
{
    if (!c || !c->p || datal < 0 || (!data && datal)) return E_ARG;
    return EVP_MAC_update(c->p, data, datal) ? OK : E_CRYPTO;
}

int hmacFinal(hc_ctx *c, unsigned char *md, int *mdl)
{
    if (!c || !c->p || !md || !mdl) return E_ARG;
    int size = EVP_MD_get_size(md_of(c->alg));
    if (*mdl < size) { *mdl = size; return E_BUF; }
    size_t n = 0;
    if (!EVP_MAC_final(c->p, md, &n, *mdl)) return E_CRYPTO;
    *mdl = (int)n;
    return OK;
}

int hmacData(hc_ctx *c, const void *key, int keyl, const void *data, int datal, unsigned char *md, int *mdl)
{
    int r = hmacInit(c, key, keyl);
    if (r == OK) r = hmacUpdate(c, data, datal);
    return r == OK ? hmacFinal(c, md, mdl) : r;
}

int hmacAlgData(int hashalg, const void *key, int keyl, const void *data, int datal, unsigned char *md, int *mdl)
{
    hc_ctx c = { 0 };
    int r = hmacCreate(hashalg, &c);
    if (r == OK) r = hmacData(&c, key, keyl, data, datal, md, mdl);
    hmacDestroy(&c);
    return r;
}

/* ---- conv (symmetric ciphers) ---- */
int convCreate(int convalg, hc_ctx *c)
{
    if (!c || !cipher_of(convalg)) return E_ARG;
    c->alg = convalg;
    c->pad = 1;
    c->p = EVP_CIPHER_CTX_new();
    return c->p ? OK : E_CRYPTO;
}

void convDestroy(hc_ctx *c)
{
    if (c) { EVP_CIPHER_CTX_free(c->p); c->p = NULL; }
}

int convInit(hc_ctx *c, const unsigned char *key, const unsigned char *iv, int enc)
{
    if (!c || !c->p || !key) return E_ARG;
    if (!EVP_CipherInit_ex(c->p, cipher_of(c->alg), NULL, key, iv, enc ? 1 : 0)) return E_CRYPTO;
    EVP_CIPHER_CTX_set_padding(c->p, c->pad);
    return OK;
}

int convUpdate(hc_ctx *c, const unsigned char *in, int inl, unsigned char *out, int *outl)
{
    if (!c || !c->p || inl < 0 || (!in && inl) || !out || !outl) return E_ARG;
    int need = inl + EVP_CIPHER_CTX_get_block_size(c->p);
    if (*outl < need) { *outl = need; return E_BUF; }
    return EVP_CipherUpdate(c->p, out, outl, in, inl) ? OK : E_CRYPTO;
}

int convFinal(hc_ctx *c, unsigned char *out, int *outl)
{
    if (!c || !c->p || !out || !outl) return E_ARG;
    int need = EVP_CIPHER_CTX_get_block_size(c->p);
    if (*outl < need) { *outl = need; return E_BUF; }
    return EVP_CipherFinal_ex(c->p, out, outl) ? OK : E_CRYPTO;
}

int convData(hc_ctx *c, const unsigned char *key, const unsigned char *iv, int enc,
             const unsigned char *in, int inl, unsigned char *out, int *outl)
{
    if (!outl) return E_ARG;
    int r = convInit(c, key, iv, enc);
    if (r != OK) return r;
    int cap = *outl, need = inl + EVP_CIPHER_CTX_get_block_size(c->p);
    if (cap < need) { *outl = need; return E_BUF; }
    if ((r = convUpdate(c, in, inl, out, outl)) != OK) return r;
    int n = cap - *outl;
    if ((r = convFinal(c, out + *outl, &n)) != OK) return r;
    *outl += n;
    return OK;
}

int convAlgCtrl(int convalg, int type, int arg, void *ptr, void *ptr1, void *ptr2)
{
    const EVP_CIPHER *ci = cipher_of(convalg);
    if (!ci) return E_ARG;
    switch (type) {
    case 2: return EVP_CIPHER_get_key_length(ci);
    case 3: return EVP_CIPHER_get_iv_length(ci);
    case 4: return EVP_CIPHER_get_block_size(ci);
    default: return E_ARG;
    }
}

int convCtrl(hc_ctx *c, int type, int arg, void *ptr, void *ptr1, void *ptr2)
{
    if (!c || !c->p) return E_ARG;
    if (type != 1) return convAlgCtrl(c->alg, type, arg, ptr, ptr1, ptr2);
    c->pad = arg ? 1 : 0;
    EVP_CIPHER_CTX_set_padding(c->p, c->pad);
    return OK;
}

int convBytesToKey(int hashalg, const unsigned char *data, int datal, const unsigned char *salt, int saltl,
                   int count, unsigned char *key, int keyl)
{
    const EVP_MD *md = md_of(hashalg);
    if (!md || datal < 0 || saltl < 0 || keyl < 0 || (!data && datal) || (!salt && saltl) || (!key && keyl))
        return E_ARG;
    EVP_MD_CTX *m = EVP_MD_CTX_new();
    unsigned char d[EVP_MAX_MD_SIZE];
    unsigned int dl = 0;
    int done = 0, r = m ? OK : E_CRYPTO;
    while (r == OK && done < keyl) {
        if (!EVP_DigestInit_ex(m, md, NULL) || !EVP_DigestUpdate(m, d, dl) || !EVP_DigestUpdate(m, data, datal)
            || !EVP_DigestUpdate(m, salt, saltl) || !EVP_DigestFinal_ex(m, d, &dl))
            r = E_CRYPTO;
        for (int i = 1; r == OK && i < count; i++)
            if (!EVP_DigestInit_ex(m, md, NULL) || !EVP_DigestUpdate(m, d, dl) || !EVP_DigestFinal_ex(m, d, &dl))
                r = E_CRYPTO;
        int n = keyl - done < (int)dl ? keyl - done : (int)dl;
        if (r == OK) memcpy(key + done, d, n);
        done += n;
    }
    EVP_MD_CTX_free(m);
    return r;
}

/* ---- pkc (RSA) ---- */
int pkcCreate(int pkcalg, pkc_ctx **ctx)
{
    if (!ctx || pkcalg != 1) return E_ARG;
    *ctx = calloc(1, sizeof(pkc_ctx));
    return *ctx ? OK : E_CRYPTO;
}

void pkcDestroy(pkc_ctx *ctx)
{
    if (ctx) { EVP_PKEY_free(ctx->key); free(ctx); }
}

int pkcCtrl(pkc_ctx *ctx, int type, int arg, void *ptr, void *ptr1, void *ptr2)
{
    if (!ctx) return E_ARG;
    if (type == 3) return ctx->key ? EVP_PKEY_get_size(ctx->key) : E_ARG;
    if ((type != 1 && type != 2) || !ptr || arg <= 0) return E_ARG;
    EVP_PKEY *key = NULL;
    OSSL_DECODER_CTX *dc = OSSL_DECODER_CTX_new_for_pkey(&key, NULL, NULL, "RSA",
        type == 1 ? EVP_PKEY_PUBLIC_KEY : EVP_PKEY_KEYPAIR, NULL, NULL);
    const unsigned char *p = ptr;
    size_t len = (size_t)arg;
    int ok = dc && OSSL_DECODER_from_data(dc, &p, &len) && key;
    OSSL_DECODER_CTX_free(dc);
    if (!ok) { EVP_PKEY_free(key); return E_CRYPTO; }
    EVP_PKEY_free(ctx->key);
    ctx->key = key;
    return OK;
}

static int padding_of(int mode)
{
    return mode == 0 || mode == 1 ? RSA_PKCS1_PADDING : mode == 4 ? RSA_PKCS1_OAEP_PADDING : -1;
}

/* One RSA operation per chunk; enc selects public-key encryption or private-key decryption. */
static int pkc_chunks(pkc_ctx *ctx, int enc, const unsigned char *in, int inl, unsigned char *out, int *outl, int mode)
{
    int pad = padding_of(mode);
    if (!ctx || !ctx->key || pad < 0 || inl < 0 || (!in && inl) || !out || !outl) return E_ARG;
    int k = EVP_PKEY_get_size(ctx->key), step = enc ? k - (pad == RSA_PKCS1_PADDING ? 11 : 42) : k;
    if (!enc && inl % k) return E_ARG;
    int blocks = inl ? (inl + step - 1) / step : enc, need = enc ? blocks * k : inl;
    if (*outl < need) { *outl = need; return E_BUF; }
    EVP_PKEY_CTX *pc = EVP_PKEY_CTX_new(ctx->key, NULL);
    int r = pc && (enc ? EVP_PKEY_encrypt_init(pc) : EVP_PKEY_decrypt_init(pc)) > 0
            && EVP_PKEY_CTX_set_rsa_padding(pc, pad) > 0 ? OK : E_CRYPTO;
    int done = 0;
    for (int b = 0; r == OK && b < blocks; b++) {
        int n = inl - b * step < step ? inl - b * step : step;
        unsigned char block[1024];
        size_t ol = sizeof block;
        if (k > (int)sizeof block || (enc ? EVP_PKEY_encrypt(pc, block, &ol, in + b * step, n)
                                          : EVP_PKEY_decrypt(pc, block, &ol, in + b * step, n)) <= 0)
            r = E_CRYPTO;
        else
            memcpy(out + done, block, ol);
        done += (int)ol;
    }
    EVP_PKEY_CTX_free(pc);
    if (r == OK) *outl = done;
    return r;
}

int pkcEncrypt(pkc_ctx *ctx, const char *in, int inl, unsigned char *out, int *outl, int mode)
{
    int n = in ? (int)strnlen(in, inl > 0 ? (size_t)inl : 0) : 0;
    return pkc_chunks(ctx, 1, (const unsigned char *)in, n, out, outl, mode);
}

int pkcDecrypt(pkc_ctx *ctx, const unsigned char *in, int inl, unsigned char *out, int *outl, int mode)
{
    return pkc_chunks(ctx, 0, in, inl, out, outl, mode);
}

static EVP_PKEY_CTX *sign_ctx(pkc_ctx *ctx, int hashalg, int sign)
{
    if (!ctx || !ctx->key || !md_of(hashalg)) return NULL;
    EVP_PKEY_CTX *pc = EVP_PKEY_CTX_new(ctx->key, NULL);
    if (pc && (sign ? EVP_PKEY_sign_init(pc) : EVP_PKEY_verify_init(pc)) > 0
        && EVP_PKEY_CTX_set_rsa_padding(pc, RSA_PKCS1_PADDING) > 0
        && EVP_PKEY_CTX_set_signature_md(pc, md_of(hashalg)) > 0)
        return pc;
    EVP_PKEY_CTX_free(pc);
    return NULL;
}

int pkcSign(pkc_ctx *ctx, int hashalg, const unsigned char *md, int mdl, unsigned char *sig, int *sigl)
{
    if (!md || mdl <= 0 || !sig || !sigl || !ctx || !ctx->key) return E_ARG;
    int k = EVP_PKEY_get_size(ctx->key);
    if (*sigl < k) { *sigl = k; return E_BUF; }
    EVP_PKEY_CTX *pc = sign_ctx(ctx, hashalg, 1);
    size_t n = (size_t)*sigl;
    int r = pc && EVP_PKEY_sign(pc, sig, &n, md, mdl) > 0 ? OK : pc ? E_CRYPTO : E_ARG;
    EVP_PKEY_CTX_free(pc);
    if (r == OK) *sigl = (int)n;
    return r;
}

int pkcVerify(pkc_ctx *ctx, int hashalg, const unsigned char *md, int mdl, const unsigned char *sig, int sigl)
{
    if (!md || mdl <= 0 || !sig || sigl <= 0) return E_ARG;
    EVP_PKEY_CTX *pc = sign_ctx(ctx, hashalg, 0);
    int r = pc ? (EVP_PKEY_verify(pc, sig, sigl, md, mdl) == 1 ? OK : E_CRYPTO) : E_ARG;
    EVP_PKEY_CTX_free(pc);
    return r;
}

/* ---- random and library ---- */
void randSeed(const void *buf, int bufl)
{
    if (buf && bufl > 0) RAND_seed(buf, bufl);
}

int randBytes(unsigned char *buf, int num)
{
    if (!buf || num < 0) return E_ARG;
    return RAND_bytes(buf, num) == 1 ? OK : E_CRYPTO;
}

int hcryptInit(void)
{
    return OPENSSL_init_crypto(OPENSSL_INIT_ADD_ALL_CIPHERS | OPENSSL_INIT_ADD_ALL_DIGESTS, NULL) ? OK : E_CRYPTO;
}

void hcryptEnd(void)
{
}

void hcryptFree(void *p)
{
}
