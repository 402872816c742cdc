/* Stand-in for the maker's PBManagementHelper.dll, built to libPBManagementHelper.so beside the
 * management program. FormLegendEncoding/FormLegendDecoding encode the text of an HTTPS request
 * and its answer as hex of its bytes, and back. FormEncryptedDatabase/FormDecrptedDatabase are
 * the proxy password's cipher: each byte XOR KEY, as hex; the result waits for the matching
 * Get* call. Every Form* returns 0 on success and 1 on input it can't take. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>

#define KEY 0x5A

static char s_encrypted[4096];
static char s_decrypted[2048];

static int to_hex(char *out, const char *in, unsigned char key)
{
    if (in == NULL || out == NULL)
        return 1;
    for (; *in; in++)
        out += sprintf(out, "%02X", (unsigned char)*in ^ key);
    *out = '\0';
    return 0;
}

static int from_hex(char *out, const char *in, unsigned char key)
{
    size_t i, n = in == NULL ? 1 : strlen(in);
    unsigned int byte;
    if (n % 2 != 0 || out == NULL)
        return 1;
    for (i = 0; i < n; i += 2) {
        if (!isxdigit((unsigned char)in[i]) || !isxdigit((unsigned char)in[i + 1]) || sscanf(in + i, "%2x", &byte) != 1)
            return 1;
        *out++ = (char)(byte ^ key);
    }
    *out = '\0';
    return 0;
}

int FormLegendEncoding(char *result, const char *value)
{
    return to_hex(result, value, 0);
}

int FormLegendDecoding(char *result, const char *value)
{
    return from_hex(result, value, 0);
}

int FormEncryptedDatabase(const char *text)
{
    if (text == NULL || strlen(text) * 2 >= sizeof s_encrypted)
        return 1;
    return to_hex(s_encrypted, text, KEY);
}

const char *GetEncryptedDatabase(void)
{
    return s_encrypted;
}

int FormDecrptedDatabase(const char *cipherText)
{
    if (cipherText == NULL || strlen(cipherText) / 2 >= sizeof s_decrypted)
        return 1;
    return from_hex(s_decrypted, cipherText, KEY);
}

const char *GetDecrptedDatabase(void)
{
    return s_decrypted;
}
