// Stand-in for the ADO COM library (ADODB interop assembly): the enumerations used by the licence
// import, with the values of the ADO type library.
namespace ADODB
{
    public enum CursorTypeEnum
    {
        adOpenStatic = 3
    }

    public enum LockTypeEnum
    {
        adLockBatchOptimistic = 4
    }

    /// <summary>
    /// Field types a persisted recordset declares (dt:type of the schema).
    /// </summary>
    public enum FieldTypeEnum
    {
        adSmallInt = 2,
        adInteger = 3,
        adDouble = 5,
        adCurrency = 6,
        adBoolean = 11,
        adUnsignedTinyInt = 17,
        adBigInt = 20,
        adGUID = 72,
        adDBTimeStamp = 135,
        adVarWChar = 202
    }
}
