/*
 * Logs a user in, either through a web API or offline from values cached in application settings,
 * and fills shared static state with the account, its product, the server list and a chosen server
 * location. Login posts the credentials, hands the JSON reply to ParseJson, and turns the parsed
 * confirmation and status into an integer result. On success it caches the reply, product and
 * server list in Settings, picks a location, and looks up the caller's own location. offlineLogin
 * runs the same steps from the cached Settings.Src and Settings.Servers. All of this state is
 * static, so each call overwrites values that every instance and caller sees.
 */
using NortaNia.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace NortaNia.Classes
{
    /// <summary>
    /// The declared order gives the values 0 to 3, which matches the status strings that ParseJson
    /// maps.
    /// </summary>
    public enum UserStatus { Pendding, Active, Susspend, Terminate }

    class UserClient
    {
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static string Email { get; set; }
        public static UserStatus status { get; set; }
        public static bool confirmed { get; set; }

        /// <summary>
        /// This single shared instance is changed in place by ParseJson and then stored in
        /// Settings.
        /// </summary>
        public static Product product = new Product();
        public static bool IsLogin = false;

        /// <summary>
        /// This holds the output of JavaScriptSerializer.DeserializeObject: an array of server
        /// dictionaries, each with a "cities" array, indexed dynamically below.
        /// </summary>
        public static dynamic Servers = null;
        public static string realCountry = null, realIp = null;
        public static string countryCode, country, ip, domain, protocole, key, certificate;

        /// <summary>
        /// The result is 1 on success, 2 if the account is unconfirmed, 3 if pending, 4 if
        /// suspended and 5 if terminated. A 404 reply gives 0, and a failure while reading the
        /// error reply gives -1.
        /// </summary>
        public int Login(string username, string password)
        {
            Username=username;
            Password = password;
            int loginStatus = 0;
            try 
			{

            //Web request
            WebClientEx webClient = new WebClientEx
            {
                Encoding = Encoding.UTF8
            };

            JavaScriptSerializer js = new JavaScriptSerializer();

            string postData = "username=" + HttpUtility.UrlEncode(Username);
            postData += "&password=" + HttpUtility.UrlEncode(Password);

            string response = webClient.UploadString(NortaNia.Properties.Settings.Default.UrlApi + "login", postData);

            Dictionary<string, dynamic> strPostData = js.Deserialize<Dictionary<string, dynamic>>(response);

            // ParseJson must run before the checks below, because they read the static fields it
            // sets.
            ParseJson(strPostData);

            if (!confirmed)
            {
                return 2;
            }
            if (status == UserStatus.Pendding)
            {
                return 3;
            }
            if (status == UserStatus.Susspend)
            {
                return 4;
            }
            if (status == UserStatus.Terminate)
            {
                return 5;
            }

            loginStatus = 1;
            // The raw reply is kept so that offlineLogin can parse it later without network
            // access.
            Settings.Default.Src = response;
            Settings.Default.Product = product;
            Settings.Default.Save();
            IsLogin = true;

            JavaScriptSerializer js1 = new JavaScriptSerializer();
            // Get servers list
           
            try
            {
                // The same credential body is reused for the server request, with the upper-cased
                // interface language appended.
                postData += "&lang=" + Settings.Default.Language.ToUpper();
                string sResp = webClient.UploadString(new Uri(NortaNia.Properties.Settings.Default.UrlApi + "servers"), postData);
                Servers = js1.DeserializeObject(sResp);
                Settings.Default.Servers = sResp;
                Settings.Default.Save();
            }
            catch (WebException ex)
            {
                // If the request fails, the server list saved by an earlier successful login is
                // used instead.
                Servers = js1.DeserializeObject(Settings.Default.Servers);
                Program.logger.LogException(ex, "","");
            }

            // Random location
            if (!Settings.Default.RememSelectedLoc)
            {
                // Random.Next(n) returns 0 to n-1, so with three servers the index is 0, 1 or 2; a
                // city inside the chosen server is then picked the same way.
                var randomItem = Servers[new Random().Next(Servers.Length)];
                var cities = randomItem["cities"];
                var endItem = cities[new Random().Next(cities.Length)];
                // The display name joins the server name and city, for example "name-city".
                country = randomItem["name"] + "-" +  endItem["city"];
                ip = endItem["domain"];
                countryCode = randomItem["flag"];
                key = endItem["key"];
                certificate = endItem["certificate"];
            }
            else
            {
                // When the user chose to remember a location, the last saved selection replaces
                // the random pick.
                country = Settings.Default.LastCountry;
                ip = Settings.Default.LastIp;
                countryCode = Settings.Default.LastCountryCode; 
                key = Settings.Default.LastKey;
                certificate = Settings.Default.LastCertificate;
            }

            var realLoc = GetRealIp();
            if (realLoc != null)
            {
                // The lookup result is a dictionary, so "country", "city" and "query" are read by
                // key.
                realCountry = (realLoc as dynamic)["country"] + "-" + (realLoc as dynamic)["city"];
                realIp = (realLoc as dynamic)["query"];
            }
            else
            {              
                // When the lookup fails, the loopback address and a localized unknown label fill
                // in for the real location.
                realCountry = Resources.Unknown;
                realIp = "127.0.0.1";
            }
			} 
			catch (WebException e) 
			{
				try 
				{
            Program.logger.LogException(e, "","");
					// When the failure produced no HTTP response, e.Response is null, the next
					// line throws, and the inner catch returns -1.
					HttpWebResponse errorResponse = (HttpWebResponse)e.Response;
					var reader = new StreamReader(errorResponse.GetResponseStream());
					string s = reader.ReadToEnd();
					reader.Dispose();
					errorResponse.Close();
					// Only a 404 returns 0 here; other status codes fall through to return
					// loginStatus, which is still 0.
					if(errorResponse.StatusCode == HttpStatusCode.NotFound)
					{
						return 0;
					}
				} catch (Exception ex) {
            Program.logger.LogException(ex, "","");
					return -1;
				}
			}
			return loginStatus;
        }

        public int offlineLogin(string username, string password)
        {
            Username = username;
            Password = password;
            int loginStatus = 0;
            try
            {

            JavaScriptSerializer js = new JavaScriptSerializer();

            // A missing or malformed cached reply throws here and is turned into -1 by the catch
            // below.
            Dictionary<string, dynamic> strPostData = js.Deserialize<Dictionary<string, dynamic>>(NortaNia.Properties.Settings.Default.Src);

            ParseJson(strPostData);

            if (!confirmed)
            {
                return 2;
            }
            if (status == UserStatus.Pendding)
            {
                return 3;
            }
            if (status == UserStatus.Susspend)
            {
                return 4;
            }
            if (status == UserStatus.Terminate)
            {
                return 5;
            }

            loginStatus = 1;
            // Unlike Login, Src is not saved again, because it is the source being read.
            Settings.Default.Product = product;
            Settings.Default.Save();
            IsLogin = true;

            // Get servers list
            Servers = js.DeserializeObject(NortaNia.Properties.Settings.Default.Servers);

            // Random location
            if (!Settings.Default.RememSelectedLoc)
            {
                var randomItem = Servers[new Random().Next(Servers.Length)];
                var cities = randomItem["cities"];
                var endItem = cities[new Random().Next(cities.Length)];
                country = randomItem["name"] + "-" + endItem["city"];
                ip = endItem["domain"];
                countryCode = randomItem["flag"];
                key = endItem["key"];
                certificate = endItem["certificate"];
            }
            else
            {
                country = Settings.Default.LastCountry;
                ip = Settings.Default.LastIp;
                countryCode = Settings.Default.LastCountryCode;
                key = Settings.Default.LastKey;
                certificate = Settings.Default.LastCertificate;
            }

            var realLoc = GetRealIp();
            if (realLoc != null)
            {
                realCountry = (realLoc as dynamic)["country"] + "-" + (realLoc as dynamic)["city"];
                realIp = (realLoc as dynamic)["query"];
            }
            else
            {
                realCountry = Resources.Unknown;
                realIp = "127.0.0.1";
            }
			} 
			catch(Exception e)
			{
            Program.logger.LogException(e, "","");
				// Any exception in the offline path, not only web errors, ends as -1.
				return -1;
			}
            return loginStatus;

        }

        /// <summary>
        /// The method returns the deserialized lookup dictionary, or null if the request or the
        /// parsing fails, so callers must check for null.
        /// </summary>
        public static object GetRealIp()
        {
            try
            {
                //Web request
                WebClientEx webClient = new WebClientEx
                {
                    Encoding = Encoding.UTF8
                };

                JavaScriptSerializer js = new JavaScriptSerializer();

                string response = webClient.DownloadString("https://pro.ip-api.com/json/?key=YOUR_API_KEY");

                return js.Deserialize<Dictionary<string, dynamic>>(response);
            }
            catch (Exception ex)
            {
                Program.logger.LogException(ex, "","");
                return null;
            }
        }

        /// <summary>
        /// The value is read from the reply's "query" field, stored in the static domain field and
        /// returned; any failure stores and returns a fixed fallback string.
        /// </summary>
        public static string GetIpFromDomain(string ip)
        {
            try
            {
                // Web request
                WebClientEx webClient = new WebClientEx {
                    Encoding = Encoding.UTF8
                };

                JavaScriptSerializer js = new JavaScriptSerializer();

                string response = webClient.DownloadString("https://pro.ip-api.com/json/?key=YOUR_API_KEY&" + ip);

                var jsStr = js.Deserialize<Dictionary<string, dynamic>>(response);
                domain = jsStr["query"];
            }
            catch (Exception ex)
            {
                Program.logger.LogException(ex, "","");
                domain = "uknown";
            }

            return domain;

        }

        /// <summary>
        /// The status and confirmation fields change only when the JSON holds one of the expected
        /// strings, so any other value leaves the result of the previous parse in place.
        /// </summary>
        private void ParseJson(Dictionary<string, dynamic> json)
        {
          Username = json["username"];
          Email = json["email"];
          if (json["status"] == "1")
            status = UserStatus.Active;
          if (json["status"] == "0")
            status = UserStatus.Pendding;
          if (json["status"] == "2")
            status = UserStatus.Susspend;
          if (json["status"] == "3")
            status = UserStatus.Terminate;
          if (json["confirmed"] == "0")
            confirmed = false;
          if (json["confirmed"] == "1")
            confirmed = true;

            // The product is filled only for confirmed accounts that have a product entry.
            if (json["product"] != null && confirmed)
            {
              product.Id = json["product"]["id"];
              product.Name = json["product"]["name"];
              // The total arrives as a decimal string and only its integer part is kept: "150.00"
              // splits on '.' into "150" and converts to 150.
              product.Total = Convert.ToInt32(((string)json["product"]["total"]).Split(new char[] { '.' })[0]);
              product.StartDate = Convert.ToDateTime(json["product"]["date_start"]);
              product.EndDate = Convert.ToDateTime(json["product"]["date_end"]);
              // The server-supplied "today" date is stored with the product, separately from the
              // start and end dates.
              product.TodayDate = Convert.ToDateTime(json["today"]);
            }
        }
    }
}
