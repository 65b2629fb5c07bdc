/*
 * Checks each TablesReader getter against what the service holds for an agreement. By reflection,
 * the reader is given the token of a fresh Export signup and the service's URL.
 */
using System.Linq;
using System.Reflection;
using Lorbemex.TS.ConvertToReviso;
using Newtonsoft.Json.Linq;
using Xunit;
using static Lorbemex.Tests.Reviso;

namespace Lorbemex.Tests
{
    [Collection("Reviso")]
    public class TablesReaderTests
    {
        [Fact]
        public void Placeholder_credentials_get_no_table()
        {
            // TablesReader signs in with the placeholder agreement, which the service never handed out.
            Assert.Null(new TablesReader(true).GetPayments());
        }

        [Theory]
        [InlineData("GetPayments", "payment-types")]
        [InlineData("GetPaymentTerms", "payment-terms")]
        [InlineData("GetProvinces", "provinces/IT")]
        [InlineData("GetProductGroups", "product-groups")]
        [InlineData("GetVatTypes", "vat-types")]
        [InlineData("GetVatAccountTypes", "vat-accounts")]
        public void Getter_reads_the_agreement_table(string getter, string path)
        {
            ExportToReviso x = Export();
            // Adds a VAT account, so vat-accounts also holds one created by this agreement.
            x.AddVatAccount("IVA 10%", "V10", 1, 10, 1, 1010, 0);
            TablesReader reader = new TablesReader(true);
            // The reader is given the session of an agreement the stand-in created.
            foreach (string name in new[] { "token", "urlRevisoRest" })
                typeof(TablesReader).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(reader, name == "token" ? Field(x, "token") : RevisoStandIn.Url);
            // The getter is named by the data row; its rows are turned back into JSON and compared
            // by name, in order.
            object rows = typeof(TablesReader).GetMethod(getter).Invoke(reader, null);
            string[] expected = Names(Held(x, path));
            // Two empty lists would compare equal, so the held table must not be empty.
            Assert.NotEmpty(expected);
            Assert.Equal(expected, Names(JArray.FromObject(rows)));
        }
    }
}
