/*
 * Stand-in for tsidclnt.dll, the native TSID sign-in client, which is not available here.
 * A plain stand-in: the TSID service is never reachable (CheckService answers
 * TSID_COULDNT_CONNECT), online and offline authentication refuse (TSID_LOGIN_FAILED),
 * GetUserData gives nothing, SetConfig and the proxy setters keep what they are given, and
 * GetErrorMessage describes every RESULT value of tsidclnt.cs (same numbers).
 * Mono finds it through the <dllmap> in Lorbemex.LorvaRex.Provisioning.dll.config.
 */
#include <stdio.h>
#include <stdint.h>
#include <string.h>

/* RESULT values used here (tsidclnt.cs) */
#define TSID_OK                  0
#define TSID_COULDNT_CONNECT     7
#define TSID_UNKNOWN_OPTION      48
#define TSID_STRUNCATE           180
#define TSID_LOGIN_FAILED        201

/* FLAGS (tsidclnt.cs) */
#define FLAG_PROXY               1
#define FLAG_PROXY_USERPWD       2
#define FLAG_PROXY_TYPE          3
#define FLAG_PROXY_AUTH          4
#define FLAG_USE_STAGE           5

static char proxy[1024];
static char proxyUserPwd[1024];
static int proxyType;
static unsigned int proxyAuth;
static int useStage;

static void keepString(char *dest, size_t size, const char *value)
{
    snprintf(dest, size, "%s", value != NULL ? value : "");
}

int tsidSetProxy(const char *url)
{
    keepString(proxy, sizeof(proxy), url);
    return TSID_OK;
}

int tsidSetProxyUserPwd(const char *userPwd)
{
    keepString(proxyUserPwd, sizeof(proxyUserPwd), userPwd);
    return TSID_OK;
}

int tsidSetProxyType(int type)
{
    proxyType = type;
    return TSID_OK;
}

int tsidSetProxyAuth(unsigned int auth)
{
    proxyAuth = auth;
    return TSID_OK;
}

/* Same entry for SetConfig(FLAGS, int) and SetConfig(FLAGS, string): the flag says which
   kind of value arrives in the second argument. */
