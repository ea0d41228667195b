// Stand-in for the game's server and the outside web (not a Unity type): a small HTTP server on 127.0.0.1 that
// answers the passcode route (from its own list of codes, remembering which player used which) and, used as an
// HTTP proxy (HTTP_PROXY=http://127.0.0.1:<port>, or UseAsProxy()), the connectivity probe pages. Anything else 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandIn
{
    public class StandInServer
    {
        // The numeric order of the game's PasscodeStatus: INVALID, ALREADY_USED, DUPLICATED, VALID, UNKNOWN, NOTCONNECTED.
        public const int INVALID = 0;
        public const int ALREADY_USED = 1;
        public const int DUPLICATED = 2;
        public const int VALID = 3;
        public const int UNKNOWN = 4;
        public const int NOTCONNECTED = 5;

        // Same form as the data's "PASSCODE" route: {0} game name, {1} player id, {2} passcode.
        public string RouteTemplate = "passcode/{0}/{1}/{2}";
        public readonly List<string> ValidCodes = new List<string> { "WELCOME2026", "BUILDER100", "FREEGEMS" };
        // Code -> the player who used it first.
        public readonly Dictionary<string, string> UsedCodes = new Dictionary<string, string>();
        // Absolute URL -> page served to a proxied GET; the game's connectivity probe needs "Google" or "speedtest".
        public readonly Dictionary<string, string> Pages = new Dictionary<string, string>
        {
            { "http://www.google.com/", "<html><head><title>Google</title></head><body>Google (stand-in)</body></html>" },
            { "http://www.speedtest.cn/", "<html><head><title>speedtest</title></head><body>speedtest (stand-in)</body></html>" }
        };

        private readonly TcpListener listener;
        private Thread thread;

        public StandInServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        public void Start()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            thread = new Thread(AcceptLoop) { IsBackground = true, Name = "StandInServer" };
            thread.Start();
            Console.WriteLine("[StandInServer] listening on " + Url);
        }

        public void Stop()
        {
            listener.Stop();
        }

        // Points this process's default proxy (used by WebClient and HttpClient) at this server, like HTTP_PROXY.
        public void UseAsProxy()
        {
            WebProxy proxy = new WebProxy(Url);
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    string[] requestLine = ReadLine(stream).Split(' ');
                    int contentLength = 0;
                    string line;
                    while ((line = ReadLine(stream)).Length > 0)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        {
                            int.TryParse(line.Substring(15).Trim(), out contentLength);
                        }
                    }
                    for (int i = 0; i < contentLength && stream.ReadByte() >= 0; i++)
                    {
                    }
                    int status = 404;
                    string body = "not found";
                    if (requestLine.Length >= 2)
                    {
                        Answer(requestLine[0], requestLine[1], ref status, ref body);
                        Console.WriteLine("[StandInServer] " + requestLine[0] + " " + requestLine[1] + " -> " + status);
                    }
                    byte[] content = Encoding.UTF8.GetBytes(body);
                    string type = body.StartsWith("{") ? "application/json" : "text/html";
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found")
                        + "\r\nContent-Type: " + type + "; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
            catch (IOException)
            {
            }
        }

        private void Answer(string method, string target, ref int status, ref string body)
        {
            string page;
            lock (Pages)
            {
                if (method == "GET" && Pages.TryGetValue(target, out page))
                {
                    status = 200;
                    body = page;
                    return;
                }
            }
            Uri uri;
            string pathAndQuery = Uri.TryCreate(target, UriKind.Absolute, out uri) ? uri.PathAndQuery : target;
            Match match = RouteRegex().Match(pathAndQuery);
            if (match.Success)
            {
                status = 200;
                body = Passcode(Uri.UnescapeDataString(match.Groups["p1"].Value), Uri.UnescapeDataString(match.Groups["p2"].Value).Trim());
            }
        }

        private Regex RouteRegex()
        {
            string pattern = "";
            foreach (string part in Regex.Split(RouteTemplate, @"(\{[0-2]\})"))
            {
                pattern += part.Length == 3 && part[0] == '{' ? "(?<p" + part[1] + ">[^/?&#]*)" : Regex.Escape(part);
            }
            return new Regex("(^|/)" + pattern + "$");
        }

        private string Passcode(string player, string code)
        {
            int result;
            lock (UsedCodes)
            {
                if (code.Length == 0 || !ValidCodes.Contains(code))
                {
                    result = INVALID;
                }
                else if (UsedCodes.ContainsKey(code))
                {
                    result = ALREADY_USED;
                }
                else
                {
                    UsedCodes[code] = player;
                    result = VALID;
                }
            }
            Console.WriteLine("[StandInServer] passcode \"" + code + "\" from player \"" + player + "\": " + result);
            long date = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string names = "INVALID,ALREADY_USED,DUPLICATED,VALID";
            return "{\"date\":" + date + ",\"success\":" + (result == VALID ? "true" : "false") + ",\"responseCode\":" + result
                + ",\"response\":" + (result == VALID ? "{\"coins\":0,\"gems\":0,\"hat\":\"\",\"toy\":\"\"}" : "\"" + names.Split(',')[result] + "\"") + "}";
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            return line.ToString();
        }
    }
}
