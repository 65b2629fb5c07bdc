UPDATE Anagrafica SET PersonaFisica = @PersonaFisica, Anagrafica = @Anagrafica, Nome = @Nome, Sesso = @Sesso, PartitaIva = @PartitaIva, CodiceFiscale = @CodiceFiscale,
Indirizzo = @Indirizzo, IDComune = @IDComune, Cap = @Cap, EMailInternet = @EMailInternet, Telefono = @Telefono
WHERE IDAnagrafica = @IDAnagrafica
