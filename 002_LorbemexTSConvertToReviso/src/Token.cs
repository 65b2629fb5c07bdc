/*
 * Deserialization target for the login reply. LoginToTrialMaster reads only token.
 */
namespace Lorbemex.TS.ConvertToReviso
{
    public class Token
    {
        public string token { get; set; }
    }
}
