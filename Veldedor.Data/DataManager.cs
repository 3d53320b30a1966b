/*
 * Pulls incremental updates from a REST service, mirrors them into the local Entity Framework
 * database, then syncs the local image folder. CheckUpdate must run first: it reads the stored
 * timestamp, asks the update endpoint for changes since then and keeps the reply in
 * _updatesResponse. HasUpdates and GetUpdateAvailability inspect that reply. InstallUpdates
 * replays it inside one transaction scope, replacing stored projects, zones, transport projects
 * and area rows, and it records the new timestamp. While rows are rebuilt, image infos to fetch
 * and image ids to remove are gathered in two lists, and SaveImages passes them to ImageManager
 * after the database work.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Veldedor.Data.Context;
using Veldedor.Data.Domain;
using Veldedor.Data.Helper;
using Veldedor.Data.Model;
using NLog;
using RestSharp;

// ReSharper disable once CheckNamespace
namespace Veldedor.Data
{
    public class DataManager
    {
        /// <summary>
        /// Fallback base address, used only when the application settings have no WebServiceUrl
        /// entry.
        /// </summary>
        public const string WebServiceUrl = "https://api.example/api";

        /// <summary>
        /// Resource paths appended to the client's base address: update for change lists,
        /// images/{id} for image info.
        /// </summary>
        private const string UpdateUrlPart = "update";
        private const string ImageUrlPart = "images";
        private readonly RestClient _restClient;
        /// <summary>
        /// Null until FetchUpdates stores a reply; HasUpdates and SaveUpdate dereference it, so
        /// CheckUpdate must have completed before them.
        /// </summary>
        private UpdateResponse _updatesResponse = null;
        /// <summary>
        /// Filled by the copy and save methods while rows are rebuilt, read by SaveImages; nothing
        /// in this class clears it, so it grows for the life of the instance.
        /// </summary>
        private readonly List<ImageResponse> _imagesIdToDownload;
        /// <summary>
        /// Ids of images whose rows were removed; ids still referenced by a re-added project or
        /// transport are taken out again before SaveImages hands the rest to
        /// ImageManager.CleanImageFolder.
        /// </summary>
        private readonly List<int> _imagesToDelete;

        public DataManager(string authenticationKey)
        {
            _restClient = new RestClient(ConfigurationManager.AppSettings["WebServiceUrl"] ?? WebServiceUrl);
            // The key is kept on the Settings singleton, where both request builders read it for
            // the api-key header.
            Settings.GetInstance().authenticationKey = authenticationKey;
            _imagesIdToDownload = new List<ImageResponse>();
            _imagesToDelete = new List<int>();
        }


        /// <summary>
        /// Updates the first stored settings row and saves at once; with no row, the shared
        /// Settings instance itself gets the timestamp and is added as the row, to be written by
        /// the caller's later SaveChanges.
        /// </summary>
        private void SaveTimestamp(DatabaseContext databaseContext, long timestamp)
        {
            var settingsBddServer = databaseContext.SettingsDB.FirstOrDefault();

            if (settingsBddServer != null)
            {
                settingsBddServer.TimeStamp = timestamp;
                databaseContext.SaveChanges();
            }
            else
            {
                Settings.GetInstance().TimeStamp = timestamp;
                databaseContext.SettingsDB.Add(Settings.GetInstance());
            }
        }

        /// <summary>
        /// Runs the blocking fetch on a thread-pool thread; await it before calling HasUpdates or
        /// InstallUpdates.
        /// </summary>
        public async Task CheckUpdate()
        {
            await Task.Run(()=>FetchUpdates());
        }

        /// <summary>
        /// Used for the update request: any failure is logged and turned into a new T() instead of
        /// an exception, so a failed update check does not throw and the caller sees a
        /// default-constructed response.
        /// </summary>
        private T Execute<T>(RestRequest request) where T : new()
        {
            try
            {
                var response = _restClient.Execute<T>(request);
                // RestSharp reports transport and deserialization failures here rather than
                // throwing; rethrowing sends them to the catch below.
                if (response.ErrorException != null)
                {
                    throw new ApplicationException("Error retrieving response.  Check inner details for more info.",
                        response.ErrorException);
                }

                return response.Data;
            }
            catch (System.Exception e)
            {
                LogManager.GetCurrentClassLogger().Error("Erreur lors de la réception de la réponse de l'update", e);
                return new T();
            }
        }


        private UpdateResponse GetUpdatesResponse(long timestamp)
        {
            // Asks the update resource for changes after the given timestamp, authenticated by the
            // api-key header.
            var request = new RestRequest(UpdateUrlPart);
            LogManager.GetCurrentClassLogger().Info("Timestamp " + timestamp);
            request.AddParameter("timestamp", timestamp);
            request.AddHeader("api-key", Settings.GetInstance().authenticationKey);
            return Execute<UpdateResponse>(request);
        }

        /// <summary>
        /// Unlike Execute, failures propagate as ApplicationException; raised during SaveUpdate,
        /// the exception leaves before transaction.Complete() and before SaveImages runs.
        /// </summary>
        private T ExecuteImage<T>(RestRequest request) where T : new()
        {
            var response = _restClient.Execute<T>(request);
            if (response.ErrorException != null)
            {
                throw new ApplicationException("Error retrieving response. Check inner details for more info.",
                    response.ErrorException);
            }
            return response.Data;
        }


        /// <summary>
        /// Thread-pool wrapper around the image info request; request errors surface when the task
        /// is awaited.
        /// </summary>
        public async Task<ImageResponse> GetImageInfo(int idImage)
        {
            return await Task.Run(() => GetImageResponseInfo(idImage));
        }

        private ImageResponse GetImageResponseInfo(int id)
        {
            // Example: id 42 requests the resource images/42 under the base address.
            var request = new RestRequest(ImageUrlPart + "/" + id);
            request.AddHeader("api-key", Settings.GetInstance().authenticationKey);
            return ExecuteImage<ImageResponse>(request);
        }


        /// <summary>
        /// Runs the downloads first, then the folder cleanup, with whatever SaveUpdate collected.
        /// </summary>
        private void SaveImages()
        {
            ImageManager.DownloadImages(_imagesIdToDownload);
            ImageManager.CleanImageFolder(_imagesToDelete);
        }

        /// <summary>
        /// Reads the Updated flag of the stored reply; throws NullReferenceException if CheckUpdate
        /// has not completed.
        /// </summary>
        public bool HasUpdates()
        {
            return _updatesResponse.Updated;
        }

        /// <summary>
        /// Applies the reply fetched by CheckUpdate; database work runs before image files are
        /// touched.
        /// </summary>
        public async Task InstallUpdates()
        {
            await Task.Run(() => ApplyUpdates());
        }

        /// <summary>
        /// Order matters: stored projects named in the update are removed first, so zone snapshots
        /// in SaveProjectZones hold only untouched projects and CopyProjectDb can take still-used
        /// image ids back off _imagesToDelete; zones come before SaveProjects, which skips projects
        /// whose zone this update rebuilds.
        /// </summary>
        private void SaveUpdate()
        {
            using (var db = new DatabaseContext())
            {
                using (var sqlConnection = db.Database.Connection)
                {
                    sqlConnection.Open();

                    using (var transaction = new TransactionScope())
                    {
                        //Remove the stored projects ( with their images ) that are part of the update
                        
                        foreach (var project in _updatesResponse.Projects ?? new List<Project>())
                        {
                            // Images are loaded eagerly so their rows and ids are available for
                            // removal.
                            var projectToDelete = db.ProjectsDB.Include("Images").FirstOrDefault(p => p.Id == project.Id);

                            if (projectToDelete != null)
                            {
                                // Example: a stored project 12 with images 8 and 9 puts 8 and 9 on
                                // the delete list; if the update still lists image 9 for it,
                                // CopyProjectDb later takes 9 off again.
                                _imagesToDelete.AddRange(projectToDelete.Images.Select(x => x.Id));
                                db.ImagesDB.RemoveRange(projectToDelete.Images);
                                db.ProjectsDB.Remove(projectToDelete);
                            }
                        }
                        

                        //Save the project zones if there are updates
                        if (_updatesResponse.ProjectZones != null)
                        {
                            // Only projects attached to a zone and not deleted are passed, so they
                            // are created together with their new zone; projects with Zone 0 are
                            // handled by SaveProjects.
                            SaveProjectZones(db, _updatesResponse.ProjectZones, (_updatesResponse.Projects ?? new List<Project>()).Where(p => p.Zone != 0 && !p.Deleted).ToList());
                        }

                        //Save the projects transport if there are updates
                        if (_updatesResponse.ProjectsTransport != null)
                        {
                            SaveProjectsTransport(db, _updatesResponse.ProjectsTransport);
                        }

                        //Save the projects classics
                        if (_updatesResponse.Projects != null)
                        {
                            SaveProjects(db, _updatesResponse.Projects);
                        }
                        

                        // Runs on every update, so the reply must carry both the OIN and ANRU
                        // areas; a null one throws inside the transaction.
                        SaveZonesInformations(db, _updatesResponse.zoneOIN, _updatesResponse.zoneANRU);

                        //Save the timestamp to the databaseServer
                        SaveTimestamp(db, _updatesResponse.Timestamp);

                        // One SaveChanges for everything queued above; Complete is reached only if
                        // no step threw, otherwise the scope is disposed uncompleted.
                        db.SaveChanges();
                        transaction.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Adds projects without a zone (Zone 0) directly; a zoned project is attached to its
        /// stored zone only when this update does not rebuild that zone.
        /// </summary>
        private void SaveProjects(DatabaseContext databaseContext,List<Project> projects)
        {
            foreach (var project in projects)
            {
                // Example: a project with Zone 0 and Deleted false is added as a new row; with
                // Deleted true it stays gone, since SaveUpdate already removed any stored copy.
                if (project.Zone == 0)
                {
                    if (!project.Deleted)
                        databaseContext.ProjectsDB.Add(CopyProjectDb(project));
                }
                else
                {
                    var projectZoneToModify =
                        databaseContext.ProjectZonesDB.FirstOrDefault(pz => pz.Id == project.Zone);

                    // If the zone is neither in the database nor in this update, the project is
                    // silently dropped; a project marked deleted is not added back. A zone of this
                    // update already holds its projects (the stored one found here is removed).
                    if (!project.Deleted && _updatesResponse.ProjectZones?.Any(pz => pz.Id == project.Zone) != true)
                        projectZoneToModify?.Projects.Add(CopyProjectDb(project));
                }

            }
        }

        /// <summary>
        /// Replaces the first stored OIN and ANRU rows with fresh ones built from the reply, and
        /// resolves their images through the image endpoint.
        /// </summary>
        private void SaveZonesInformations(DatabaseContext databaseContext, OINArea zoneOin, ANRUArea zoneAnru)
        {
            var actualZoneOINDb = databaseContext.OINAreaDB.FirstOrDefault();
            if (actualZoneOINDb != null)
                databaseContext.OINAreaDB.Remove(actualZoneOINDb);

            var zoneOINDb = new OINAreaDB
            {
                Id = 0,
                ImageMapId = zoneOin.ImageMap,
                ImageId = zoneOin.Image,
                Information = zoneOin.Information
            };

            databaseContext.OINAreaDB.Add(zoneOINDb);

            var actualZoneANRUDb = databaseContext.ANRUAreaDB.FirstOrDefault();
            if (actualZoneANRUDb != null)
                databaseContext.ANRUAreaDB.Remove(actualZoneANRUDb);

            var zoneANRUDb = new ANRUAreaDB
            {
                Id = 0,
                Information = zoneAnru.Information,
                ImageId = zoneAnru.Image
            };

            // The OIN map and image and the ANRU image are queued for download.
            _imagesIdToDownload.Add(GetImageResponseInfo(zoneOin.ImageMap));
            _imagesIdToDownload.Add(GetImageResponseInfo(zoneOin.Image));
            _imagesIdToDownload.Add(GetImageResponseInfo(zoneAnru.Image));

            databaseContext.ANRUAreaDB.Add(zoneANRUDb);
        }

        /// <summary>
        /// For each transport in the reply, any stored row with that id is removed with its images,
        /// then a copy is added unless the entry is marked deleted.
        /// </summary>
        private void SaveProjectsTransport(DatabaseContext databaseContext, List<ProjectTransport> projectsTransport)
        {
            foreach (var projectTransport in projectsTransport)
            {
                var projectTransportToEdit =
                    databaseContext.ProjectsTransportDB.Include("Images").FirstOrDefault(pt => pt.Id == projectTransport.Id);


                if (projectTransportToEdit == null)
                {
                    if (!projectTransport.Deleted)
                    {
                        databaseContext.ProjectsTransportDB.Add(CopyProjectTransportInDb(projectTransport));
                        _imagesIdToDownload.AddRange(projectTransport.Images.Select(GetImageResponseInfo));
                    }
                }
                else
                {
                    // Example: stored images 3 and 4, update images 4 and 5: 3 and 4 go on the
                    // delete list, then the RemoveAll below takes 4 back off, leaving only 3 for
                    // the folder cleanup; the copy queues 4 and 5.
                    _imagesToDelete.AddRange(projectTransportToEdit.Images.Select(i => i.Id));

                    databaseContext.ImagesDB.RemoveRange(projectTransportToEdit.Images);
                    databaseContext.ProjectsTransportDB.Remove(projectTransportToEdit);

                    if (!projectTransport.Deleted)
                    {
                        databaseContext.ProjectsTransportDB.Add(CopyProjectTransportInDb(projectTransport));
                        _imagesToDelete.RemoveAll(i => projectTransport.Images.Contains(i));
                    }
                }
            }
        }

        /// <summary>
        /// projects holds only non-deleted zoned projects of the reply; each new zone gets those
        /// whose Zone equals its id. A stored zone is torn down completely and rebuilt from the
        /// reply plus snapshots of its remaining stored projects.
        /// </summary>
        private void SaveProjectZones(DatabaseContext databaseContext, List<ProjectZone> projectZones, List<Project> projects)
        {
            foreach (var projectZone in projectZones)
            {
                // Eager loads every child collection that is removed or copied below.
                var projectZoneToModify = databaseContext.ProjectZonesDB.Include("Projects").Include("Projects.Images").Include("Timelines").Include("ImagesInformation")
                    .FirstOrDefault(pz => pz.Id == projectZone.Id);

                if (projectZoneToModify == null)
                {
                    if (!projectZone.Deleted)
                    {
                        databaseContext.ProjectZonesDB.Add(CopyProjectZoneInDb(projectZone,
                            projects.Where(p => p.Zone == projectZone.Id).ToList()));

                        //Save the information images
                        _imagesIdToDownload.AddRange(projectZone.InformationImages.Select(GetImageResponseInfo));
                        _imagesIdToDownload.AddRange(projectZone.Timelines.Select(timeline => GetImageResponseInfo(timeline.Image)));
                    }
                }

                else
                {
                    // Child rows are removed explicitly before the zone itself so that cascade
                    // rules do not decide what remains; their image ids are kept first.
                    var zoneImagesTemp = projectZoneToModify.ImagesInformation.Select(i => i.Id).Concat(projectZoneToModify.Timelines.Select(t => t.ImageId)).ToList();
                    databaseContext.TimelinesDB.RemoveRange(projectZoneToModify.Timelines);
                    databaseContext.ImagesDB.RemoveRange(projectZoneToModify.ImagesInformation);

                    // Detached copies of the stored projects, with new image rows carrying the
                    // same ids, so they can be re-added after the originals are removed with the
                    // zone.
                    var projectsTemp = new List<ProjectDB>();
                    foreach (var project in projectZoneToModify.Projects)
                    {
                        var projectTemp = new ProjectDB
                        {
                            Id = project.Id,
                            Information = project.Information,
                            IsANRU = project.IsANRU,
                            IsOIN = project.IsOIN,
                            Category = project.Category,
                            Name = project.Name,
                            PositionX = project.PositionX,
                            PositionY = project.PositionY,
                            Subtitle = project.Subtitle,
                            Date = project.Date,
                            Images = new List<ImageIdDB>()
                        };

                        foreach (var image in project.Images)
                        {
                            projectTemp.Images.Add(new ImageIdDB
                            {
                                Id = image.Id
                            });
                        }
                        projectsTemp.Add(projectTemp);
                    }

                    // Example: a stored zone 5 with project 20 (images 30, 31) loses these rows
                    // here; if zone 5 stays, project 20 returns from its snapshot and 30 and 31
                    // are queued again; if zone 5 is deleted, 30 and 31 go on the delete list.
                    foreach (var projectDb in projectZoneToModify.Projects)
                    {
                        databaseContext.ImagesDB.RemoveRange(projectDb.Images);
                    }
                    databaseContext.ProjectsDB.RemoveRange(projectZoneToModify.Projects);
                    //remove the projectZone which have the same id before adding the projectZone in the database (with the same id). Be careful with the cascade removing 
                    databaseContext.ProjectZonesDB.Remove(projectZoneToModify);

                    if (!projectZone.Deleted)
                    {
                        var projectZoneDbAdded = CopyProjectZoneInDb(projectZone,
                            projects.Where(p => p.Zone == projectZone.Id).ToList());
                        // Snapshotted projects are added next to the ones from the update, which
                        // were removed at the start of SaveUpdate and so are not in the snapshot.
                        projectZoneDbAdded.Projects.AddRange(projectsTemp);

                        // Each snapshot image is queued for download even though it was stored
                        // before the update.
                        foreach (var image in projectsTemp.SelectMany(project => project.Images))
                        {
                            _imagesIdToDownload.Add(GetImageResponseInfo(image.Id));
                        }

                        //Save the information images
                        _imagesIdToDownload.AddRange(projectZone.InformationImages.Select(GetImageResponseInfo));
                        _imagesIdToDownload.AddRange(projectZone.Timelines.Select(timeline => GetImageResponseInfo(timeline.Image)));
                        databaseContext.ProjectZonesDB.Add(projectZoneDbAdded);
                    }
                    else
                    {
                        // The stored projects are not re-added here, so all their image ids are
                        // marked for deletion.
                        foreach (var projectDeleted in projectsTemp)
                        {
                            _imagesToDelete.AddRange(projectDeleted.Images.Select(i => i.Id));
                        }
                        // The deleted zone's images are those of the stored zone.
                        _imagesToDelete.AddRange(zoneImagesTemp);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new transport row from the reply and queues info for each of its images;
        /// callers add the row to the context.
        /// </summary>
        private ProjectTransportDB CopyProjectTransportInDb(ProjectTransport projectTransport)
        {
            var projectTransportDb = new ProjectTransportDB
            {
                Id = projectTransport.Id,
                LigneId = projectTransport.LigneId,
                Name = projectTransport.Name
            };

            foreach (var image in projectTransport.Images)
            {
                projectTransportDb.Images.Add(new ImageIdDB
                {
                    Id = image
                });

                _imagesIdToDownload.Add(GetImageResponseInfo(image));

            }

            projectTransportDb.Date = projectTransport.Date;
            projectTransportDb.Information = projectTransport.Information;
            return projectTransportDb;
        }

        /// <summary>
        /// Builds a new zone row with its information images, the given projects copied through
        /// CopyProjectDb, and its timelines; only information images are queued here, and the
        /// callers queue the timeline images.
        /// </summary>
        private ProjectZoneDB CopyProjectZoneInDb(ProjectZone projectZone, List<Project> projects)
        {
            var projectZoneDb = new ProjectZoneDB
            {
                Id = projectZone.Id,
                Name = projectZone.Name,
                Information = projectZone.Information,
                Subtitle = projectZone.Subtitle,
            };
            foreach (var image in projectZone.InformationImages)
            {
                projectZoneDb.ImagesInformation.Add(
                    new ImageIdDB
                    {
                        Id = image
                    }
                );

                _imagesIdToDownload.Add(GetImageResponseInfo(image));
            }
            // A null project list yields a zone without projects.
            if (projects != null)
                projectZoneDb.Projects.AddRange(projects.Select(CopyProjectDb));

            projectZoneDb.Timelines = new List<TimelineDB>();
            foreach (var e in projectZone.Timelines)
            {
                projectZoneDb.Timelines.Add(new TimelineDB
                {
                    Id = e.Id,
                    ImageId = e.Image,
                    Month = e.Month,
                    Year = e.Year
                });
            }
            projectZoneDb.PositionY = projectZone.PositionY;
            projectZoneDb.PositionX = projectZone.PositionX;
            projectZoneDb.Color = projectZone.Color;
            return projectZoneDb;
        }

        /// <summary>
        /// Copies a reply project into a new row; each image is queued for download and taken off
        /// _imagesToDelete, so an image kept by the updated project is not cleaned from the folder.
        /// </summary>
        private ProjectDB CopyProjectDb(Project project)
        {
            var projectDb = new ProjectDB
            {
                Id = project.Id,
                Name = project.Name,
                Category = project.Category,
                Date = project.Date,
                Information = project.Information,
                PositionX = project.PositionX,
                PositionY = project.PositionY,
                Subtitle = project.Subtitle,
                IsANRU = project.IsANRU,
                IsOIN = project.IsOIN,
            };

            // A null image list touches neither image list.
            if (project.Images != null)
            {
                projectDb.Images = new List<ImageIdDB>();
                foreach (var image in project.Images)
                {
                    projectDb.Images.Add(new ImageIdDB
                    {
                        Id = image
                    });
                    _imagesIdToDownload.Add(GetImageResponseInfo(image));
                }
            }

            if (project.Images != null)
                _imagesToDelete.RemoveAll(i => project.Images.Contains(i));

            return projectDb;
        }


        /// <summary>
        /// Unavailable before any fetch has stored a reply; InternalError when the reply, including
        /// the default one Execute returns on failure, has Success false.
        /// </summary>
        public EUpdateAvailability GetUpdateAvailability()
        {
            if (_updatesResponse == null)
                return EUpdateAvailability.Unavailable;
            if (!_updatesResponse.Success)
                return EUpdateAvailability.InternalError;
            return EUpdateAvailability.Available;
        }

        private void FetchUpdates()
        {
           
            //Get the timestamp of the last update
            var settingsClient = DataBaseHelper.GetCurrentSettings();
            // A missing settings row gives timestamp 0 for the request.
            long timestamp = 0;
            if (settingsClient != null)
            {
                timestamp = settingsClient.TimeStamp;
            }

            // Replaces any earlier reply; a failed request stores the default object Execute
            // returns.
            _updatesResponse = GetUpdatesResponse(timestamp);
        }

        private void ApplyUpdates()
        {
           
            // Database first, files second: SaveImages relies on the lists SaveUpdate builds, and
            // an exception in SaveUpdate skips the file step.
            SaveUpdate();
            SaveImages();
            
        }
    }
}
