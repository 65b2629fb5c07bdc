IF NOT EXISTS (SELECT IDUtente FROM Utente WHERE Utente = @username AND AutentificaNT = @istrusted)
INSERT INTO Utente (IDUtente, Utente, Password, Dominio, AutentificaNT, Amministratore, AccountBloccato, Immagine)
SELECT ISNULL(MAX(IDUtente), 0) + 1, @username, @password, @domain, @istrusted, 1, 0, @picture FROM Utente
