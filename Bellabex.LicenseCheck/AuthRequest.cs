/*
 * Holds an email and password pair as one credential payload.
 */
namespace Bellabex.LicenseCheck
{
    public class AuthRequest
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
