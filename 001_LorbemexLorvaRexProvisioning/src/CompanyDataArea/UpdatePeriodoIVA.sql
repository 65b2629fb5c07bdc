UPDATE PeriodoIva SET PeriodoIva = @PeriodoIva, Anno = @Anno WHERE IDAzienda = @IDAzienda
