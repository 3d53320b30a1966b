/*
 * Assigns each application a distinct integer identifier, exposed as shared read-only fields.
 */
namespace Bellabex.LicenseCheck
{
    public static class AppId
    {
        /// <summary>
        /// These are static readonly rather than const, so other assemblies read the values at run
        /// time.
        /// </summary>
        public static readonly int MediaScene = 1;
        public static readonly int Expressyon = 3;
        public static readonly int Launcher = 4;
        public static readonly int Hotely = 5;
        public static readonly int Dysplay = 6;
        public static readonly int Exploryon = 8;
        public static readonly int RestoMenu = 7;
        public static readonly int MediaView = 9;
    }
}
