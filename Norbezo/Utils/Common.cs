/*
 * Checks whether the network is reachable, either by pinging a configurable host or by POSTing a
 * value to a configurable service that must echo it back. It also tests whether a URL answers a
 * HEAD request and converts times to Unix seconds. The methods share no state, and each call reads
 * its settings from appSettings, with a built-in fallback when a key is missing.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.NetworkInformation;
using RestSharp;

namespace Norbezo.Utils
{
    public static class Common
    {
        public static bool CheckForInternetConnectionByPing()
        {
            // Skips the ping entirely when no network interface is up, which avoids waiting for
            // the timeout.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            // Réglage PingHost, Google DNS par défaut
            string pingHost = ConfigurationManager.AppSettings["PingHost"] ?? "8.8.8.8";

            using Ping myPing = new Ping();
            try
            {
                // The second argument is the timeout in milliseconds, so an unreachable host costs
                // at most about two seconds.
                var reply = myPing.Send(pingHost, 2000);

                if (reply.Status == IPStatus.Success)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                // A failed ping, such as an unresolvable host name, is logged and ends in the
                // false return below rather than propagating.
                Console.WriteLine("Réseau indisponible " + exception);
            }

            return false;
        }

        public static bool CheckInternetConnection(int timeout = 10)
        {
            var client = new RestClient(ConfigurationManager.AppSettings["ConnectionTestUrl"] ?? @"http://licences.example/api");
            var request = new RestRequest { Resource = "test" };
            Console.WriteLine("timeout " + timeout.ToString());
            // The timeout parameter is in seconds and RestSharp expects milliseconds, so the
            // default of 10 becomes 10000.
            request.Timeout = timeout * 1000;
            request.Method = Method.POST;
            request.AddParameter("value", "Bellabex");
            IRestResponse response = client.Execute(request);
            Console.WriteLine(response.Content == "{\"value\":\"Bellabex\"}");
            // Only an exact echo of the posted value counts as connected. A timeout, an error body
            // or any change in the JSON formatting gives false.
            return response.Content == "{\"value\":\"Bellabex\"}";
        }

        public static bool FileExistOnUrl(string url)
        {
            var fileExist = false;
            HttpWebResponse response = null;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            try
            {
                // For a 4xx or 5xx status, GetResponse throws WebException, so any response that
                // reaches the finally block means the URL answered.
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (WebException)
            {
                fileExist = false;
            }
            finally
            {
                if (response != null)
                {
                    // Exceptions other than WebException, such as a malformed URL rejected by
                    // Create above, are not caught here and reach the caller.
                    fileExist = true;
                    response.Close();
                }
            }

            return fileExist;
        }
        
        public static long UnixTimeNow()
        {
            // The cast truncates fractional seconds, so 12.9 seconds past a whole second counts as
            // 12.
            return (long)ToUnixTime(DateTime.UtcNow).TotalSeconds;
        }

        //Convert a date time in unix time
        public static TimeSpan ToUnixTime(this DateTime date)
        {
            // DateTime subtraction ignores Kind, so the result counts from the Unix epoch only
            // when the date is UTC, as UnixTimeNow passes it.
            return date - new DateTime(1970, 1, 1);
        }
    }
}
