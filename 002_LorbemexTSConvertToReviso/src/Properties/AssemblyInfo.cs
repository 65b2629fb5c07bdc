using System.Reflection;
using System.Runtime.InteropServices;

// Informazioni generali sull'assembly
[assembly: AssemblyTitle("Lorbemex.TS.ConvertToReviso")]
[assembly: AssemblyDescription("Conversione dei dati contabili in Reviso")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Lorbemex")]
[assembly: AssemblyProduct("Lorbemex.TS.ConvertToReviso")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Le classi sono esposte al programma ospite tramite COM
[assembly: ComVisible(true)]

// GUID della libreria dei tipi esposta a COM
[assembly: Guid("48aa9786-7625-4e7d-97ad-eb8186efb1bf")]

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
