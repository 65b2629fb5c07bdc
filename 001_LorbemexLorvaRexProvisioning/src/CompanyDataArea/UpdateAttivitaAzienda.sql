UPDATE AttivitaAzienda SET AttivitaAzienda = @AttivitaAzienda WHERE IDAzienda = @IDAzienda
