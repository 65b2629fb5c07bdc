UPDATE Esercizio SET DataInizio = @DataInizio, DataFine = @DataFine, Esercizio = @Esercizio WHERE IDAzienda = @IDAzienda
