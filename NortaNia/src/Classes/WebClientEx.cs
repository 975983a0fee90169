using System;
using System.Net;

namespace NortaNia.Classes
{
    /// <summary>
    /// A WebClient whose requests give up after 15 seconds instead of 100.
    /// </summary>
    public class WebClientEx : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            request.Timeout = 15000;
            return request;
        }
    }
}
