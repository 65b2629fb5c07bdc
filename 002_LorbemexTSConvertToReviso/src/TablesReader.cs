/*
 * Reads reference tables from the Reviso REST API: payment types, payment terms, Italian
 * provinces, product groups, VAT types and VAT accounts. Each Get method logs in lazily when no
 * token is held. It then sends one GET with the app secret and grant token headers and
 * deserializes the JSON list. LoginToTrialMaster picks the production or test URLs from the Test
 * flag and stores them, with the token, in instance fields that every later request reads. All
 * calls on one instance therefore share one login.
 */
using Lorbemex.TS.ComConvertToReviso.Data;
using Lorbemex.TS.ConvertToReviso.Interface;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Lorbemex.TS.ConvertToReviso
{
    /// <summary>
    /// Fixes the class identifier COM uses for this type.
    /// </summary>
    [Guid("8EF16231-E1D4-4A41-A762-3B6799A5CAE4")]
    public class TablesReader : ITablesReader
    {
        /// <summary>
        /// Grant token from the last login. It is null before any login and empty after a login
        /// whose reply held no token, and either state triggers a new login on the next Get call.
        /// </summary>
        String token = null;

        /// <summary>
        /// These base URLs are set only inside LoginToTrialMaster. Changing Test after a login does
        /// not switch them until another login runs.
        /// </summary>
        String urlReviso = null;
        String urlRevisoRest = null;

        /// <summary>
        /// Test selects the test URLs instead of the production ones at login time.
        /// </summary>
        public TablesReader(Boolean test)
        {
            this.Test = test;
        }


        public String Agreement { get; private set; }

        public String UserName { get; private set; }

        public String Password { get; private set; }

        public Boolean Test { get; set; }

        public PaymentType[] GetPayments()
        {
            try
            {
                // Login to trialmaster
                if (String.IsNullOrEmpty(token))
                {
                    this.LoginToTrialMaster();
                }

                var client = new RestSharp.RestClient(this.urlRevisoRest);
                // The timeout is in milliseconds: 300000 ms is five minutes.
                client.Timeout = 300000;

                var request = new RestSharp.RestRequest("/payment-types", RestSharp.Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Properties.Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", this.token);
                // Only the first page is fetched. Rows beyond pagesize, or beyond the server's
                // maximum page size, are not read.
                request.AddQueryParameter("pagesize", "1000");
                var response = client.Execute(request);
                if (response != null)
                {
                    // Any other status, such as 401 for a rejected token, falls through to return
                    // null rather than throwing.
                    if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        var result = JsonConvert.DeserializeObject<RevisoCollectionResponseMessage<PaymentType>>(response.Content);
                        // An OK reply whose JSON has no collection leaves Collection null, so
                        // ToArray throws and the catch rewraps that error.
                        return result.Collection.ToArray();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception that holds only the message, so the original type,
                // stack trace and inner exception are not passed on.
                throw new Exception(ex.Message);
            }
        }

        public PaymentTermsType[] GetPaymentTerms()
        {
            try
            {
                // Login to trialmaster
                if (String.IsNullOrEmpty(token))
                {
                    this.LoginToTrialMaster();
                }

                var client = new RestSharp.RestClient(this.urlRevisoRest);
                client.Timeout = 300000;

                // Same flow as GetPayments, against the payment-terms endpoint.
                var request = new RestSharp.RestRequest("/payment-terms", RestSharp.Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Properties.Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", this.token);
                request.AddQueryParameter("pagesize", "1000");
                var response = client.Execute(request);
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        var result = JsonConvert.DeserializeObject<RevisoCollectionResponseMessage<PaymentTermsType>>(response.Content);
                        return result.Collection.ToArray();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public ProvinceType[] GetProvinces()
        {
            try
            {
                // Login to trialmaster
                if (String.IsNullOrEmpty(token))
                {
                    this.LoginToTrialMaster();
                }

                var client = new RestSharp.RestClient(this.urlRevisoRest);
                client.Timeout = 300000;

                // Provinces are fetched for country code IT only.
                var request = new RestSharp.RestRequest("/provinces/IT", RestSharp.Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Properties.Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", this.token);
                request.AddQueryParameter("pagesize", "1000");
                var response = client.Execute(request);
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        var result = JsonConvert.DeserializeObject<RevisoCollectionResponseMessage<ProvinceType>>(response.Content);
                        return result.Collection.ToArray();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public ProductGroupType[] GetProductGroups()
        {
            try
            {
                // Login to trialmaster
                if (String.IsNullOrEmpty(token))
                {
                    this.LoginToTrialMaster();
                }

                var client = new RestSharp.RestClient(this.urlRevisoRest);
                client.Timeout = 300000;

                // Same flow for product groups.
                var request = new RestSharp.RestRequest("/product-groups", RestSharp.Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Properties.Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", this.token);
                request.AddQueryParameter("pagesize", "1000");
                var response = client.Execute(request);
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        var result = JsonConvert.DeserializeObject<RevisoCollectionResponseMessage<ProductGroupType>>(response.Content);
                        return result.Collection.ToArray();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public VatType[] GetVatTypes()
        {
            try
            {
                // Login to trialmaster
                if (String.IsNullOrEmpty(token))
                {
                    this.LoginToTrialMaster();
                }

                var client = new RestSharp.RestClient(this.urlRevisoRest);
                client.Timeout = 300000;

                // VAT types, and VAT accounts below, follow the same flow on their own endpoints.
                var request = new RestSharp.RestRequest("/vat-types", RestSharp.Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Properties.Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", this.token);
                request.AddQueryParameter("pagesize", "1000");
                var response = client.Execute(request);
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        var result = JsonConvert.DeserializeObject<RevisoCollectionResponseMessage<VatType>>(response.Content);
                        return result.Collection.ToArray();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public VatAccountType[] GetVatAccountTypes()
        {
            try
            {
                // Login to trialmaster
                if (String.IsNullOrEmpty(token))
                {
                    this.LoginToTrialMaster();
                }

                var client = new RestSharp.RestClient(this.urlRevisoRest);
                client.Timeout = 300000;

                var request = new RestSharp.RestRequest("/vat-accounts", RestSharp.Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("X-AppSecretToken", Properties.Resources.RevisoAppSecretToken);
                request.AddHeader("X-AgreementGrantToken", this.token);
                request.AddQueryParameter("pagesize", "1000");
                var response = client.Execute(request);
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
                    {
                        var result = JsonConvert.DeserializeObject<RevisoCollectionResponseMessage<VatAccountType>>(response.Content);
                        return result.Collection.ToArray();
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns true and stores the token when the access request succeeds and its body mentions
        /// token. Otherwise it returns false and leaves the token empty. It throws when a
        /// credential is empty, or when the access request fails or returns a status other than
        /// 200.
        /// </summary>
        private Boolean LoginToTrialMaster()
        {

            // The URLs come from resources, test or production according to the Test flag, and
            // every Get method reuses them.
            if (this.Test)
            {
                urlReviso = Properties.Resources.UrlRevisoTest;
                urlRevisoRest = Properties.Resources.UrlRevisoRestTest;
            }
            else
            {
                urlReviso = Properties.Resources.UrlReviso;
                urlRevisoRest = Properties.Resources.UrlRevisoRest;
            }

            // The credentials are fixed here and, after the first login, exposed through the
            // read-only Agreement, UserName and Password properties.
            this.Agreement = "<AGREEMENT_NUMBER>";
            this.UserName = "<USERNAME>";
            this.Password = "<PASSWORD>";

            // Rejects empty credentials before any network call.
            if (this.Agreement.Length == 0 || this.UserName.Length == 0 || this.Password.Length == 0)
                throw new Exception("Non tutti i dati di accesso a Reviso sono stati forniti correttamente.");

            // Crea l'URL di login
            String loginUrl = urlReviso + "/internal/login.asp";

            // The form post to the login page runs first and is waited on with Wait. An HTTP
            // failure therefore surfaces as an AggregateException, which the calling Get method
            // rewraps.
            var localHttpClient = new System.Net.Http.HttpClient()
            {
                BaseAddress = new Uri(urlReviso),
            };

            var content = new StringContent("aftalenr=" + this.Agreement + "&brugernavn=" + this.UserName + "&Password=" + this.Password, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(loginUrl))
            {
                Content = content,
            };

            var result = localHttpClient.SendAsync(request);
            result.Wait();

            var respMsgTmp = result.Result;

            localHttpClient.Dispose();

            // Second step: a POST to the access endpoint, with the public app ID in the query
            // string and the credentials as form parameters. Its reply carries the grant token.
            var client = new RestSharp.RestClient(urlReviso);
            var req = new RestSharp.RestRequest("api1/requestaccess.ashx", RestSharp.Method.POST);
            req.AddQueryParameter("appPublicToken", Properties.Resources.RevisoAppPublicID);
            req.AddParameter("inputAgreement", this.Agreement);
            req.AddParameter("inputUsername", this.UserName);
            req.AddParameter("inputPassword", this.Password);

            var response = client.Execute(req);

            // Any non-200 status or transport error stops the login with an exception instead of
            // returning false.
            if (response == null || response.StatusCode != System.Net.HttpStatusCode.OK || response.ErrorException != null)
                throw new Exception("Non è stato possibile accedere a Reviso.");

            token = string.Empty;
            // The substring check keeps replies without a token, such as an empty body, from being
            // deserialized. A match still needs the JSON to have a token property.
            if (response.Content.Length > 0 && response.Content.Contains("token"))
            {
                Token tokenT = (Token)JsonConvert.DeserializeObject(response.Content, typeof(Token));

                // A body like {"token":"abc"} leaves token set to abc for all later requests on
                // this instance.
                token = tokenT.token;
                return true;
            }

            return false;
        }
    }
}
