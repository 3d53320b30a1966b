/*
 * Entity classes that Entity Framework maps to the local SQLite tables for the map's zones,
 * projects, transport projects, timelines and areas. A zone owns its projects, information images
 * and timelines through lists, and projects own image lists. Every list starts empty, so a new
 * entity can be filled without a null check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldedor.Data.Domain
{
    // Les ids copiés depuis le service restent les clés (pas de génération par la base).

    public class ProjectZoneDB
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Information { get; set; }
        public string Subtitle { get; set; }
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// This is a one-to-many list, so a project belongs to at most one zone; GetAreaLessProject
        /// finds the projects in none.
        /// </summary>
        public List<ProjectDB> Projects { get; set; } = new List<ProjectDB>();
        public List<ImageIdDB> ImagesInformation { get; set; } = new List<ImageIdDB>();
        public List<TimelineDB> Timelines { get; set; } = new List<TimelineDB>();
    }

    public class ProjectDB
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Name { get; set; }
        public int Category { get; set; }
        public int Date { get; set; }
        public string Information { get; set; }
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public string Subtitle { get; set; }
        public bool IsANRU { get; set; }
        public bool IsOIN { get; set; }
        public List<ImageIdDB> Images { get; set; } = new List<ImageIdDB>();
    }

    public class ProjectTransportDB
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int LigneId { get; set; }
        public string Name { get; set; }
        public int Date { get; set; }
        public string Information { get; set; }
        public List<ImageIdDB> Images { get; set; } = new List<ImageIdDB>();
    }

    public class TimelineDB
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int ImageId { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }

    /// <summary>
    /// Holds nothing but the image id; the image lists of zones, projects and transport projects
    /// all use this one type.
    /// </summary>
    public class ImageIdDB
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
    }

    /// <summary>
    /// Without DatabaseGenerated(None), EF's convention makes this int Id store-generated, unlike
    /// the ids copied from the service; the repository reads only the Information and ImageId of
    /// the first row.
    /// </summary>
    public class OINAreaDB
    {
        public int Id { get; set; }
        public int ImageMapId { get; set; }
        public int ImageId { get; set; }
        public string Information { get; set; }
    }

    public class ANRUAreaDB
    {
        public int Id { get; set; }
        public string Information { get; set; }
        public int ImageId { get; set; }
    }
}
