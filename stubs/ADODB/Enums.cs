// Stand-in for the ADO COM library (ADODB interop assembly): the enumerations used by the licence
// import, with the values of the ADO type library.
namespace ADODB
{
    public enum CursorTypeEnum
    {
        adOpenUnspecified = -1,
        adOpenForwardOnly = 0,
        adOpenKeyset = 1,
        adOpenDynamic = 2,
        adOpenStatic = 3
    }

    public enum LockTypeEnum
    {
        adLockUnspecified = -1,
        adLockReadOnly = 1,
        adLockPessimistic = 2,
        adLockOptimistic = 3,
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
