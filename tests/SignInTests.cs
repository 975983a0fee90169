/*
 * Starts an AccountServer on a free port from JSON user and server files and points the client's
 * API URL at it. The tests sign in through UserClient and check either its static state or the
 * code that Login returns. Because UserClient and Settings.Default are static, the tests sit in
 * the "Client" collection, which keeps xUnit from running them at the same time as other tests in
 * that collection.
 */
using System;
using System.IO;
using NortaNia.Classes;
using NortaNia.Properties;
using NortaNia.Utilities;
using Xunit;

namespace NortaNia.Tests
{
    /// <summary>
    /// UserClient against an account server the test runs itself, with its own users.
    /// </summary>
    public sealed class AccountServerFixture : IDisposable
    {
        public readonly AccountServer.Server Server;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public AccountServerFixture()
        {
            Directory.CreateDirectory(_dir);
            // The test expects the total "59.99" to come back from the client as 59.
            var paid = "{ \"id\": \"7\", \"name\": \"Premium\", \"total\": \"59.99\", \"date_start\": \"2026-01-01\", \"date_end\": \"2027-01-01\" }";
            // The test maps each user to the code it expects: a wrong password gives 0, success 1,
            // confirmed "0" gives 2, and status "0", "2" and "3" give 3, 4 and 5.
            File.WriteAllText(Path.Combine(_dir, "users.json"), "{" +
                "\"free\": { \"password\": \"pw\", \"email\": \"f@example.org\", \"status\": \"1\", \"confirmed\": \"1\", \"product\": null }," +
                "\"paid\": { \"password\": \"pw\", \"email\": \"paid@example.org\", \"status\": \"1\", \"confirmed\": \"1\", \"product\": " + paid + " }," +
                "\"unconfirmed\": { \"password\": \"pw\", \"email\": \"u@example.org\", \"status\": \"1\", \"confirmed\": \"0\", \"product\": null }," +
                "\"pending\": { \"password\": \"pw\", \"email\": \"p@example.org\", \"status\": \"0\", \"confirmed\": \"1\", \"product\": null }," +
                "\"suspended\": { \"password\": \"pw\", \"email\": \"s@example.org\", \"status\": \"2\", \"confirmed\": \"1\", \"product\": null }," +
                "\"terminated\": { \"password\": \"pw\", \"email\": \"t@example.org\", \"status\": \"3\", \"confirmed\": \"1\", \"product\": null } }");
            // One country with one city: the test expects UserClient.country to be
            // "Germany-Berlin" (name, a dash, then city) and UserClient.ip to be the domain.
            File.WriteAllText(Path.Combine(_dir, "servers.json"),
                "[{ \"name\": \"Germany\", \"flag\": \"DE.png\", \"cities\": [{ \"city\": \"Berlin\", \"domain\": \"127.0.0.3\", \"key\": \"k\", \"certificate\": \"c\", \"load\": \"40\" }] }]");
            // Port 0 lets the server pick a free port, which is then read back from Server.Port.
            Server = new AccountServer.Server(0, Path.Combine(_dir, "users.json"), Path.Combine(_dir, "servers.json"), Path.Combine(_dir, "logs.txt"));
            Server.Start();
            Settings.Default.UrlApi = "http://127.0.0.1:" + Server.Port + "/api/";
            Settings.Default.RememSelectedLoc = false;
            // A logger that is already set is kept.
            if (Program.logger == null)
                Program.logger = new ExceptionLogger();
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(_dir, true);
        }
    }

    [Collection("Client")]
    public class SignInTests : IClassFixture<AccountServerFixture>
    {
        /// <summary>
        /// The fixture is taken only so that xUnit starts the server; it is not stored.
        /// </summary>
        public SignInTests(AccountServerFixture server)
        {
        }

        [Fact]
        public void PaidUserSignsInWithPlanAndServers()
        {
            Assert.Equal(1, new UserClient().Login("paid", "pw"));
            Assert.True(UserClient.IsLogin);
            Assert.Equal("Premium", UserClient.product.Name);
            Assert.Equal(59, UserClient.product.Total);
            Assert.Equal(new DateTime(2027, 1, 1), UserClient.product.EndDate);
            Assert.Equal("Germany-Berlin", UserClient.country);
            Assert.Equal("127.0.0.3", UserClient.ip);

            // The saved answer signs in again without the server.
            var url = Settings.Default.UrlApi;
            // Clearing country and pointing the URL at port 1 means only the answer saved by the
            // earlier Login can fill country back in.
            UserClient.country = null;
            Settings.Default.UrlApi = "http://127.0.0.1:1/api/";
            try
            {
                Assert.Equal(1, new UserClient().offlineLogin("paid", "pw"));
                Assert.Equal("Germany-Berlin", UserClient.country);
            }
            finally
            {
                // The real URL is restored even if the asserts fail, so the later tests still
                // reach the server.
                Settings.Default.UrlApi = url;
            }
        }

        [Theory]
        [InlineData("paid", "wrong", 0)]
        [InlineData("unconfirmed", "pw", 2)]
        [InlineData("pending", "pw", 3)]
        [InlineData("suspended", "pw", 4)]
        [InlineData("terminated", "pw", 5)]
        public void RefusedSignInsGiveTheirStatus(string user, string password, int expected)
        {
            Assert.Equal(expected, new UserClient().Login(user, password));
        }
    }
}
