UPDATE Filiale SET Indirizzo = @Indirizzo, IDComune = @IDComune, CAP = @CAP WHERE IDFiliale = @IDFiliale
