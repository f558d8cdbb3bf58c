// Stand-ins for the maker's servers, on this machine. The addresses the game sends to are settings
// read from servers.json beside the program; when "serve" is true the program starts the servers
// there (port 0: a free port, written back into the address). The A/B config backend answers from
// the data file abtest.json beside the program: GET <abtestUrl>/config/<version> gives "config",
// POST /ab/register gives "register", POST /ab/notifyStatus is acknowledged, GET /ab/test/<test key>
// gives "status"; anything else is 404. The receipt verification server refuses every receipt.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StandIn.Servers
{
    public static class ServerSettings
    {
        public static bool Serve;
        public static string ABTestUrl;
        public static string VerificationUrl;
        /// <summary>The address the game checks its connection against; no stand-in server answers there.</summary>
        public static string ConnectivityUrl;
        private static bool started;

        static ServerSettings()
        {
            JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "servers.json")));
            Serve = (bool)settings["serve"];
            ABTestUrl = (string)settings["abtestUrl"];
            VerificationUrl = (string)settings["verificationUrl"];
            ConnectivityUrl = (string)settings["connectivityUrl"];
        }

        /// <summary>Starts the stand-in servers at the addresses of the settings when the settings ask for it.</summary>
        public static void StartIfAsked()
        {
            if (!Serve || started) return;
            started = true;
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "abtest.json")));
            ABTestUrl = Listen(ABTestUrl, (method, path) => ABTest(data, method, path));
            VerificationUrl = Listen(VerificationUrl, (method, path) => new JObject { ["status"] = "ERROR", ["type"] = "INVALID_RECEIPT", ["message"] = "Receipt refused" });
        }

        private static JToken ABTest(JObject data, string method, string path)
        {
            if (method == "GET" && path.StartsWith("/config/")) return data["config"];
            if (method == "POST" && path == "/ab/register") return data["register"];
            if (method == "POST" && path == "/ab/notifyStatus") return new JObject { ["status"] = "OK" };
            if (method == "GET" && path == "/ab/test/" + (string)data["register"]["test_key"]) return new JObject { ["status"] = data["status"] };
            return null;
        }

        private static string Listen(string url, Func<string, string, JToken> answer)
        {
            var address = new UriBuilder(url);
            if (address.Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                address.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + address.Host + ":" + address.Port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    JToken body = answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath);
                    byte[] bytes = Encoding.UTF8.GetBytes(body == null ? "Not found" : body.ToString());
                    context.Response.StatusCode = body == null ? 404 : 200;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return address.Uri.ToString().TrimEnd('/');
        }
    }
}
