using System.Data.Entity;
using System.IO;
using System.Linq;
using Veldedor.Data.Context;
using Veldedor.Data.Domain;

namespace Veldedor.Data.Helper
{
    public static class DataBaseHelper
    {
        /// <summary>
        /// Le fournisseur EF6 de SQLite ne crée pas de tables : le schéma livré (Schema.sql) crée
        /// celles qui manquent, puis l'initialiseur est confié à EF.
        /// </summary>
        public static void Initialize(IDatabaseInitializer<DatabaseContext> initializer)
        {
            using (var db = new DatabaseContext())
            {
                var connection = db.Database.Connection;
                connection.Open();
                using (var command = connection.CreateCommand())
                using (var schema = new StreamReader(typeof(DataBaseHelper).Assembly.GetManifestResourceStream("Veldedor.Data.Schema.sql")))
                {
                    command.CommandText = schema.ReadToEnd();
                    command.ExecuteNonQuery();
                }
                Database.SetInitializer(initializer);
                db.Database.Initialize(false);
            }
        }

        /// <summary>La ligne de paramètres enregistrée, ou null.</summary>
        public static Settings GetCurrentSettings()
        {
            using (var db = new DatabaseContext())
            {
                return db.SettingsDB.FirstOrDefault();
            }
        }
    }
}
