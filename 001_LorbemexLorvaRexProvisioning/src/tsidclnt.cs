/*
 * Declares P/Invoke bindings to the native tsidclnt.dll and the enums and constants exchanged with
 * it. Configuration goes in through SetConfig or the obsolete per-setting proxy functions.
 * Authentication runs through OfflineAuth or OnlineAuth. GetUserData copies text into
 * caller-allocated buffers. Every native result comes back as a RESULT or an int that
 * GetErrorMessage can turn into text. The class holds no managed state, so each method is a direct
 * call into the native library.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Lorbemex.LorvaRex.Provisioning
{
    /// <summary>
    /// Static, so it is never instantiated; every member is either a constant, a nested enum or an
    /// extern method.
    /// </summary>
    public static class tsidclnt
    {
        /// <summary>
        /// Selects which setting SetConfig changes, passed as an int starting at 1. The Obsolete
        /// messages pair PROXY and PROXY_USERPWD with string values and PROXY_TYPE and PROXY_AUTH
        /// with numeric values, so pick the overload that matches.
        /// </summary>
        public enum FLAGS
        {
            PROXY = 1,
            PROXY_USERPWD = 2,
            PROXY_TYPE = 3,
            PROXY_AUTH = 4,
            USE_STAGE = 5
        }

        /// <summary>
        /// Values are explicit and 3 is skipped, so the numbers cannot be derived from member
        /// order; pass a member as (int) to SetConfig with FLAGS.PROXY_TYPE.
        /// </summary>
        public enum curl_proxytype
        {
            CURLPROXY_HTTP = 0,
            CURLPROXY_HTTP_1_0 = 1,
            CURLPROXY_HTTPS = 2,
            CURLPROXY_SOCKS4 = 4,
            CURLPROXY_SOCKS5 = 5,
            CURLPROXY_SOCKS4A = 6,
            CURLPROXY_SOCKS5_HOSTNAME = 7
        };

        /// <summary>
        /// Bit flags that are combined with |, for example CURLAUTH_BASIC | CURLAUTH_NTLM = 1 | 8 =
        /// 9, then passed to SetProxyAuth or as the int value for FLAGS.PROXY_AUTH.
        /// </summary>
        public const uint CURLAUTH_NONE = 0;
        public const uint CURLAUTH_BASIC = (1 << 0);
        public const uint CURLAUTH_DIGEST = (1 << 1);
        public const uint CURLAUTH_NEGOTIATE = (1 << 2);
        /// <summary>
        /// Both aliases equal CURLAUTH_NEGOTIATE (4), so once a mask is built the three names
        /// cannot be told apart.
        /// </summary>
        public const uint CURLAUTH_GSSNEGOTIATE = CURLAUTH_NEGOTIATE;
        public const uint CURLAUTH_GSSAPI = CURLAUTH_NEGOTIATE;
        public const uint CURLAUTH_NTLM = (1 << 3);
        public const uint CURLAUTH_DIGEST_IE = (1 << 4);
        public const uint CURLAUTH_NTLM_WB = (1 << 5);
        /// <summary>
        /// The 1u literal keeps the shift unsigned; a signed 1 &lt;&lt; 31 is negative and could
        /// not initialise a const uint.
        /// </summary>
        public const uint CURLAUTH_ONLY = (1u << 31);
        /// <summary>
        /// ANY is every bit except bit 4, 0xFFFFFFEF. ANYSAFE also clears bit 0, giving 0xFFFFFFEE.
        /// </summary>
        public const uint CURLAUTH_ANY = (~CURLAUTH_DIGEST_IE);
        public const uint CURLAUTH_ANYSAFE = (~(CURLAUTH_BASIC | CURLAUTH_DIGEST_IE));

        /// <summary>
        /// These are const, so their values are copied into each calling assembly; changing one
        /// here needs those callers rebuilt.
        /// </summary>
        public const string DATA_USER_CODE = "UserCode";
        public const string DATA_USERNAME = "Username";
        public const string DATA_EMAIL = "Email";
        public const string DATA_NAME = "Name";
        public const string DATA_SURNAME = "Surname";
        public const string DATA_LANGUAGE = "Language";
        public const string DATA_IS_EMAIL_VERIFIED = "IsEmailVerified";
        public const string DATA_IS_VALID = "IsValid";
        public const string DATA_ENABLED = "Enabled";
        public const string DATA_TOKEN = "Token";
        public const string DATA_SESSION_TOKEN = "SessionToken";
        public const string DATA_CREATION_DATE = "CreationDate";
        public const string DATA_EXPIRED_DATE = "ExpiredDate";
        public const string DATA_LAST_LOGIN = "LastLogin";
        public const string DATA_LAST_UPDATE = "LastUpdate";
        public const string DATA_LAST_CHANGE_PASSWORD = "LastChangePassword";


        /// <summary>
        /// Members from TSID_OK through TSID_HTTP2_STREAM take implicit consecutive values 0 to 92,
        /// which the trailing comments record. Inserting or removing a member in that run shifts
        /// every later value, and they would no longer match the numbers the native side returns.
        /// </summary>
        public enum RESULT
        {
            TSID_OK = 0,
            TSID_UNSUPPORTED_PROTOCOL,    /* 1 */
            TSID_FAILED_INIT,             /* 2 */
            TSID_URL_MALFORMAT,           /* 3 */
            TSID_NOT_BUILT_IN,            /* 4 */
            TSID_COULDNT_RESOLVE_PROXY,   /* 5 */
            TSID_COULDNT_RESOLVE_HOST,    /* 6 */
            TSID_COULDNT_CONNECT,         /* 7 */
            TSID_WEIRD_SERVER_REPLY,      /* 8 */
            TSID_REMOTE_ACCESS_DENIED,    /* 9 */
            TSID_FTP_ACCEPT_FAILED,       /* 10 */
            TSID_FTP_WEIRD_PASS_REPLY,    /* 11 */
            TSID_FTP_ACCEPT_TIMEOUT,      /* 12 */
            TSID_FTP_WEIRD_PASV_REPLY,    /* 13 */
            TSID_FTP_WEIRD_227_FORMAT,    /* 14 */
            TSID_FTP_CANT_GET_HOST,       /* 15 */
            TSID_HTTP2,                   /* 16 */
            TSID_FTP_COULDNT_SET_TYPE,    /* 17 */
            TSID_PARTIAL_FILE,            /* 18 */
            TSID_FTP_COULDNT_RETR_FILE,   /* 19 */
            TSID_OBSOLETE20,              /* 20 */
            TSID_QUOTE_ERROR,             /* 21 */
            TSID_HTTP_RETURNED_ERROR,     /* 22 */
            TSID_WRITE_ERROR,             /* 23 */
            TSID_OBSOLETE24,              /* 24 */
            TSID_UPLOAD_FAILED,           /* 25 */
            TSID_READ_ERROR,              /* 26 */
            TSID_OUT_OF_MEMORY,           /* 27 */
            TSID_OPERATION_TIMEDOUT,      /* 28 */
            TSID_OBSOLETE29,              /* 29 */
            TSID_FTP_PORT_FAILED,         /* 30 */
            TSID_FTP_COULDNT_USE_REST,    /* 31 */
            TSID_OBSOLETE32,              /* 32 */
            TSID_RANGE_ERROR,             /* 33 */
            TSID_HTTP_POST_ERROR,         /* 34 */
            TSID_SSL_CONNECT_ERROR,       /* 35 */
            TSID_BAD_DOWNLOAD_RESUME,     /* 36 */
            TSID_FILE_COULDNT_READ_FILE,  /* 37 */
            TSID_LDAP_CANNOT_BIND,        /* 38 */
            TSID_LDAP_SEARCH_FAILED,      /* 39 */
            TSID_OBSOLETE40,              /* 40 */
            TSID_FUNCTION_NOT_FOUND,      /* 41 */
            TSID_ABORTED_BY_CALLBACK,     /* 42 */
            TSID_BAD_FUNCTION_ARGUMENT,   /* 43 */
            TSID_OBSOLETE44,              /* 44 */
            TSID_INTERFACE_FAILED,        /* 45 */
            TSID_OBSOLETE46,              /* 46 */
            TSID_TOO_MANY_REDIRECTS,      /* 47 */
            TSID_UNKNOWN_OPTION,          /* 48 */
            TSID_TELNET_OPTION_SYNTAX,    /* 49 */
            TSID_OBSOLETE50,              /* 50 */
            TSID_PEER_FAILED_VERIFICATION, /* 51 */
            TSID_GOT_NOTHING,             /* 52 */
            TSID_SSL_ENGINE_NOTFOUND,     /* 53 */
            TSID_SSL_ENGINE_SETFAILED,    /* 54 */
            TSID_SEND_ERROR,              /* 55 */
            TSID_RECV_ERROR,              /* 56 */
            TSID_OBSOLETE57,              /* 57 */
            TSID_SSL_CERTPROBLEM,         /* 58 */
            TSID_SSL_CIPHER,              /* 59 */
            TSID_SSL_CACERT,              /* 60 */
            TSID_BAD_CONTENT_ENCODING,    /* 61 */
            TSID_LDAP_INVALID_URL,        /* 62 */
            TSID_FILESIZE_EXCEEDED,       /* 63 */
            TSID_USE_SSL_FAILED,          /* 64 */
            TSID_SEND_FAIL_REWIND,        /* 65 */
            TSID_SSL_ENGINE_INITFAILED,   /* 66 */
            TSID_LOGIN_DENIED,            /* 67 */
            TSID_TFTP_NOTFOUND,           /* 68 */
            TSID_TFTP_PERM,               /* 69 */
            TSID_REMOTE_DISK_FULL,        /* 70 */
            TSID_TFTP_ILLEGAL,            /* 71 */
            TSID_TFTP_UNKNOWNID,          /* 72 */
            TSID_REMOTE_FILE_EXISTS,      /* 73 */
            TSID_TFTP_NOSUCHUSER,         /* 74 */
            TSID_CONV_FAILED,             /* 75 */
            TSID_CONV_REQD,               /* 76 */
            TSID_SSL_CACERT_BADFILE,      /* 77 */

            TSID_REMOTE_FILE_NOT_FOUND,   /* 78 */
            TSID_SSH,                     /* 79 */

            TSID_SSL_SHUTDOWN_FAILED,     /* 80 */
            TSID_AGAIN,                   /* 81 */
            TSID_SSL_CRL_BADFILE,         /* 82 */
            TSID_SSL_ISSUER_ERROR,        /* 83 */
            TSID_FTP_PRET_FAILED,         /* 84 */
            TSID_RTSP_CSEQ_ERROR,         /* 85 */
            TSID_RTSP_SESSION_ERROR,      /* 86 */
            TSID_FTP_BAD_FILE_LIST,       /* 87 */
            TSID_CHUNK_FAILED,            /* 88 */
            TSID_NO_CONNECTION_AVAILABLE, /* 89 */
            TSID_SSL_PINNEDPUBKEYNOTMATCH, /* 90 */
            TSID_SSL_INVALIDCERTSTATUS,   /* 91 */
            TSID_HTTP2_STREAM,            /* 92 */

            /* tsid only error codes (100+)*/
            _TSID_STDC_OFFSET = 100,

            /// <summary>
            /// Each of these is the offset plus the standard C errno number. For example
            /// TSID_EACCES is 100 + 13 = 113.
            /// </summary>
            TSID_EPERM = (_TSID_STDC_OFFSET + 1),               /* Operation not permitted*/
            TSID_ENOENT = (_TSID_STDC_OFFSET + 2),              /* No such file or directory*/
            TSID_ESRCH = (_TSID_STDC_OFFSET + 3),               /* No such process*/
            TSID_EINTR = (_TSID_STDC_OFFSET + 4),               /* Interrupted system call*/
            TSID_EIO = (_TSID_STDC_OFFSET + 5),                 /* I/O error*/
            TSID_ENXIO = (_TSID_STDC_OFFSET + 6),               /* No such device or address*/
            TSID_E2BIG = (_TSID_STDC_OFFSET + 7),               /* Arg list too long*/
            TSID_ENOEXEC = (_TSID_STDC_OFFSET + 8),             /* Exec format error*/
            TSID_EBADF = (_TSID_STDC_OFFSET + 9),               /* Bad file number*/
            TSID_ECHILD = (_TSID_STDC_OFFSET + 10),             /* No child processes*/
            TSID_EAGAIN = (_TSID_STDC_OFFSET + 11),             /* Try again*/
            TSID_ENOMEM = (_TSID_STDC_OFFSET + 12),             /* Out of memory*/
            TSID_EACCES = (_TSID_STDC_OFFSET + 13),             /* Permission denied*/
            TSID_EFAULT = (_TSID_STDC_OFFSET + 14),             /* Bad address*/

            /// <summary>
            /// Offsets 15, 26, 35 and 37 have no member. A native 115 cast to RESULT is still valid
            /// and simply prints as the number 115.
            /// </summary>
            TSID_EBUSY = (_TSID_STDC_OFFSET + 16),              /* Device or resource busy*/
            TSID_EEXIST = (_TSID_STDC_OFFSET + 17),             /* File exists*/
            TSID_EXDEV = (_TSID_STDC_OFFSET + 18),              /* Cross-device link*/
            TSID_ENODEV = (_TSID_STDC_OFFSET + 19),             /* No such device*/
            TSID_ENOTDIR = (_TSID_STDC_OFFSET + 20),            /* Not a directory*/
            TSID_EISDIR = (_TSID_STDC_OFFSET + 21),             /* Is a directory*/
            TSID_EINVAL = (_TSID_STDC_OFFSET + 22),             /* Invalid argument*/
            TSID_ENFILE = (_TSID_STDC_OFFSET + 23),             /* File table overflow*/
            TSID_EMFILE = (_TSID_STDC_OFFSET + 24),             /* Too many open files*/
            TSID_ENOTTY = (_TSID_STDC_OFFSET + 25),             /* Not a typewriter*/

            TSID_EFBIG = (_TSID_STDC_OFFSET + 27),              /* File too large*/
            TSID_ENOSPC = (_TSID_STDC_OFFSET + 28),             /* No space left on device*/
            TSID_ESPIPE = (_TSID_STDC_OFFSET + 29),             /* Illegal seek*/
            TSID_EROFS = (_TSID_STDC_OFFSET + 30),              /* Read-only file system*/
            TSID_EMLINK = (_TSID_STDC_OFFSET + 31),             /* Too many links*/
            TSID_EPIPE = (_TSID_STDC_OFFSET + 32),              /* Broken pipe*/
            TSID_EDOM = (_TSID_STDC_OFFSET + 33),               /* Math arg out of domain of func*/
            TSID_ERANGE = (_TSID_STDC_OFFSET + 34),             /* Math result not representable*/

            /// <summary>
            /// TSID_EDEADLOCK shares the value 136, so Enum.ToString on 136 may return either name.
            /// </summary>
            TSID_EDEADLK = (_TSID_STDC_OFFSET + 36),
            TSID_EDEADLOCK = TSID_EDEADLK,

            TSID_ENAMETOOLONG = (_TSID_STDC_OFFSET + 38),       /* Filename too long*/
            TSID_ENOLCK = (_TSID_STDC_OFFSET + 39),             /* No record locks available*/
            TSID_ENOSYS = (_TSID_STDC_OFFSET + 40),             /* Function not implemented*/
            TSID_ENOTEMPTY = (_TSID_STDC_OFFSET + 41),          /* Directory not empty*/
            TSID_EILSEQ = (_TSID_STDC_OFFSET + 42),             /* Illegal byte sequence*/
            /// <summary>
            /// At 180 this is the top of the offset block and stays below the 200-and-up service
            /// codes, so the two ranges never collide.
            /// </summary>
            TSID_STRUNCATE = (_TSID_STDC_OFFSET + 80),          /* String was truncated   */
            /// <summary>
            /// The only negative member, kept apart from every positive code.
            /// </summary>
            TSID_EXCEPTION = -1,

            /// <summary>
            /// Explicit, sparse codes from 200 to 1000. TSID_ERR_TIMED_OUT (1000) is a different
            /// value from TSID_OPERATION_TIMEDOUT (28), so a timeout check must test both.
            /// </summary>
            TSID_ACCESS_DENIED = 200,                      
            TSID_LOGIN_FAILED = 201,                       
            TSID_USER_NOT_ENABLED = 202,                   
            TSID_PASSWORD_EXPIRED = 203,
            TSID_INVALID_TOKEN = 217,                           
            TSID_NOT_AUTHORIZED = 221,                          
            TSID_APP_NOT_EXISTS = 321,                          
            TSID_VALIDATION_FAILED = 500,                       
            TSID_INVALID_PASSWORD = 502,                        
            TSID_INVALID_LOGIN = 506,                           
            TSID_REQUIRED_DATA = 520,                           
            TSID_INVALID_EMAIL = 901,                          
            TSID_ERR_TIMED_OUT = 1000                         
        };
        
        /// <summary>
        /// The DLL is loaded on the first call to any of these methods. A missing file throws
        /// DllNotFoundException and an absent entry point throws EntryPointNotFoundException at
        /// that call. CharSet.Ansi converts every string to the system ANSI code page.
        /// </summary>
        [DllImport("tsidclnt.dll", EntryPoint = "tsidSetProxy", CharSet = CharSet.Ansi)]
        [Obsolete("SetProxy è deprecata, usare SetConfig(FLAGS.PROXY, \"proxy\")")]
        public static extern RESULT SetProxy(string url);

        [DllImport("tsidclnt.dll", EntryPoint = "tsidSetProxyUserPwd", CharSet = CharSet.Ansi)]
        [Obsolete("SetProxyUserPwd è deprecata, usare SetConfig(FLAGS.PROXY_USERPWD, \"user:pwd\")")]
        public static extern RESULT SetProxyUserPwd(string userPwd);

        [DllImport("tsidclnt.dll", EntryPoint = "tsidSetProxyType", CharSet = CharSet.Ansi)]
        [Obsolete("SetProxyType è deprecata, usare SetConfig(FLAGS.PROXY_TYPE, type)")]
        public static extern RESULT SetProxyType(curl_proxytype type);

        [DllImport("tsidclnt.dll", EntryPoint = "tsidSetProxyAuth", CharSet = CharSet.Ansi)]
        [Obsolete("SetProxyAuth è deprecata, usare SetConfig(FLAGS.PROXY_AUTH, auth)")]
        public static extern RESULT SetProxyAuth(uint auth);

        /// <summary>
        /// Both SetConfig overloads bind the same native entry point; the int form passes the value
        /// directly. An enum such as curl_proxytype must be cast to int to select this overload.
        /// </summary>
        [DllImport("tsidclnt.dll", EntryPoint = "tsidSetConfig", CharSet = CharSet.Ansi)]
        public static extern RESULT SetConfig(FLAGS flag, int value);

        /// <summary>
        /// The string form passes an ANSI character pointer instead. C# picks the overload by
        /// argument type, so SetConfig(FLAGS.PROXY, "host:port") lands here.
        /// </summary>
        [DllImport("tsidclnt.dll", EntryPoint = "tsidSetConfig", CharSet = CharSet.Ansi)]
        public static extern RESULT SetConfig(FLAGS flag, string value);

        /// <summary>
        /// Takes no arguments and reports only through its RESULT.
        /// </summary>
        [DllImport("tsidclnt.dll", EntryPoint = "tsidCheckService", CharSet = CharSet.Ansi)]
        public static extern RESULT CheckService();

        /// <summary>
        /// Takes three strings, while OnlineAuth below also takes an AES key and IV, each marshaled
        /// as ANSI text.
        /// </summary>
        [DllImport("tsidclnt.dll", EntryPoint = "tsidOfflineAuth", CharSet = CharSet.Ansi)]
        public static extern RESULT OfflineAuth(string appCode, string email, string password);

        [DllImport("tsidclnt.dll", EntryPoint = "tsidOnlineAuth", CharSet = CharSet.Ansi)]
        public static extern RESULT OnlineAuth(string appCode, string appAESKey, string appAESIV, string email, string password);

        /// <summary>
        /// The StringBuilder is marshaled as an in/out ANSI buffer. Create it with capacity at
        /// least length, for example new StringBuilder(256) with length 256, because the native
        /// side is told only length. The return is an int rather than RESULT.
        /// </summary>
        [DllImport("tsidclnt.dll", EntryPoint = "tsidGetUserData", CharSet = CharSet.Ansi)]
        public static extern int GetUserData(string appCode, string email, string password, string param, StringBuilder buffer, uint length);

        /// <summary>
        /// Same entry point, but it passes the address of a single byte variable instead of a text
        /// buffer, with length still sent as given.
        /// </summary>
        [DllImport("tsidclnt.dll", EntryPoint = "tsidGetUserData", CharSet = CharSet.Ansi)]
        public static extern int GetUserData(string appCode, string email, string password, string param, out byte buffer, uint length);

        /// <summary>
        /// Fills buffer with the text for result, using the same capacity rule as GetUserData. Any
        /// RESULT member, including the aliases and -1, can be passed.
        /// </summary>
        [DllImport("tsidclnt.dll", EntryPoint = "tsidGetErrorMessage", CharSet = CharSet.Ansi)]
        public static extern int GetErrorMessage(RESULT result, StringBuilder buffer, uint length);
    }
}
