// Stand-in for the licence server (part of stubs/Services): it always refuses.
using System.Net;

namespace Services
{
    internal static class LicenceService
    {
        public static bool TryHandle(ServiceHost host, HttpListenerContext context, string path)
        {
            return false;
        }
    }
}
