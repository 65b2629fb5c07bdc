// Operazioni finali dell'aggiornamento: i semafori rimasti aperti vengono rilasciati
DELETE FROM Semaforo WHERE IDUtente = -1
GO
