CREATE TABLE [dbo].[Release] (
	[IDRelease] int NOT NULL PRIMARY KEY,
	[Release] varchar(20) NULL,
	[DBUPEseguito] bit NULL,
	[UrlServicePack] varchar(255) NULL
)
GO
CREATE TABLE [dbo].[VoceDaAggiornare] (
	[IDVoce] int NOT NULL PRIMARY KEY,
	[NomeVoce] varchar(64) NULL,
	[Descrizione] varchar(255) NULL,
	[Stato] bit NULL,
	[IDRelease] int NULL,
	[VisibileUtente] bit NULL,
	[Richiesto] bit NULL
)
GO
CREATE TABLE [dbo].[ComponenteSwAbilitata] (
	[NomeCompSW] varchar(16) NOT NULL PRIMARY KEY,
	[Descrizione] varchar(255) NULL,
	[NumeroLicenze] int NULL,
	[Visibile] bit NULL
)
GO
CREATE TABLE [dbo].[ComponenteSwAttiva] (
	[NomeCompSW] varchar(16) NULL,
	[IdHWPC] varchar(64) NULL
)
GO
CREATE TABLE [dbo].[Utente] (
	[IDUtente] int NOT NULL PRIMARY KEY,
	[Utente] nvarchar(128) NULL,
	[Password] nvarchar(128) NULL,
	[Dominio] nvarchar(128) NULL,
	[AutentificaNT] bit NULL,
	[Amministratore] bit NULL,
	[AccountBloccato] bit NULL,
	[Immagine] image NULL,
	[SolraDexID] varchar(255) NULL,
	[SolraDexPassword] varchar(255) NULL,
	[SolraDexUltimoAccesso] datetime NULL
)
GO
CREATE TABLE [dbo].[ConfigurazioneMenu] (
	[IDConfigurazioneMenu] int NOT NULL PRIMARY KEY,
	[UsoInterno1] bit NULL
)
GO
CREATE TABLE [dbo].[TitolareLicenza] (
	[IDAziendaTitolareLicenza] int NOT NULL PRIMARY KEY,
	[ContrattoFirmato] int NULL,
	[CompanyCode] varchar(255) NULL,
	[InstallationCode] varchar(255) NULL,
	[EnvironmentCode] varchar(255) NULL,
	[DataVerificaContratto] datetime NULL
)
GO
CREATE TABLE [dbo].[Valuta] (
	[IDValuta] int NOT NULL PRIMARY KEY,
	[Valuta] varchar(40) NULL
)
GO
CREATE TABLE [dbo].[Anagrafica] (
	[IDAnagrafica] int NOT NULL PRIMARY KEY,
	[Anagrafica] varchar(255) NULL,
	[Nome] varchar(40) NULL,
	[PersonaFisica] bit NULL,
	[Sesso] varchar(1) NULL,
	[PartitaIva] varchar(14) NULL,
	[CodiceFiscale] varchar(16) NULL,
	[Indirizzo] varchar(255) NULL,
	[IDComune] int NULL,
	[Cap] varchar(5) NULL,
	[EMailInternet] varchar(255) NULL,
	[Telefono] varchar(18) NULL,
	[IDValuta] int NULL
)
GO
CREATE TABLE [dbo].[Azienda] (
	[IDAzienda] int NOT NULL PRIMARY KEY,
	[IDAnagrafica] int NULL
)
GO
CREATE TABLE [dbo].[AttivitaAzienda] (
	[IDAttivitaAzienda] int NOT NULL PRIMARY KEY,
	[IDAzienda] int NULL,
	[AttivitaAzienda] varchar(40) NULL
)
GO
CREATE TABLE [dbo].[AttivitaAziendaPerPeriodoIva] (
	[IDAttivitaAziendaPerPeriodoIva] int NOT NULL PRIMARY KEY,
	[IDAttivitaAzienda] int NULL,
	[IDPeriodoIva] int NULL,
	[IDCodiceAttivita] int NULL,
	[TipoLiquidazioneIva] int NULL
)
GO
CREATE TABLE [dbo].[Filiale] (
	[IDFiliale] int NOT NULL PRIMARY KEY,
	[IDAttivitaAzienda] int NULL,
	[Filiale] varchar(40) NULL,
	[Indirizzo] varchar(40) NULL,
	[IDComune] int NULL,
	[CAP] varchar(5) NULL
)
GO
CREATE TABLE [dbo].[Magazzino] (
	[IDMagazzino] int NOT NULL PRIMARY KEY,
	[IDAzienda] int NULL,
	[RagioneSociale] varchar(255) NULL,
	[Indirizzo] varchar(40) NULL,
	[CAP] varchar(5) NULL,
	[IDComune] int NULL
)
GO
CREATE TABLE [dbo].[Esercizio] (
	[IDEsercizio] int NOT NULL PRIMARY KEY,
	[IDAzienda] int NULL,
	[Esercizio] varchar(40) NULL,
	[DataInizio] datetime NULL,
	[DataFine] datetime NULL
)
GO
CREATE TABLE [dbo].[PeriodoIva] (
	[IDPeriodoIva] int NOT NULL PRIMARY KEY,
	[IDAzienda] int NULL,
	[PeriodoIva] varchar(40) NULL,
	[Anno] int NULL
)
GO
CREATE TABLE [dbo].[EdizioneBilancioEuropeoSole] (
	[EdizioneBilancioEuropeoSole] int NOT NULL PRIMARY KEY,
	[Campo1] bit NULL
)
GO
CREATE TABLE [dbo].[Semaforo] (
	[IDSemaforo] int NOT NULL PRIMARY KEY,
	[IDUtente] int NULL,
	[IDFunzione] int NULL,
	[IDAzione] int NULL,
	[IDFiliale] int NULL,
	[IDTipoOggetto] int NULL,
	[IDOggetto] int NULL,
	[MachineID] varchar(40) NULL,
	[Variato] bit NULL,
	[DataAttivazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ReportTipoOggetto] (
	[IDReportTipoOggetto] int NOT NULL PRIMARY KEY,
	[IDTipoOggetto] int NULL,
	[ReportTipoOggetto] varchar(255) NULL,
	[IDTipoFoglio] int NULL,
	[Larghezza] int NULL,
	[Altezza] int NULL,
	[NumeroCopie] smallint NULL,
	[Orientamento] smallint NULL,
	[IDCategoriaReport] int NULL
)
GO
CREATE TABLE [dbo].[Gestore] (
	[IDGestore] int NOT NULL PRIMARY KEY,
	[Gestore] varchar(64) NULL
)
GO
CREATE TABLE [dbo].[TipoOggetto] (
	[IDTipoOggetto] int NOT NULL PRIMARY KEY,
	[TipoOggetto] varchar(64) NULL,
	[IDGestore] int NULL
)
GO
CREATE TABLE [dbo].[Processo] (
	[IDProcesso] int NOT NULL PRIMARY KEY,
	[Processo] varchar(64) NULL,
	[IDTipoOggetto] int NULL
)
GO
CREATE TABLE [dbo].[ParametroProcesso] (
	[IDParametroProcesso] int NOT NULL PRIMARY KEY,
	[IDProcesso] int NULL,
	[ParametroProcesso] varchar(64) NULL
)
GO
CREATE TABLE [dbo].[Funzione] (
	[IDFunzione] int NOT NULL PRIMARY KEY,
	[Funzione] varchar(64) NULL,
	[IDTipoOggetto] int NULL
)
GO
CREATE TABLE [dbo].[FlussoFunzione] (
	[IDFlussoFunzione] int NOT NULL PRIMARY KEY,
	[IDFunzione] int NULL,
	[IDFunzioneSuccessiva] int NULL
)
GO
CREATE TABLE [dbo].[ViewPerTipoOggetto] (
	[IDViewPerTipoOggetto] int NOT NULL PRIMARY KEY,
	[IDTipoOggetto] int NULL,
	[ViewPerTipoOggetto] varchar(64) NULL
)
GO
CREATE TABLE [dbo].[ReportDMPerTipoOggetto] (
	[IDReportDMPerTipoOggetto] int NOT NULL PRIMARY KEY,
	[IDTipoOggetto] int NULL,
	[ReportDMPerTipoOggetto] varchar(64) NULL
)
GO
CREATE TABLE [dbo].[ColPerReportDMPerTipoOggetto] (
	[IDColPerReportDMPerTipoOggetto] int NOT NULL PRIMARY KEY,
	[IDReportDMPerTipoOggetto] int NULL,
	[ColPerReportDMPerTipoOggetto] varchar(64) NULL
)
GO
CREATE TABLE [dbo].[ProcessoPerFunzione] (
	[IDProcessoPerFunzione] int NOT NULL PRIMARY KEY,
	[IDProcesso] int NULL,
	[IDFunzione] int NULL,
	[Sequenza] smallint NULL,
	[DataUltimaVariazione] datetime NULL,
	[IDUtenteUltimaVariazione] int NULL,
	[VirtualDelete] int NULL
)
GO
CREATE TABLE [dbo].[ParametroProcessoPerFunzione] (
	[IDParametroProcessoPerFunzione] int NOT NULL PRIMARY KEY,
	[IDProcessoPerFunzione] int NULL,
	[IDParametroProcesso] int NULL,
	[ParametroProcessoPerFunzione] varchar(255) NULL,
	[DataUltimaVariazione] datetime NULL,
	[IDUtenteUltimaVariazione] int NULL,
	[VirtualDelete] int NULL
)
GO
CREATE TABLE [dbo].[ModelloLayout] (
	[IDModelloLayout] int NOT NULL PRIMARY KEY,
	[IDTipoOggetto] int NULL,
	[ModelloLayout] varchar(40) NULL,
	[Annotazioni] varchar(255) NULL,
	[DataUltimaVariazione] datetime NULL,
	[IDUtenteUltimaVariazione] int NULL,
	[VirtualDelete] int NULL
)
GO
CREATE TABLE [dbo].[SezionePerModelloLayout] (
	[IDSezionePerModelloLayout] int NOT NULL PRIMARY KEY,
	[IDModelloLayout] int NULL,
	[SezionePerModelloLayout] varchar(40) NULL,
	[Height_] smallint NULL,
	[Width_] smallint NULL,
	[Left_] smallint NULL,
	[Top_] smallint NULL,
	[BackColor_] int NULL,
	[Picture_] varchar(255) NULL,
	[TabIndex_] smallint NULL
)
GO
CREATE TABLE [dbo].[CampoPerSezione] (
	[IDCampoPerSezione] int NOT NULL PRIMARY KEY,
	[IDCampoLorbemex] int NULL,
	[IDTipoOggetto] int NULL,
	[IDCampoAssociato] int NULL,
	[IDSezionePerModelloLayout] int NULL,
	[IDDettaglioPerSezione] int NULL,
	[Appearance_] smallint NULL,
	[BorderStyle_] smallint NULL,
	[Caption_] varchar(255) NULL,
	[FormulaOrPicture_] varchar(255) NULL,
	[Left_] smallint NULL,
	[Top_] smallint NULL,
	[Height_] smallint NULL,
	[Width_] smallint NULL,
	[Font_] varchar(40) NULL,
	[BackColor_] int NULL,
	[ForColor_] int NULL,
	[TabIndex_] smallint NULL,
	[Visible_] bit NULL,
	[BackStyle_] smallint NULL
)
GO
CREATE TABLE [dbo].[DettaglioPerSezione] (
	[IDDettaglioPerSezione] int NOT NULL PRIMARY KEY,
	[IDDettaglioPerTipoOggetto] int NULL,
	[DettaglioPerSezione] varchar(40) NULL,
	[IDSezionePerModelloLayout] int NULL,
	[Left_] smallint NULL,
	[Top_] smallint NULL,
	[Width_] smallint NULL,
	[Height_] smallint NULL,
	[TabIndex_] smallint NULL
)
GO
CREATE TABLE [dbo].[PulsantePerDettaglio] (
	[IDDettaglioPerSezione] int NULL,
	[TipoPulsante] smallint NULL,
	[Caption_] varchar(255) NULL,
	[Left_] smallint NULL,
	[Top_] smallint NULL,
	[Height_] smallint NULL,
	[Width_] smallint NULL,
	[Font_] varchar(40) NULL,
	[Picture_] varchar(255) NULL,
	[BackColor_] int NULL,
	[ForColor_] int NULL,
	[TabIndex_] smallint NULL,
	[Visible_] bit NULL
)
GO
CREATE TABLE [dbo].[CampoPerDettaglio] (
	[IDDettaglioPerSezione] int NULL,
	[IDTipoOggetto] int NULL,
	[IDCampoLorbemex] int NULL,
	[Caption_] varchar(255) NULL,
	[Width_] decimal(9,2) NULL,
	[Font_] varchar(40) NULL,
	[BackColor_] int NULL,
	[ForColor_] int NULL,
	[HeaderFont_] varchar(40) NULL,
	[HeaderBackColor_] int NULL,
	[HeaderForColor_] int NULL,
	[Visible_] bit NULL,
	[Index_] smallint NULL
)
GO
CREATE TABLE [dbo].[FunzionalitaPerCampoPerSezione] (
	[IDFunzionalita] int NULL,
	[IDCampoPerSezione] int NULL
)
GO
CREATE TABLE [dbo].[TestataIE] (
	[IDTestataIE] int NOT NULL PRIMARY KEY,
	[TestataIE] varchar(255) NULL,
	[NomeClasseOggetto] varchar(100) NULL,
	[NomeClasseFormato] varchar(100) NULL,
	[ConfigurazioneOggetto] varchar(max) NULL,
	[ConfigurazioneFormato] varchar(max) NULL,
	[FileMappaturaDMT] varchar(255) NULL,
	[DataCreazione] datetime NULL,
	[DataUltimaImportazione] datetime NULL,
	[DataUltimaEsportazione] datetime NULL,
	[ConfigurazioneDiSistema] smallint NULL,
	[ConfigurazioneTustena] smallint NULL,
	[MappaturaDMT] varchar(max) NULL
)
GO
CREATE TABLE [dbo].[VoceMenu] (
	[IDVoceMenu] int NOT NULL PRIMARY KEY,
	[IDVoceMenuPadre] int NULL,
	[IDFiliale] int NULL,
	[IDFunzione] int NULL,
	[VoceMenu] varchar(64) NULL,
	[Progressivo] smallint NULL,
	[IdentificativoIconaRisorsa] smallint NULL,
	[Descrizione] varchar(255) NULL
)
GO
CREATE TABLE [dbo].[CategoriaContributiva] (
	[IDCategoriaContributiva] int NOT NULL PRIMARY KEY,
	[Codice] varchar(10) NULL,
	[CategoriaContributiva] varchar(255) NULL,
	[Scaglione1] decimal(18,2) NULL,
	[Scaglione2] decimal(18,2) NULL,
	[Scaglione3] decimal(18,2) NULL,
	[Scaglione4] decimal(18,2) NULL,
	[Aliquota1] decimal(18,2) NULL,
	[Aliquota2] decimal(18,2) NULL,
	[Aliquota3] decimal(18,2) NULL,
	[Aliquota4] decimal(18,2) NULL,
	[Anno] smallint NULL,
	[ContributoINPS4] bit NULL,
	[ContributoINPS10] bit NULL,
	[Abbattimento1] decimal(18,2) NULL,
	[Abbattimento2] decimal(18,2) NULL,
	[Abbattimento3] decimal(18,2) NULL,
	[Abbattimento4] decimal(18,2) NULL,
	[Scaglione1Euro] decimal(18,2) NULL,
	[Scaglione2Euro] decimal(18,2) NULL,
	[Scaglione3Euro] decimal(18,2) NULL,
	[Scaglione4Euro] decimal(18,2) NULL,
	[IDTipoCausaleContributo] int NULL
)
GO
CREATE TABLE [dbo].[NomenclaturaCombinata] (
	[IDNomenclaturaCombinata] int NOT NULL PRIMARY KEY,
	[NomenclaturaCombinata] varchar(255) NULL,
	[CodiceDoganale] varchar(16) NULL,
	[Anno] smallint NULL,
	[UnitaSupplementare] bit NULL,
	[DescrizioneUnitaSupplementare] varchar(40) NULL,
	[Servizio] bit NULL
)
GO
CREATE TABLE [dbo].[Oggetto] (
	[IDOggetto] int NOT NULL PRIMARY KEY,
	[IDTipoOggetto] int NULL,
	[Oggetto] varchar(64) NULL
)
GO
CREATE TABLE [dbo].[Movimento] (
	[IDMovimento] int NOT NULL PRIMARY KEY,
	[IDTipoMovimento] int NULL,
	[IDUnitaDiMisura] int NULL,
	[IDMagazzino] int NULL,
	[IDCambio] int NULL,
	[IDMovimentoCollegato] int NULL,
	[IDAnagrafica] int NULL,
	[IDTipoAnagrafica] int NULL,
	[IDAzienda] int NULL,
	[IDOggetto] int NULL,
	[IDTipoOggetto] int NULL,
	[IDFunzione] int NULL,
	[IDProcessoPerFunzione] int NULL,
	[IDArticolo] int NULL,
	[Oggetto] varchar(64) NULL,
	[DataMovimento] datetime NULL,
	[DataDocumento] datetime NULL,
	[DescrizioneArticolo] varchar(255) NULL,
	[QuantitaTotale] decimal(18,2) NULL,
	[Importo] decimal(18,2) NULL,
	[GeneratoDaKit] bit NULL,
	[GeneratoDaCessione] bit NULL,
	[QuantitaMovimentata] decimal(18,2) NULL,
	[DataUltimaVariazione] datetime NULL,
	[IDUtenteUltimaVariazione] int NULL,
	[VirtualDelete] int NULL,
	[IDLottoArticolo] int NULL,
	[IDMatricolaArticolo] int NULL,
	[IDMovimentoKitCollegato] int NULL,
	[IDValoriOggettoDettaglio] int NULL,
	[LivelloKit] smallint NULL,
	[Nascosto] bit NULL,
	[IDMovimentoVarianteCollegato] int NULL,
	[ScontoPerc1] decimal(18,2) NULL,
	[ScontoPerc2] decimal(18,2) NULL,
	[ScontoPerc3] decimal(18,2) NULL,
	[ScontoPerc4] decimal(18,2) NULL,
	[ScontoPerc5] decimal(18,2) NULL,
	[ScontoImporto1] decimal(18,2) NULL,
	[ScontoImporto2] decimal(18,2) NULL,
	[ScontoImporto3] decimal(18,2) NULL,
	[ScontoImporto4] decimal(18,2) NULL,
	[ScontoImporto5] decimal(18,2) NULL,
	[PrezzoUnitario] decimal(18,2) NULL,
	[PrezzoScontato] decimal(18,2) NULL,
	[IDArticoloFiscale] int NULL,
	[NumeroDocumento] varchar(20) NULL,
	[IDInventario] int NULL
)
GO
CREATE TABLE [dbo].[PianoDeiConti] (
	[IDPianoDeiConti] int NOT NULL PRIMARY KEY,
	[PianoDeiConti] varchar(64) NULL,
	[IDEsercizio] int NULL,
	[IDAzienda] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ElementoPDC] (
	[IDElementoPDC] int NOT NULL PRIMARY KEY,
	[IDPianoDeiConti] int NULL,
	[IDElementoPDCPadre] int NULL,
	[Codice] varchar(16) NULL,
	[ElementoPDC] varchar(64) NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ContoPDC] (
	[IDContoPDC] int NOT NULL PRIMARY KEY,
	[Codice] varchar(16) NULL,
	[ContoPDC] varchar(64) NULL,
	[IDElementoPDCContropartita] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ContoPerPDC] (
	[IDContoPDC] int NULL,
	[IDElementoPDC] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ContoAutomatico] (
	[IDContoAutomatico] int NOT NULL PRIMARY KEY,
	[IDFiliale] int NULL,
	[IDAzienda] int NULL,
	[IDContoCassa] int NULL,
	[IDContoArrotondamenti] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ElementoPDCAutomatico] (
	[IDElementoPDCAutomatico] int NOT NULL PRIMARY KEY,
	[IDEsercizio] int NULL,
	[IDAzienda] int NULL,
	[IDFiliale] int NULL,
	[IDElementoPDCClienti] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[PersonalizzazionePerFiliale] (
	[IDPersonalizzazionePerFiliale] int NOT NULL PRIMARY KEY,
	[IDFiliale] int NULL,
	[IDContoCassa] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ContoPerCausaleContabile] (
	[IDContoPerCausaleContabile] int NOT NULL PRIMARY KEY,
	[IDAzienda] int NULL,
	[IDEsercizio] int NULL,
	[IDCausaleContabile] int NULL,
	[IDContoPDC] int NULL,
	[IDElementoPDC] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ModelloPDC] (
	[IDModelloPDC] int NOT NULL PRIMARY KEY,
	[ModelloPDC] varchar(64) NULL
)
GO
CREATE TABLE [dbo].[PianoDeiContiXModelloPDC] (
	[IDModelloPDC] int NULL,
	[IDPianoDeiConti] int NULL,
	[PianoDeiConti] varchar(64) NULL,
	[IDEsercizio] int NULL,
	[IDAzienda] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ElementoPDCXModelloPDC] (
	[IDModelloPDC] int NULL,
	[IDElementoPDC] int NULL,
	[IDPianoDeiConti] int NULL,
	[IDElementoPDCPadre] int NULL,
	[Codice] varchar(16) NULL,
	[ElementoPDC] varchar(64) NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ContoPDCXModelloPDC] (
	[IDModelloPDC] int NULL,
	[IDContoPDC] int NULL,
	[Codice] varchar(16) NULL,
	[ContoPDC] varchar(64) NULL,
	[IDElementoPDCContropartita] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ContoPerPDCXModelloPDC] (
	[IDModelloPDC] int NULL,
	[IDContoPDC] int NULL,
	[IDElementoPDC] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ContoAutomaticoXModelloPDC] (
	[IDModelloPDC] int NULL,
	[IDContoAutomatico] int NULL,
	[IDFiliale] int NULL,
	[IDAzienda] int NULL,
	[IDContoCassa] int NULL,
	[IDContoArrotondamenti] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ElementoPDCAutomaticoXModelloPDC] (
	[IDModelloPDC] int NULL,
	[IDElementoPDCAutomatico] int NULL,
	[IDEsercizio] int NULL,
	[IDAzienda] int NULL,
	[IDFiliale] int NULL,
	[IDElementoPDCClienti] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[PersonalizzazionePerFilialeXModelloPDC] (
	[IDModelloPDC] int NULL,
	[IDPersonalizzazionePerFiliale] int NULL,
	[IDFiliale] int NULL,
	[IDContoCassa] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[ContoPerCausaleContabileXModelloPDC] (
	[IDModelloPDC] int NULL,
	[IDContoPerCausaleContabile] int NULL,
	[IDAzienda] int NULL,
	[IDEsercizio] int NULL,
	[IDCausaleContabile] int NULL,
	[IDContoPDC] int NULL,
	[IDElementoPDC] int NULL,
	[DataUltimaVariazione] datetime NULL
)
GO
CREATE TABLE [dbo].[HUB_Servizi] (
	[ID] int NOT NULL PRIMARY KEY,
	[AESKey_TSID] varchar(255) NULL,
	[AESIV_TSID] varchar(255) NULL,
	[APP_CODE_TSID] varchar(64) NULL,
	[VerificaContrattoUrl] varchar(255) NULL,
	[PWD_Contracts] varchar(255) NULL
)
GO
