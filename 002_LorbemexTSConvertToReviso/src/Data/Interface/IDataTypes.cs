namespace Lorbemex.TS.ComConvertToReviso.Data.Interface
{
    // Interfacce COM delle anagrafiche. Il convertitore riceve gli array tramite queste interfacce e
    // legge i dati dalle classi che le implementano.

    public interface IAccountingYearType
    {
    }

    public interface IProductType
    {
    }

    public interface ICustomerType
    {
    }

    public interface IDeliveryLocationType
    {
    }

    public interface ITenderContractType
    {
    }

    public interface ISupplierType
    {
    }
}
