/*
 * Keeps one shared settings object, created on first request, holding an id, a timestamp and a
 * key.
 */
namespace Veldedor.Data.Domain
{  
    public class Settings
    {
        private static Settings _instance;
        public int SettingsId { get; set; }
        public long TimeStamp { get; set; }
        public string authenticationKey { get; set; }

        /// <summary>
        /// Being private, the constructor leaves GetInstance as the only way to obtain a Settings.
        /// </summary>
        private Settings()
        {
            TimeStamp = 0;
        }

public static Settings GetInstance()
        {
            // Later calls return the object built here.
            if (_instance == null)
            {
                _instance = new Settings();
            }

            return _instance;
        }
    }
}