int tsidSetConfig(int flag, intptr_t value)
{
    switch (flag)
    {
    case FLAG_PROXY:
        return tsidSetProxy((const char *)value);
    case FLAG_PROXY_USERPWD:
        return tsidSetProxyUserPwd((const char *)value);
    case FLAG_PROXY_TYPE:
        return tsidSetProxyType((int)value);
    case FLAG_PROXY_AUTH:
        return tsidSetProxyAuth((unsigned int)value);
    case FLAG_USE_STAGE:
        useStage = (int)value;
        return TSID_OK;
    default:
        return TSID_UNKNOWN_OPTION;
    }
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
    static const char *curl[93] = {
        "No error",
        "Unsupported protocol",
        "Failed initialization",
        "URL using bad/illegal format or missing URL",
        "A requested feature, protocol or option was not found built-in",
        "Couldn't resolve proxy name",
        "Couldn't resolve host name",
        "Couldn't connect to server",
        "Weird server reply",
        "Access denied to remote resource",
        "FTP: The server failed to connect to data port",
        "FTP: unknown PASS reply",
        "FTP: Accepting server connect has timed out",
        "FTP: unknown PASV reply",
        "FTP: unknown 227 response format",
        "FTP: can't figure out the host in the PASV response",
        "Error in the HTTP2 framing layer",
        "FTP: couldn't set file type",
        "Transferred a partial file",
        "FTP: couldn't retrieve (RETR failed) the specified file",
        "Obsolete error (20)",
        "Quote command returned error",
        "HTTP response code said error",
        "Failed writing received data to disk/application",
        "Obsolete error (24)",
        "Upload failed",
        "Failed to open/read local data from file/application",
        "Out of memory",
        "Timeout was reached",
        "Obsolete error (29)",
        "FTP: command PORT failed",
        "FTP: command REST failed",
        "Obsolete error (32)",
        "Requested range was not delivered by the server",
        "Internal problem setting up the POST",
        "SSL connect error",
        "Couldn't resume download",
        "Couldn't read a file",
        "LDAP: cannot bind",
        "LDAP: search failed",
        "Obsolete error (40)",
        "A required function in the library was not found",
        "Operation was aborted by an application callback",
        "A libcurl function was given a bad argument",
        "Obsolete error (44)",
        "Failed binding local connection end",
        "Obsolete error (46)",
        "Number of redirects hit maximum amount",
        "An unknown option was passed in",
        "Malformed telnet option",
        "Obsolete error (50)",
        "SSL peer certificate or SSH remote key was not OK",
        "Server returned nothing (no headers, no data)",
        "SSL crypto engine not found",
        "Can not set SSL crypto engine as default",
        "Failed sending data to the peer",
        "Failure when receiving data from the peer",
        "Obsolete error (57)",
        "Problem with the local SSL certificate",
        "Couldn't use specified SSL cipher",
        "Peer certificate cannot be authenticated with given CA certificates",
        "Unrecognized or bad HTTP Content or Transfer-Encoding",
        "Invalid LDAP URL",
        "Maximum file size exceeded",
        "Requested SSL level failed",
        "Send failed since rewinding of the data stream failed",
        "Failed to initialise SSL crypto engine",
        "Login denied",
        "TFTP: File Not Found",
        "TFTP: Access Violation",
        "Disk full or allocation exceeded",
        "TFTP: Illegal operation",
        "TFTP: Unknown transfer ID",
        "Remote file already exists",
        "TFTP: No such user",
        "Conversion failed",
        "Caller must register CURLOPT_CONV_ callback options",
        "Problem with the SSL CA cert (path? access rights?)",
        "Remote file not found",
        "Error in the SSH layer",
        "Failed to shut down the SSL connection",
        "Socket not ready for send/recv",
        "Failed to load CRL file (path? access rights?, format?)",
        "Issuer check against peer certificate failed",
        "FTP: The server did not accept the PRET command.",
        "RTSP CSeq mismatch or invalid CSeq",
        "RTSP session error",
        "Unable to parse FTP file list",
        "Chunk callback failed",
        "The max connection limit is reached",
        "SSL public key does not match pinned public key",
        "SSL server certificate status verification FAILED",
        "Stream error in the HTTP/2 framing layer"
    };

    if (result >= 0 && result <= 92)
        return curl[result];

    switch (result)
    {
    case -1:  return "Eccezione nel client TSID";
    case 100: return "Errore TSID";
    case 101: return "Operation not permitted";
    case 102: return "No such file or directory";
    case 103: return "No such process";
    case 104: return "Interrupted system call";
    case 105: return "I/O error";
    case 106: return "No such device or address";
    case 107: return "Arg list too long";
    case 108: return "Exec format error";
    case 109: return "Bad file number";
    case 110: return "No child processes";
    case 111: return "Try again";
    case 112: return "Out of memory";
    case 113: return "Permission denied";
    case 114: return "Bad address";
    case 116: return "Device or resource busy";
    case 117: return "File exists";
    case 118: return "Cross-device link";
    case 119: return "No such device";
    case 120: return "Not a directory";
    case 121: return "Is a directory";
    case 122: return "Invalid argument";
    case 123: return "File table overflow";
    case 124: return "Too many open files";
    case 125: return "Not a typewriter";
    case 127: return "File too large";
    case 128: return "No space left on device";
    case 129: return "Illegal seek";
    case 130: return "Read-only file system";
    case 131: return "Too many links";
    case 132: return "Broken pipe";
    case 133: return "Math arg out of domain of func";
    case 134: return "Math result not representable";
    case 136: return "Resource deadlock would occur";
    case 138: return "Filename too long";
    case 139: return "No record locks available";
    case 140: return "Function not implemented";
    case 141: return "Directory not empty";
    case 142: return "Illegal byte sequence";
    case 180: return "String was truncated";
    case 200: return "Accesso negato";
    case 201: return "Autenticazione TSID non riuscita";
    case 202: return "Utente TSID non abilitato";
    case 203: return "Password TSID scaduta";
    case 217: return "Token non valido";
    case 221: return "Non autorizzato";
    case 321: return "Applicazione inesistente";
    case 500: return "Validazione non riuscita";
    case 502: return "Password non valida";
    case 506: return "Login non valido";
    case 520: return "Dati obbligatori mancanti";
    case 901: return "E-mail non valida";
    case 1000: return "Tempo scaduto";
    default:  return NULL;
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
