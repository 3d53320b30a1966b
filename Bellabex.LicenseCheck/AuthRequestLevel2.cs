/*
 * Bundles a key, business number, version string and a nested terminal model and token into one
 * request payload.
 */
namespace Bellabex.LicenseCheck
{
    public class AuthRequestLevel2
    {
        public string key { get; set; }
        public int business { get; set; }
        public string version { get; set; }
        public TerminalData terminal { get; set; }

        public class TerminalData
        {
            public string model { get; set; }
            public string token { get; set; }
        }
    }
}
