// Stand-in for the account server (a sign-in service) that the client signs in at. It serves, on
// 127.0.0.1, Settings.UrlApi's "login" (form fields username and password checked against
// users.json; on a match that user's JSON, otherwise 404), "servers" (servers.json) and "store/logs"
// (appends the posted log to a file). Run as the client's HTTP proxy, it answers a request for any
// other host with an empty page and refuses HTTPS tunnels. Its users hold no purchased product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace AccountServer
{
    public class Server
    {
        private readonly TcpListener _listener;
        private readonly string _usersFile;
        private readonly string _serversFile;
        private readonly string _logFile;

        public Server(int port, string usersFile, string serversFile, string logFile)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _usersFile = usersFile;
            _serversFile = serversFile;
            _logFile = logFile;
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = _listener.AcceptTcpClient();
                        ThreadPool.QueueUserWorkItem(_ => Serve(client));
                    }
                }
                catch (SocketException)
                {
                    // Stopped.
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        public static void Main(string[] args)
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 8731,
                Path.Combine(here, "users.json"), Path.Combine(here, "servers.json"), Path.Combine(here, "logs.txt"));
            server.Start();
            Console.WriteLine("Account server stand-in on http://127.0.0.1:{0}/api/", server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var head = ReadHead(stream);
                    var lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    var request = lines[0].Split(' ');
                    var length = 0;
                    foreach (var line in lines)
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    var body = new byte[length];
                    for (var read = 0; read < length;)
                        read += stream.Read(body, read, length - read);

                    string status, answer;
                    Answer(request[0], request[1], Encoding.UTF8.GetString(body), out status, out answer);
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    var header = Encoding.ASCII.GetBytes(string.Format(
                        "HTTP/1.1 {0}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
                        status, bytes.Length));
                    stream.Write(header, 0, header.Length);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine("REQUEST FAILED: " + e.Message);
                }
            }
        }

        private static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                var b = stream.ReadByte();
                if (b < 0)
                    break;
                head.Append((char)b);
            }
            return head.ToString();
        }

        private void Answer(string method, string target, string body, out string status, out string answer)
        {
            status = "200 OK";
            answer = "";
            if (method == "CONNECT")
            {
                status = "403 Forbidden";
                return;
            }
            var path = target;
            if (target.StartsWith("http://"))
            {
                var uri = new Uri(target);
                // A proxied request for another host gets an empty page.
                IPAddress ip;
                var ownHost = uri.Host == "localhost" || IPAddress.TryParse(uri.Host, out ip) && IPAddress.IsLoopback(ip);
                if (!ownHost || uri.Port != Port)
                    return;
                path = uri.AbsolutePath;
            }
            var form = HttpUtility.ParseQueryString(body);
            if (path.EndsWith("/login"))
                answer = Login(form["username"], form["password"], out status);
            else if (path.EndsWith("/servers"))
                answer = File.ReadAllText(_serversFile);
            else if (path.EndsWith("/store/logs"))
                lock (_logFile)
                    File.AppendAllText(_logFile, form["log"] + Environment.NewLine);
            else
                status = "404 Not Found";
        }

        private string Login(string userName, string password, out string status)
        {
            var js = new JavaScriptSerializer();
            var users = js.Deserialize<Dictionary<string, Dictionary<string, object>>>(File.ReadAllText(_usersFile));
            Dictionary<string, object> user;
            if (userName == null || !users.TryGetValue(userName, out user) || (string)user["password"] != password)
            {
                status = "404 Not Found";
                return "{}";
            }
            status = "200 OK";
            var answer = new Dictionary<string, object>(user);
            answer.Remove("password");
            answer["username"] = userName;
            answer["today"] = DateTime.Today.ToString("yyyy-MM-dd");
            return js.Serialize(answer);
        }
    }
}
