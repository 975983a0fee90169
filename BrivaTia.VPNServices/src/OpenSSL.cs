/*
 * Produces key material by running openssl.exe: a Diffie-Hellman parameter file, and a private key
 * plus certificate signing request for each user. The constructor copies openssl.txt from the
 * binary folder into the output folder, and the user request points -config at that copy. Each
 * public method runs one openssl process through ExecOpenSsl and returns the path of the output
 * file, or an empty string when the process fails to start or exits non-zero.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace BrivaTia.VPNServices
{
    public class OpenSsl
    {
        /// <summary>
        /// Serves both as the dhparam bit size and as part of the file name, giving dh1024.pem.
        /// </summary>
        private const int MKeyStrength = 1024;
        private const string MOpenSslConfig = "openssl.txt";
        private readonly string _mKeyOutDir;
        private readonly string _mOpenSslBinDir;
        private readonly string _mOpenSslConfigFile;

        public OpenSsl(string openSslBinDir, string keyOutDir)
        {
            _mKeyOutDir = keyOutDir;
            _mOpenSslBinDir = openSslBinDir;
            _mOpenSslConfigFile = Path.Combine(keyOutDir, MOpenSslConfig);
            var src = Path.Combine(openSslBinDir, MOpenSslConfig);
            // Any old copy is deleted first because File.Copy without an overwrite flag fails when
            // the target exists; if the copy still fails, the object is built without a config
            // file.
            if (File.Exists(_mOpenSslConfigFile)) File.Delete(_mOpenSslConfigFile);
            try
            {
                File.Copy(src, _mOpenSslConfigFile);
            }
            catch (Exception)
            {
            }
        }

        protected bool ExecOpenSsl(string openSslParams)
        {
            var ret = true;
            var psi = new ProcessStartInfo();
            psi.FileName = Path.Combine(_mOpenSslBinDir, "openssl.exe");
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.Arguments = openSslParams;
            try
            {
                using (var process = Process.Start(psi))
                {
                    // Standard output is read to the end before WaitForExit, so a full pipe buffer
                    // cannot block openssl while this process waits on it.
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    // Success means exit code 0; a failure to start the process, for example a
                    // missing openssl.exe, also gives false.
                    ret = process.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        public string CreateDiffieHellmanKeyFile()
        {
            var ret = string.Empty;
            var keyFile = Path.Combine(_mKeyOutDir, string.Format("dh{0}.pem", MKeyStrength));
            // Example: an output folder C:\keys gives C:\keys\dh1024.pem, and that path is
            // returned only when openssl exits with 0.
            if (ExecOpenSsl(string.Format("dhparam -out \"{0}\" {1}", keyFile, MKeyStrength))) ret = keyFile;
            return ret;
        }

        public string CreateUserCertRequest(string userName)
        {
            var ret = string.Empty;
            var keyPath = Path.Combine(_mKeyOutDir, userName);
            // Writes userName.key and userName.csr into the output folder. The key is unencrypted
            // because of -nodes, the CN is set to userName, and -batch suppresses prompts. Only
            // the .csr path is returned.
            if (
                ExecOpenSsl(
                    string.Format(
                        "req -days 3650 -nodes -new -keyout \"{0}.key\" -out \"{0}.csr\" -config \"{1}\" -batch -subj \"/C=DE/O=ZentaVik VPN/OU=ZentaVik/CN={2}\"",
                        keyPath, _mOpenSslConfigFile, userName))) ret = keyPath + ".csr";
            // An empty string means the request failed.
            return ret;
        }
    }
}
