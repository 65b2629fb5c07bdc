UPDATE AttivitaAziendaPerPeriodoIva SET IDCodiceAttivita = @IDCodiceAttivita, TipoLiquidazioneIva = @TipoLiquidazioneIva WHERE IDAttivitaAzienda = @IDAttivitaAzienda
