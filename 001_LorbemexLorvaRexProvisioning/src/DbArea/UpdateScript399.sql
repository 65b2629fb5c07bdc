VERSION: 3.9.9
// Servizi in rete e verifica del contratto
DISABLE ERRORS
GO
CREATE TABLE [dbo].[HUB_Servizi] ([ID] int NOT NULL PRIMARY KEY, [AESKey_TSID] varchar(255) NULL, [AESIV_TSID] varchar(255) NULL, [APP_CODE_TSID] varchar(64) NULL, [VerificaContrattoUrl] varchar(255) NULL, [PWD_Contracts] varchar(255) NULL)
GO
ALTER TABLE TitolareLicenza ADD ContrattoFirmato int NULL
GO
ALTER TABLE TitolareLicenza ADD CompanyCode varchar(255) NULL
GO
ALTER TABLE TitolareLicenza ADD InstallationCode varchar(255) NULL
GO
ALTER TABLE TitolareLicenza ADD EnvironmentCode varchar(255) NULL
GO
ALTER TABLE TitolareLicenza ADD DataVerificaContratto datetime NULL
GO
ENABLE ERRORS
GO
IF NOT EXISTS (SELECT ID FROM HUB_Servizi WHERE ID = 1) INSERT INTO HUB_Servizi (ID, VerificaContrattoUrl) VALUES (1, 'http://127.0.0.1:18183/VerificaContratto.asmx')
GO
IF NOT EXISTS (SELECT IDRelease FROM Release WHERE IDRelease = 64) INSERT INTO Release (IDRelease, Release, DBUPEseguito) VALUES (64, '3.9.9', 0)
GO
UPDATE VoceDaAggiornare SET Stato = 0, IDRelease = 64 WHERE IDVoce IN (0, 1, 5, 6, 7, 8, 9, 10)
GO
