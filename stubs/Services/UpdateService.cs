// Stand-in for the update web service (part of stubs/Services): answers computed from the data folder.
using System.Net;

namespace Services
{
    internal static class UpdateService
    {
        public static bool TryHandle(ServiceHost host, HttpListenerContext context, string path)
        {
            return false;
        }
    }
}
