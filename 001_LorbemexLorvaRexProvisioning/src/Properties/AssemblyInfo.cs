using System.Reflection;
using System.Runtime.InteropServices;

// Product e Company compongono le chiavi di registro (Software\VB and VBA Program Settings\{Product})
// e i percorsi dei file ({CommonApplicationData}\{Company}\{Product}).
[assembly: AssemblyTitle("Lorbemex.LorvaRex.Provisioning")]
[assembly: AssemblyDescription("Configurazione al primo avvio del gestionale")]
[assembly: AssemblyCompany("Lorbemex")]
[assembly: AssemblyProduct("LorvaRex")]
[assembly: AssemblyCopyright("Copyright © Lorbemex")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("3.9.0.0")]
[assembly: AssemblyFileVersion("3.9.0.0")]
