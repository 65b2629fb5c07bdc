VERSION: 3.9.8
// Utente: credenziali del servizio di autenticazione
DISABLE ERRORS
GO
ALTER TABLE Utente ADD SolraDexID varchar(255) NULL
GO
ALTER TABLE Utente ADD SolraDexPassword varchar(255) NULL
GO
ALTER TABLE Utente ADD SolraDexUltimoAccesso datetime NULL
GO
ENABLE ERRORS
GO
IF NOT EXISTS (SELECT IDRelease FROM Release WHERE IDRelease = 63) INSERT INTO Release (IDRelease, Release, DBUPEseguito) VALUES (63, '3.9.8', 0)
GO
UPDATE VoceDaAggiornare SET Stato = 0, IDRelease = 63 WHERE IDVoce IN (0, 7)
GO
