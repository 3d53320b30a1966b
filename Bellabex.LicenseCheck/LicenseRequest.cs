/*
 * Carries a license key, an integer application id and a terminal whose only data is a MAC string.
 */
namespace Bellabex.LicenseCheck
{
    public class LicenseRequest
    {
        public string key { get; set; }
        public int application_id { get; set; }
        public TerminalData terminal { get; set; }

        public class TerminalData
        {
            public string mac { get; set; }
        }
    }
}
