// Example of Bellabex.LicenseCheck: checks the rights of one application on this terminal
// with the key given on the command line, against the server named by LicenceServiceUrl (App.config).
using System;
using Bellabex.LicenseCheck;
using Bellabex.LicenseCheck.Rights;

namespace LicenseCheckExample
{
    public class ExploryonRights : GenericRights
    {
        public ExploryonRights() { Id = AppId.Exploryon; }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var rights = LicenseManager.CheckRights<ExploryonRights>(args.Length > 0 ? args[0] : "");
            // Business reste null quand aucune réponse n'a été lue (serveur absent : LicenseManager rend un T par défaut)
            Console.WriteLine("Application " + rights.Id + " : " + (rights.Success ? "droits accordés" : "droits refusés")
                              + " (business : " + (rights.Business == null ? "aucune réponse lue" : rights.Business.Count.ToString()) + ")");
        }
    }
}
