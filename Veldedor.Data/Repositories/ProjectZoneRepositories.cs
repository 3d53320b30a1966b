/*
 * Each method opens its own DatabaseContext for one query, so calls share no state. Include, given
 * string paths, names the navigation lists to fetch along with the rows.
 */
using System.Collections.Generic;
using System.Linq;
using Veldedor.Data.Context;
using Veldedor.Data.Domain;

namespace Veldedor.Data.Repositories
{
    /// <summary>
    /// Lectures de la base pour la carte ; tout est chargé avant que le contexte soit fermé.
    /// </summary>
    public class ProjectZoneRepositories
    {
        public List<ProjectTransportDB> GetNetworkProject()
        {
            using (var db = new DatabaseContext())
                return db.ProjectsTransportDB.Include("Images").ToList();
        }

        public List<ProjectZoneDB> GetAllProjects()
        {
            using (var db = new DatabaseContext())
                return db.ProjectZonesDB.Include("Projects").Include("Projects.Images").Include("Timelines").Include("ImagesInformation").ToList();
        }

        /// <summary>Les projets rattachés à aucune zone.</summary>
        public List<ProjectDB> GetAreaLessProject()
        {
            using (var db = new DatabaseContext())
                return db.ProjectsDB.Include("Images").Where(p => !db.ProjectZonesDB.Any(z => z.Projects.Any(zp => zp.Id == p.Id))).ToList();
        }

        public string GetAnruDescription()
        {
            using (var db = new DatabaseContext())
                return db.ANRUAreaDB.Select(a => a.Information).FirstOrDefault();
        }

        public string GetOinDescription()
        {
            using (var db = new DatabaseContext())
                return db.OINAreaDB.Select(a => a.Information).FirstOrDefault();
        }

        public int GetAnruImage()
        {
            // With no row, FirstOrDefault gives 0 here and null in the description methods, so a
            // missing area looks like image id 0.
            using (var db = new DatabaseContext())
                return db.ANRUAreaDB.Select(a => a.ImageId).FirstOrDefault();
        }

        public int GetOinImage()
        {
            using (var db = new DatabaseContext())
                return db.OINAreaDB.Select(a => a.ImageId).FirstOrDefault();
        }
    }
}
