/*
 * Stand-in for tsidclnt.dll, the native TSID sign-in client, which is not available here.
 * A plain stand-in: the TSID service is never reachable (CheckService answers
 * TSID_COULDNT_CONNECT), online and offline authentication refuse (TSID_LOGIN_FAILED),
 * GetUserData gives nothing, SetConfig accepts the FLAGS of tsidclnt.cs, and GetErrorMessage
 * describes the RESULT values this stand-in gives (same numbers as tsidclnt.cs).
 * Mono finds it through the <dllmap> in Lorbemex.LorvaRex.Provisioning.dll.config.
 */
#include <stdio.h>
#include <stdint.h>

/* RESULT values used here (tsidclnt.cs) */
#define TSID_OK                  0
#define TSID_COULDNT_CONNECT     7
#define TSID_UNKNOWN_OPTION      48
#define TSID_STRUNCATE           180
#define TSID_LOGIN_FAILED        201

/* FLAGS (tsidclnt.cs): PROXY = 1 ... USE_STAGE = 5 */
#define FLAG_PROXY               1
#define FLAG_USE_STAGE           5

/* Nessuna connessione da configurare: le opzioni note sono accettate. */
int tsidSetConfig(int flag, intptr_t value)
{
    (void)value;
    return flag >= FLAG_PROXY && flag <= FLAG_USE_STAGE ? TSID_OK : TSID_UNKNOWN_OPTION;
}

/* Il servizio TSID non e' raggiungibile da qui. */
int tsidCheckService(void)
{
    return TSID_COULDNT_CONNECT;
}

int tsidOfflineAuth(const char *appCode, const char *email, const char *password)
{
    (void)appCode; (void)email; (void)password;
    return TSID_LOGIN_FAILED;
}

int tsidOnlineAuth(const char *appCode, const char *appAESKey, const char *appAESIV, const char *email, const char *password)
{
    (void)appCode; (void)appAESKey; (void)appAESIV; (void)email; (void)password;
    return TSID_LOGIN_FAILED;
}

/* Nessun dato utente senza autenticazione: buffer vuoto e codice di errore. */
int tsidGetUserData(const char *appCode, const char *email, const char *password, const char *param, char *buffer, unsigned int length)
{
    (void)appCode; (void)email; (void)password; (void)param;
    if (buffer != NULL && length > 0)
        buffer[0] = '\0';
    return TSID_LOGIN_FAILED;
}

static const char *messageOf(int result)
{
    switch (result)
    {
    case TSID_OK:              return "No error";
    case TSID_COULDNT_CONNECT: return "Couldn't connect to server";
    case TSID_UNKNOWN_OPTION:  return "An unknown option was passed in";
    case TSID_STRUNCATE:       return "String was truncated";
    case TSID_LOGIN_FAILED:    return "Autenticazione TSID non riuscita";
    default:                   return NULL;
    }
}

/* Testo del RESULT nel buffer (length = capacita'); TSID_STRUNCATE se non ci sta tutto. */
int tsidGetErrorMessage(int result, char *buffer, unsigned int length)
{
    const char *message = messageOf(result);
    char unknown[64];
    int written;

    if (message == NULL)
    {
        snprintf(unknown, sizeof(unknown), "Errore sconosciuto (%d)", result);
        message = unknown;
    }
    if (buffer == NULL || length == 0)
        return TSID_STRUNCATE;
    written = snprintf(buffer, length, "%s", message);
    return written >= (int)length ? TSID_STRUNCATE : TSID_OK;
}
