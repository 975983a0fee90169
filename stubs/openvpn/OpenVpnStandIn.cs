// Stand-in for openvpn.exe, the OpenVPN host program, which cannot run here (no TAP adapter, no
// server). It reads the command line that BrivaTia.VPNServices.OpenVpn builds, reports a missing
// config, certificate or key file as OpenVPN does, serves the management interface on the
// --management port, waits for "hold release", asks for the 'Auth' username and password, refuses an
// empty one with AUTH_FAILED and exits, and otherwise reports "Initialization Sequence Completed"
// and then sends >BYTECOUNT lines until it is killed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OpenVpnStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, List<string>>();
            List<string> current = null;
            foreach (var arg in args)
            {
                if (arg.StartsWith("--"))
                    options[arg.Substring(2)] = current = new List<string>();
                else if (current != null)
                    current.Add(arg);
            }

            foreach (var file in new[] { "config", "ca", "cert", "key", "tls-auth" })
            {
                List<string> value;
                if (options.TryGetValue(file, out value) && value.Count > 0 && !File.Exists(value[0]))
                {
                    Console.WriteLine("Cannot load {0} file {1}", file, value[0]);
                    Console.WriteLine("Exiting due to fatal error");
                    return 1;
                }
            }

            List<string> management;
            if (!options.TryGetValue("management", out management) || management.Count < 2)
            {
                Console.WriteLine("Options error: --management needs an address and a port");
                return 1;
            }

            var listener = new TcpListener(IPAddress.Parse(management[0]), int.Parse(management[1]));
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                Console.WriteLine("Socket bind failed on local address {0}:{1}: {2}", management[0], management[1], e.Message);
                Console.WriteLine("Exiting due to fatal error");
                return 1;
            }
            Console.WriteLine("MANAGEMENT: TCP Socket listening on [AF_INET]{0}:{1}", management[0], management[1]);

            using (var client = listener.AcceptTcpClient())
            using (var link = new CountingStream(client.GetStream()))
            using (var reader = new StreamReader(link, Encoding.ASCII))
            using (var writer = new StreamWriter(link, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                listener.Stop();
                writer.WriteLine(">INFO:OpenVPN Management Interface stand-in");
                // >HOLD is sent on every start here, whereas OpenVPN waits for a hold release only
                // when it is started with --management-hold.
                writer.WriteLine(">HOLD:Waiting for hold release");
                string userName = null, password = null;
                var byteCountSeconds = 0;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("bytecount "))
                        int.TryParse(line.Substring(10), out byteCountSeconds);
                    else if (line == "hold release")
                        writer.WriteLine(">PASSWORD:Need 'Auth' username/password");
                    else if (line.StartsWith("username \"Auth\" "))
                        userName = Unquote(line.Substring(16));
                    else if (line.StartsWith("password \"Auth\" "))
                        password = Unquote(line.Substring(16));
                    // Every line, known command or not, gets SUCCESS plus its first word. OpenVPN
                    // answers an unknown command with ERROR and words its SUCCESS replies
                    // otherwise.
                    writer.WriteLine("SUCCESS: " + line.Split(' ')[0]);

                    if (userName != null && password != null)
                        break;
                }

                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                {
                    Console.WriteLine("AUTH: Received control message: AUTH_FAILED");
                    Console.WriteLine("SIGTERM[soft,auth-failure] received, process exiting");
                    return 1;
                }

                Console.WriteLine("Initialization Sequence Completed");
                // What passed over the management link so far is reported as the traffic of the session.
                while (true)
                {
                    // A bytecount of 0, or none sent at all, still gives a line each second here.
                    // In OpenVPN, 0 or no bytecount command means no reports.
                    Thread.Sleep(Math.Max(1, byteCountSeconds) * 1000);
                    writer.WriteLine(">BYTECOUNT:{0},{1}", link.BytesRead, link.BytesWritten);
                }
            }
        }

        /// <summary>
        /// The management link, counting the bytes read from it and written to it.
        /// </summary>
        private sealed class CountingStream : Stream
        {
            private readonly Stream _inner;
            public long BytesRead, BytesWritten;

            public CountingStream(Stream inner) { _inner = inner; }

            public override int Read(byte[] buffer, int offset, int count)
            {
                var read = _inner.Read(buffer, offset, count);
                BytesRead += read;
                return read;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _inner.Write(buffer, offset, count);
                BytesWritten += count;
            }

            public override void Flush() { _inner.Flush(); }
            public override bool CanRead { get { return true; } }
            public override bool CanWrite { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }

        private static string Unquote(string value)
        {
            value = value.Trim();
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                value = value.Substring(1, value.Length - 2);
            return value.Replace("\\\"", "\"").Replace("\\\\", "\\");
        }
    }
}
