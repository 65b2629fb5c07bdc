/*
 * Stand-in for dmtNETprchk.dll, the host's native licence checker, which is not available here.
 * Licence checks stay in force: CheckSWConf refuses every configuration (0) and GetCheckValue
 * computes no key (empty string, 0). GetPCHWID gives this machine's hardware id, 16 upper-case
 * hex characters folded from /etc/machine-id.
 * Mono finds it through the <dllmap> in Lorbemex.LorvaRex.Provisioning.dll.config.
 */
#include <stdio.h>
#include <string.h>
#include <ctype.h>

/* Verifica della configurazione dei moduli: nessuna configurazione e' valida. */
unsigned int CheckSWConf(const char *psSWConf)
{
    (void)psSWConf;
    return 0;
}

/* Calcolo della chiave di controllo: non calcolata, il buffer (capacita' 21) resta vuoto. */
unsigned int GetCheckValue(char *psCheckValue, const char *psIDHWPC)
{
    (void)psIDHWPC;
    if (psCheckValue != NULL)
        psCheckValue[0] = '\0';
    return 0;
}

static int hexValue(int c)
{
    if (c >= '0' && c <= '9')
        return c - '0';
    c = tolower(c);
    if (c >= 'a' && c <= 'f')
        return c - 'a' + 10;
    return -1;
}

static int readMachineId(const char *path, char *id32)
{
    FILE *f = fopen(path, "r");
    int n = 0, c;

    if (f == NULL)
        return 0;
    while (n < 32 && (c = fgetc(f)) != EOF)
    {
        if (hexValue(c) >= 0)
            id32[n++] = (char)c;
        else if (!isspace(c))
            break;
    }
    fclose(f);
    return n == 32;
}

/* Identificativo hardware del PC: le due meta' del machine-id (128 bit) unite in XOR danno
   64 bit, scritti come 16 cifre esadecimali maiuscole (il chiamante ha capacita' 16). */
unsigned int GetPCHWID(char *idHW)
{
    static const char digits[] = "0123456789ABCDEF";
    char id32[32];
    int i;

    if (idHW == NULL)
        return 0;
    if (!readMachineId("/etc/machine-id", id32) && !readMachineId("/var/lib/dbus/machine-id", id32))
    {
        idHW[0] = '\0';
        return 0;
    }
    for (i = 0; i < 16; i++)
        idHW[i] = digits[hexValue(id32[i]) ^ hexValue(id32[i + 16])];
    idHW[16] = '\0';
    return 1;
}
