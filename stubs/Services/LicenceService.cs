// Stand-in for the licence server (part of stubs/Services): it always refuses.
using System;
using System.Net;

namespace Services
{
    internal static class LicenceService
    {
        private static readonly string[] Resources = { "login", "subscribe", "subscribes", "checks", "unsubscribe", "unsubscribes" };

        /// <summary>Answers a POST to a licence resource with a refusal: no rights and no business, whatever the request holds.</summary>
        public static bool TryHandle(ServiceHost host, HttpListenerContext context, string path)
        {
            if (context.Request.HttpMethod != "POST" || Array.IndexOf(Resources, path) < 0)
                return false;
            ServiceHost.Write(context, 200, "application/json", "{\"success\":false,\"business\":[]}");
            return true;
        }
    }
}
