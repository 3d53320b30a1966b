using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.Infrastructure;
using Veldedor.Data.Domain;

namespace Veldedor.Data.Context
{
    /// <summary>
    /// Represents a Entity Framework Database Context.
    /// </summary>
    public class DatabaseContext : DbContext
    {

        /// <summary>
        /// Initializes a new instance of the DatabaseContext class.
        /// </summary>
        public DatabaseContext() : base("DatabaseContext")
        {}

        /// <summary>
        /// Configures the model so that table names are not pluralized.
        /// </summary>
        /// <param name="modelBuilder">The builder that defines the model.</param>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // With this convention removed, each entity maps to a table named exactly after its
            // class, for example ProjectDB to a table called ProjectDB instead of ProjectDBs. The
            // DbSet property names play no part in table naming. Keeping the rest of the default
            // conventions depends on calling only Remove here. Adding this convention back, or
            // renaming an entity class, changes the expected table names. Any existing database
            // would then no longer match the model.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }

        #region -Entity-

        /// <summary>
        /// Gets or sets the Project Zone for the database context.
        /// </summary>
        public DbSet<ProjectZoneDB> ProjectZonesDB { get; set; }

        /// <summary>
        /// Gets or sets the Project for the database context.
        /// </summary>
        public DbSet<ProjectDB> ProjectsDB { get; set; }

        /// <summary>
        /// Gets or sets the Project Transport for the database context.
        /// </summary>
        public DbSet<ProjectTransportDB> ProjectsTransportDB { get; set; }

        /// <summary>
        /// Gets or sets the ANRU Area for the database context.
        /// </summary>
        public DbSet<ANRUAreaDB> ANRUAreaDB { get; set; }

        /// <summary>
        /// Gets or sets the Area OIN for the database context.
        /// </summary>
        public DbSet<OINAreaDB> OINAreaDB { get; set; }

        /// <summary>
        /// Gets or sets the Settings for the database context.
        /// </summary>
        public DbSet<Settings> SettingsDB { get; set; }

        /// <summary>
        /// Gets or sets the Timeline for the database context.
        /// </summary>
        public DbSet<TimelineDB> TimelinesDB { get; set; }

        /// <summary>
        /// Gets or sets the Image id for the database context.
        /// </summary>
        public DbSet<ImageIdDB> ImagesDB { get; set; }

        #endregion
    }

}
