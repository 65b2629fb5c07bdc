UPDATE Magazzino SET RagioneSociale = @Ragione_Sociale, Indirizzo = @Indirizzo, CAP = @CAP, IDComune = @IDComune WHERE IDAzienda = @IDAzienda
