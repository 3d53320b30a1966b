namespace Bellabex.LicenseCheck
{
    using System;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;
    using System.Text;
    using Microsoft.Win32;

    /// <summary>
    ///     Adresse physique du terminal et clefs de licence stockées chiffrées (DPAPI, portée machine)
    ///     dans le registre du terminal, sous HKLM\SOFTWARE\Bellabex\&lt;application&gt;, valeur "Key"
    /// </summary>
    public static class Utils
    {
        private const string RegistryPath = @"SOFTWARE\Bellabex\";

        /// <summary>
        ///     Adresse physique de la première interface réseau, null s'il n'y en a aucune
        /// </summary>
        public static PhysicalAddress GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Select(adapter => adapter.GetPhysicalAddress()).FirstOrDefault();
        }

        public static string DecryptAndGetMediaSceneKey()
        {
            return DecryptAndGetKey("MediaScene");
        }

        public static string DecryptAndGetLauncherKey()
        {
            return DecryptAndGetKey("Launcher");
        }

        public static string DecryptAndGetLauncherV2Key()
        {
            return DecryptAndGetKey("LauncherV2");
        }

        /// <summary>
        ///     La clef déchiffrée de l'application, null si aucune n'est stockée (ou hors Windows : pas de registre)
        /// </summary>
        private static string DecryptAndGetKey(string application)
        {
            if (!OperatingSystem.IsWindows())
                return null;
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryPath + application))
            {
                if (!(key?.GetValue("Key") is byte[] encrypted))
                    return null;
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(encrypted, null, DataProtectionScope.LocalMachine));
            }
        }
    }
}
