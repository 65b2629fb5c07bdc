/*
 * Carries one voucher identifier as a single settable integer property.
 */
namespace Lorbemex.TS.ConvertToReviso
{
    public class Voucher
    {
        public int VoucherId { get; set; }
    }
}
