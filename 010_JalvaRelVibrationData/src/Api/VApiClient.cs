/*
 * Talks to a JSON server over HTTP for tree, schematic, upload, calculation and health calls. Each
 * operation puts the user and a password hash into the request's Auth through VAuthJson.Create and
 * passes it to RequestJson. RequestJson gets a fresh client from GetClient, posts, checks the HTTP
 * status, deserializes the reply and calls Validate on it. IsUp instead sends a GET to the health
 * path and turns every failure into false. Address must be set before any call because GetClient
 * builds the base URI from it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace JalvaRel.Vibration.Data.Api
{
    public class VApiClient
    {
        public string Address { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// When true, IsUp answers false without touching the network.
        /// </summary>
        public bool ForceLocal { get; set; } = false;
        /// <summary>
        /// When true, GetClient installs a callback that accepts any server certificate.
        /// </summary>
        public bool TrustAllCertificates { get; set; } = false;

        /// <summary>
        /// These paths are resolved against Address: an Address ending in a slash keeps its last
        /// path segment, while one without it has that segment replaced by the action path.
        /// </summary>
        public const string ActionTree = "api/tree";
        public const string ActionUpload = "api/upload";
        public const string ActionSchematic = "api/schematic";
        public const string ActionHealth = "api/health";
        public const string ActionCalculate = "api/calculate";

        public VApiClient()
        {
        }

        public VApiClient(string address, string user, string password)
            : this()
        {
            Address = address;
            User = user;
            Password = password;
        }

        public async Task<VBaseResponseJson> UploadDatasets(VUploadRequestJson request)
        {
            request.Auth = VAuthJson.Create(User, Password);
            return await RequestJson<VBaseResponseJson>(ActionUpload, request);
        }

        public async Task<bool> IsUp()
        {
            if (ForceLocal) return false;
            try
            {
                using (var client = GetClient())
                {
                    var response = await client.GetAsync(ActionHealth);
                    response.EnsureSuccessStatusCode();

                    var content = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<InterfaceResponse>(content);

                    // A status text containing "up" in any letter case counts as up. A missing
                    // body or status gives false, and so does any exception, including a null or
                    // malformed Address.
                    return result?.status?.ToLowerInvariant()?.Contains("up") ?? false;
                }
            }
            catch
            {
                return false;
            }

        }

        public async Task<VShematicJson> GetSchematic(long folderId, int width, int heigth)
        {
            try
            {
                var request = new VShematicrequestJson()
                {
                    FolderId = folderId,
                    Auth = VAuthJson.Create(User, Password),
                    Width = width,
                    Height = heigth
                };
                return await RequestJson<VShematicJson>(ActionSchematic, request);
            }
            catch(ApiClientException api)
            {
                // Only ApiClientException from Validate reaches this branch. An HTTP 404 makes
                // EnsureSuccessStatusCode throw HttpRequestException, which the next catch
                // rethrows, so null means the body itself reported 404.
                if (api.Status == VBaseResponseJson.StatusNotFound) return null;
                throw api;
            }
            catch 
            {
                throw; 
            }
        }

        /// <summary>
        /// Each argument overrides the matching VNodeRequestJson field, so recursive is false here
        /// unless passed, although the class starts it as true.
        /// </summary>
        public async Task<VNodeResponseJson> RequestTreeNodes(long? parentNodeId = null, bool recursive = false, bool loadsettings = true, bool all = false, string siurceFilter = "api-data-source")
        {
            var request = new VNodeRequestJson()
            {
                Auth = VAuthJson.Create(User, Password),
                Id = parentNodeId,
                Recursive = recursive,
                Loadsettings = loadsettings,
                SourceKeyFilter = siurceFilter,
                All = all
            };
            return await RequestJson<VNodeResponseJson>(ActionTree, request);
        }

        public async Task Calculate(long folderId)
        {
            var request = new IdRequestJson()
            {
                Auth = VAuthJson.Create(User, Password),
                Id = folderId
            };
            // The reply is discarded, but Validate still throws when its status is not 200.
            await RequestJson<VBaseResponseJson>(ActionCalculate, request);
        }

        /// <summary>
        /// Each call builds a new client that the caller must dispose; new Uri throws when Address
        /// is null or not absolute.
        /// </summary>
        private HttpClient GetClient()
        {
            HttpClient client = null;

            if(TrustAllCertificates)
            {
                var clientHandler = new HttpClientHandler();
                clientHandler.ServerCertificateCustomValidationCallback += (sender, cert, chaun, ssPolicyError) => { return true; };
                client = new HttpClient(clientHandler); ;
            }
            else
            {
                client = new HttpClient();
            }
            client.BaseAddress = new Uri(Address);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }

        /// <summary>
        /// HTTP errors surface as HttpRequestException, and a non-200 status inside the body as
        /// ApiClientException. The body is written with System.Text.Json, so the JsonPropertyName
        /// names apply, while the reply is read with Newtonsoft.
        /// </summary>
        private async Task<T> RequestJson<T>(string action, VBaseRequestJson parameter) where T : VBaseResponseJson
        {
            using (var client = GetClient())
            {
                // Sent as object so the request's own type is written, not only the base's auth.
                var response = await client.PostAsJsonAsync(action, (object)parameter);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<T>(content);
                result.Validate();
                return result;
            }
        }

        /// <summary>
        /// Health reply with the lowercase status property that IsUp reads.
        /// </summary>
        public class InterfaceResponse
        {
            public string status { get; set; }
        }
    }
}
