/*
 * Response shapes of the update service: projects, zones and transport projects, each item
 * carrying a Deleted flag, plus single OIN and ANRU areas, with images given only as integer ids.
 * ImageResponse pairs an image id with a file address for ImageManager.DownloadImages.
 */
using System.Collections.Generic;

namespace Veldedor.Data.Model
{
    // Réponses du service de mise à jour, remplies par RestSharp d'après le nom des propriétés.

    public class UpdateResponse
    {
        public bool Success { get; set; }
        public bool Updated { get; set; }
        public long Timestamp { get; set; }
        /// <summary>
        /// Nothing initializes these lists, so they stay null rather than empty when the response
        /// omits them, unlike the entity lists.
        /// </summary>
        public List<Project> Projects { get; set; }
        public List<ProjectZone> ProjectZones { get; set; }
        public List<ProjectTransport> ProjectsTransport { get; set; }
        public OINArea zoneOIN { get; set; }
        public ANRUArea zoneANRU { get; set; }
    }

    public class Project
    {
        public int Id { get; set; }
        /// <summary>
        /// ProjectDB has no zone field; there, a project's zone is the ProjectZoneDB whose Projects
        /// list holds it.
        /// </summary>
        public int Zone { get; set; }
        /// <summary>
        /// No entity in Veldedor.Data.Domain has a Deleted field.
        /// </summary>
        public bool Deleted { get; set; }
        public string Name { get; set; }
        public int Category { get; set; }
        public int Date { get; set; }
        public string Information { get; set; }
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public string Subtitle { get; set; }
        public bool IsANRU { get; set; }
        public bool IsOIN { get; set; }
        public List<int> Images { get; set; }
    }

    public class ProjectZone
    {
        public int Id { get; set; }
        public bool Deleted { get; set; }
        public string Name { get; set; }
        public string Information { get; set; }
        public string Subtitle { get; set; }
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// On the entity side this list is named ImagesInformation and holds ImageIdDB rows rather
        /// than ints.
        /// </summary>
        public List<int> InformationImages { get; set; }
        public List<Timeline> Timelines { get; set; }
    }

    public class Timeline
    {
        public int Id { get; set; }
        public int Image { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }

    public class ProjectTransport
    {
        public int Id { get; set; }
        public bool Deleted { get; set; }
        public int LigneId { get; set; }
        public string Name { get; set; }
        public int Date { get; set; }
        public string Information { get; set; }
        public List<int> Images { get; set; }
    }

    public class OINArea
    {
        /// <summary>
        /// OINArea has no Id; OINAreaDB gets its Id from the store and names these fields
        /// ImageMapId and ImageId.
        /// </summary>
        public int ImageMap { get; set; }
        public int Image { get; set; }
        public string Information { get; set; }
    }

    public class ANRUArea
    {
        public int Image { get; set; }
        public string Information { get; set; }
    }

    /// <summary>Une image à télécharger : son id et l'adresse du fichier.</summary>
    public class ImageResponse
    {
        /// <summary>
        /// This value becomes the file name in ImageManager.GetImagePath, so two entries with the
        /// same Id write the same file and the later one wins.
        /// </summary>
        public int Id { get; set; }
        public string Url { get; set; }
    }

    public enum EUpdateAvailability
    {
        /// <summary>
        /// Unavailable is the first member, so default(EUpdateAvailability) is Unavailable.
        /// </summary>
        Unavailable,
        InternalError,
        Available
    }
}
