namespace Lorbemex.LorvaRex.Provisioning
{
    /// <summary>
    /// Voci di aggiornamento applicate da UpdateDatabaseAction; i valori sono gli IDVoce della
    /// tabella VoceDaAggiornare e dei VOCIDAAGGIORNARE della configurazione.
    /// AggiornamentoDatabase (0) è sempre applicata, le altre solo se presenti in IDVoceList.
    /// </summary>
    public enum VoceDaAggiornare
    {
        AggiornamentoDatabase = 0,
        MenuArea = 1,
        MenuAreaPersonale = 2,
        Tastiere = 3,
        LayoutVecchi = 4,
        LayoutNuovi = 5,
        Schede = 6,
        Report = 7,
        CategoriaContributiva = 8,
        NomenclaturaCombinata = 9,
        Memo = 10,
        MerceContoVisione = 11
    }
}
