SELECT Azienda.IDAzienda, Anagrafica.IDAnagrafica, AttivitaAzienda.IDAttivitaAzienda, Filiale.IDFiliale
FROM ((Anagrafica INNER JOIN Azienda ON Azienda.IDAnagrafica = Anagrafica.IDAnagrafica)
INNER JOIN AttivitaAzienda ON AttivitaAzienda.IDAzienda = Azienda.IDAzienda)
INNER JOIN Filiale ON Filiale.IDAttivitaAzienda = AttivitaAzienda.IDAttivitaAzienda
WHERE Anagrafica.Anagrafica = @Anagrafica
ORDER BY Azienda.IDAzienda, AttivitaAzienda.IDAttivitaAzienda, Filiale.IDFiliale
