UPDATE ComponenteSwAbilitata SET Descrizione = @Descrizione, NumeroLicenze = @NumeroLicenze WHERE NomeCompSW = @NomeCompSW
