/* Test stand-in for the Windows Credential Manager (advapi32 CredReadW/CredWriteW/CredDeleteW/CredFree),
   built by the test project for Mono on Linux: keeps the one credential's blob in the file VDC_CRED_FILE. */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>
#include <errno.h>
typedef struct { uint32_t Flags; int32_t Type; void *TargetName, *Comment; uint32_t Written1, Written2, BlobSize; void *Blob; uint32_t Persist, AttributeCount; void *Attributes, *TargetAlias, *UserName; } CREDENTIAL;
static const char *store(void) { const char *p = getenv("VDC_CRED_FILE"); return p ? p : "vdc-credential.bin"; }
static uint16_t empty[1];
int CredWriteW(CREDENTIAL *c, uint32_t flags) {
    FILE *f = fopen(store(), "wb"); if (!f) { errno = 5; return 0; }
    fwrite(c->Blob, 1, c->BlobSize, f); fclose(f); return 1;
}
int CredReadW(void *target, int type, int flags, CREDENTIAL **out) {
    FILE *f = fopen(store(), "rb"); if (!f) { errno = 1168; return 0; }
    fseek(f, 0, SEEK_END); long n = ftell(f); fseek(f, 0, SEEK_SET);
    CREDENTIAL *c = calloc(1, sizeof(CREDENTIAL)); c->Type = type; c->Blob = malloc(n + 2);
    c->BlobSize = (uint32_t)fread(c->Blob, 1, n, f); fclose(f);
    c->TargetName = empty; c->UserName = empty; *out = c; return 1;
}
int CredDeleteW(void *target, int type, int flags) { if (remove(store()) != 0) { errno = 1168; return 0; } return 1; }
void CredFree(void *p) { CREDENTIAL *c = p; if (c) { free(c->Blob); free(c); } }
