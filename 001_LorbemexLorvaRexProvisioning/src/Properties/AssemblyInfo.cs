using System.Reflection;

// Product e Company compongono le chiavi di registro (Software\VB and VBA Program Settings\{Product})
// e i percorsi dei file ({CommonApplicationData}\{Company}\{Product}).
[assembly: AssemblyCompany("Lorbemex")]
[assembly: AssemblyProduct("LorvaRex")]
