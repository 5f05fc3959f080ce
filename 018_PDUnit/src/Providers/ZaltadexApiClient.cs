using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TORROZO.Conversion.Zaltadex;

namespace PDUnit.Providers
{
    /// <summary>
    /// Client of the REST task service: logs in (api/login, user and password give a token), gets
    /// the task tree (api/tasks) and uploads one main task with its zip of DAT files (api/upload),
    /// which the service answers with the diagnosis of each test point. A reply whose code is not 0
    /// throws with the service's message.
    /// </summary>
    public class ZaltadexApiClient
    {
        private readonly Uri _base;
        private readonly string _user;
        private readonly string _password;
        private string _token;

        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public ZaltadexApiClient(string baseAddress, string user, string password)
        {
            _base = new Uri(baseAddress.EndsWith("/") ? baseAddress : baseAddress + "/");
            _user = user;
            _password = password;
        }

        private static T Check<T>(string json) where T : ResponseBaseZaltadex
        {
            var resp = JsonConvert.DeserializeObject<T>(json);
            if (resp == null)
                throw new Exception("Empty reply!");
            if (resp.Code != 0)
                throw new Exception(resp.Message);
            return resp;
        }

        private async Task<HttpClient> CreateClient()
        {
            var client = new HttpClient { BaseAddress = _base, Timeout = Timeout };
            if (_token == null)
            {
                var body = JsonConvert.SerializeObject(new AuthRequestZaltadex { UserAccount = _user, Password = _password });
                using (var resp = await client.PostAsync("api/login", new StringContent(body, Encoding.UTF8, "application/json")))
                {
                    resp.EnsureSuccessStatusCode();
                    _token = Check<AuthResponseZaltadex>(await resp.Content.ReadAsStringAsync()).Data?.Token;
                }
            }
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            return client;
        }

        public async Task<TaskListResponseZaltadex> GetTasksAsyncPDU()
        {
            using (var client = await CreateClient())
            using (var resp = await client.GetAsync("api/tasks"))
            {
                resp.EnsureSuccessStatusCode();
                return Check<TaskListResponseZaltadex>(await resp.Content.ReadAsStringAsync());
            }
        }

        public async Task<UploadResponseZaltadex> UploadMainTaskPDUAsync(MainTaskPDUZaltadex task, string zipPath)
        {
            using (var client = await CreateClient())
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StringContent(JsonConvert.SerializeObject(task), Encoding.UTF8, "application/json"), "task");
                var file = new ByteArrayContent(File.ReadAllBytes(zipPath));
                file.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
                content.Add(file, "file", Path.GetFileName(zipPath));
                using (var resp = await client.PostAsync("api/upload", content))
                {
                    resp.EnsureSuccessStatusCode();
                    return Check<UploadResponseZaltadex>(await resp.Content.ReadAsStringAsync());
                }
            }
        }
    }

    /// <summary>Reply of api/tasks: the main tasks under data.</summary>
    public class TaskListResponseZaltadex : ResponseBaseZaltadex
    {
        [JsonProperty("data")]
        public TaskListDataZaltadex Data { get; set; }
    }

    public class TaskListDataZaltadex
    {
        [JsonProperty("mainTasks")]
        public List<MainTaskPDUZaltadex> MainTasks { get; set; } = new List<MainTaskPDUZaltadex>();
    }

    /// <summary>Reply of api/upload: the uploaded main task with the diagnosis of its points.</summary>
    public class UploadResponseZaltadex : ResponseBaseZaltadex
    {
        [JsonProperty("data")]
        public MainTaskPDUZaltadex Data { get; set; }

        public IEnumerable<TestPoingPDUZaltadex> GetAllPoints()
        {
            return Data?.SubTasks.SelectMany(s => s.Clearances).SelectMany(c => c.TestPoints) ?? Enumerable.Empty<TestPoingPDUZaltadex>();
        }
    }
}
