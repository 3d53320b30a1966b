/*
 * Runs DataManager and ProjectZoneRepositories end to end against an in-process ServiceHost, with
 * one temp folder and one host per test. Three tests check and install the initial data, then edit
 * update.json in their own folder to play a later change on the server, and install again.
 * UpdateService returns only list items whose Modified is above the client's timestamp, so each
 * edit raises Modified from 1700000000 to 1700000100 on the items it changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Services;
using Veldedor.Data;
using Veldedor.Data.Helper;
using Veldedor.Data.Model;
using Veldedor.Data.Repositories;
using Xunit;

namespace Veldedor.Tests
{
    /// <summary>
    /// DataManager and the repository against the update stand-in, on a fresh SQLite file and image folder per test
    /// (|DataDirectory| points at a temp copy of stubs/Services/data).
    /// </summary>
    public class DataManagerTests : IDisposable
    {
        /// <summary>
        /// This api-key is given both to the host and to each DataManager. With any other key the
        /// service answers Success false.
        /// </summary>
        private const string Key = "cle-de-test";
        private readonly string _folder = Directory.CreateTempSubdirectory("veldedor-data-").FullName;
        /// <summary>
        /// This is null until Start. A test that stops the host itself sets it back to null, so
        /// Dispose does not stop it again.
        /// </summary>
        private ServiceHost _host;

        private void Start()
        {
            _host = TestServices.StartWithDatabase(_folder, Key);
        }

        /// <summary>
        /// Builds a DataManager and runs one check, so callers can read its availability or install
        /// what it found. Passing another key gets the check refused.
        /// </summary>
        private static async Task<DataManager> Check(string key = Key)
        {
            var dataManager = new DataManager(key);
            await dataManager.CheckUpdate();
            return dataManager;
        }

        [Fact]
        public async Task InstallUpdates_fills_the_database_and_the_images_then_nothing_is_new()
        {
            Start();
            var dataManager = new DataManager(Key);
            Assert.Equal(EUpdateAvailability.Unavailable, dataManager.GetUpdateAvailability());
            await dataManager.CheckUpdate();
            Assert.Equal(EUpdateAvailability.Available, dataManager.GetUpdateAvailability());
            Assert.True(dataManager.HasUpdates());

            await dataManager.InstallUpdates();

            var repo = new ProjectZoneRepositories();
            var zones = repo.GetAllProjects().OrderBy(z => z.Id).ToList();
            Assert.Equal(new[] { "Centre-ville", "Les Berges", "Plateau Nord" }, zones.Select(z => z.Name));
            Assert.Equal(new[] { 1, 2 }, zones[0].Projects.Select(p => p.Id).OrderBy(i => i));
            // Zone 1 holds projects 1 and 2. Project 1 carries image 1001, which later tests use
            // to see whether that project's files survive.
            Assert.Equal(1001, zones[0].Projects.Single(p => p.Id == 1).Images.Single().Id);
            Assert.Equal(new[] { 111, 112 }, zones[0].Timelines.Select(t => t.ImageId).OrderBy(i => i));
            Assert.Equal(101, zones[0].ImagesInformation.Single().Id);
            Assert.Equal(1005, repo.GetAreaLessProject().Single().Images.Single().Id);
            Assert.Equal(new[] { 3, 10 }, repo.GetNetworkProject().Select(t => t.LigneId).OrderBy(i => i));
            Assert.StartsWith("Programme de rénovation", repo.GetAnruDescription());
            Assert.StartsWith("Opération d'intérêt national", repo.GetOinDescription());
            Assert.Equal(3001, repo.GetAnruImage());
            // Each of these image files must sit where ImageManager looks, byte for byte equal to
            // the PNG the service serves from its images folder.
            foreach (var id in new[] { 101, 111, 112, 211, 1001, 1005, 2001, 2002, 3001, 3002, 3003 })
                Assert.Equal(File.ReadAllBytes(Path.Combine(_folder, "images", id + ".png")), File.ReadAllBytes(ImageManager.GetImagePath(id)));

            Assert.False((await Check()).HasUpdates());
        }

        [Fact]
        public async Task A_later_change_deleting_a_project_and_resending_a_zone_is_applied()
        {
            Start();
            await (await Check()).InstallUpdates();
            var update = Path.Combine(_folder, "update.json");
            // Renames zone 1 and marks project 3 of zone 2 deleted. Replace matches the exact text
            // of update.json, spacing included, so a pattern that is not found leaves the file as
            // it was and HasUpdates fails below.
            File.WriteAllText(update, File.ReadAllText(update)
                .Replace("\"Modified\": 1700000000, \"Id\": 1, \"Deleted\": false, \"Name\": \"Centre-ville\"", "\"Modified\": 1700000100, \"Id\": 1, \"Deleted\": false, \"Name\": \"Centre\"")
                .Replace("\"Modified\": 1700000000, \"Id\": 3, \"Zone\": 2, \"Deleted\": false", "\"Modified\": 1700000100, \"Id\": 3, \"Zone\": 2, \"Deleted\": true"));

            var dataManager = await Check();
            Assert.True(dataManager.HasUpdates());
            await dataManager.InstallUpdates();

            var zones = new ProjectZoneRepositories().GetAllProjects().OrderBy(z => z.Id).ToList();
            Assert.Equal("Centre", zones[0].Name);
            Assert.Equal(new[] { 1001, 1002 }, zones[0].Projects.SelectMany(p => p.Images).Select(i => i.Id).OrderBy(i => i));
            Assert.Equal(2, zones[0].Timelines.Count);
            Assert.Empty(zones[1].Projects);
            Assert.False(File.Exists(ImageManager.GetImagePath(1003)));
            Assert.True(File.Exists(ImageManager.GetImagePath(1001)));
        }

        /// <summary>
        /// Zone 1 and its project 1 are resent in one update, with the project either renamed or
        /// deleted. The project must end up once or not at all, never duplicated by the resent
        /// zone.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task A_zone_resent_with_one_of_its_projects_changed_or_deleted_keeps_each_project_once(bool deleted)
        {
            Start();
            await (await Check()).InstallUpdates();
            var update = Path.Combine(_folder, "update.json");
            File.WriteAllText(update, File.ReadAllText(update)
                .Replace("\"Modified\": 1700000000, \"Id\": 1, \"Deleted\": false, \"Name\": \"Centre-ville\"", "\"Modified\": 1700000100, \"Id\": 1, \"Deleted\": false, \"Name\": \"Centre\"")
                .Replace("\"Modified\": 1700000000, \"Id\": 1, \"Zone\": 1, \"Deleted\": false, \"Name\": \"Square Fourier\"",
                    "\"Modified\": 1700000100, \"Id\": 1, \"Zone\": 1, \"Deleted\": " + (deleted ? "true" : "false") + ", \"Name\": \"Square Joseph Fourier\""));

            await (await Check()).InstallUpdates();

            var zone = new ProjectZoneRepositories().GetAllProjects().Single(z => z.Id == 1);
            Assert.Equal("Centre", zone.Name);
            Assert.Equal(deleted ? new[] { "Pôle gare" } : new[] { "Pôle gare", "Square Joseph Fourier" }, zone.Projects.Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(!deleted, File.Exists(ImageManager.GetImagePath(1001)));
        }

        [Fact]
        public async Task An_update_without_a_project_list_is_applied()
        {
            Start();
            await (await Check()).InstallUpdates();
            var update = Path.Combine(_folder, "update.json");
            // Works on the parsed JSON rather than on text. With Projects removed, UpdateService
            // sends no Projects key at all, since it answers only the lists that update.json has.
            var data = JsonNode.Parse(File.ReadAllText(update)).AsObject();
            data.Remove("Projects");
            data["ProjectZones"][2]["Modified"] = 1700000100;
            data["ProjectZones"][2]["Name"] = "Plateau";
            // The file is now written without spaces, so the text patterns of the other tests
            // would not match it. Each test has its own copy.
            File.WriteAllText(update, data.ToJsonString());

            await (await Check()).InstallUpdates();

            var repo = new ProjectZoneRepositories();
            var zone = repo.GetAllProjects().Single(z => z.Id == 3);
            Assert.Equal("Plateau", zone.Name);
            // A missing project list must leave the stored projects alone: zone 3 keeps project 4,
            // and project 5 is still there.
            Assert.Equal(4, zone.Projects.Single().Id);
            Assert.Equal(5, repo.GetAreaLessProject().Single().Id);
        }

        [Fact]
        public async Task A_wrong_key_or_a_service_down_gives_InternalError()
        {
            Start();
            // A refused key gives Success false, and DataManager reports it as InternalError.
            Assert.Equal(EUpdateAvailability.InternalError, (await Check("mauvaise-cle")).GetUpdateAvailability());
            // With the host stopped nothing answers on its port, and the failing request gives the
            // same InternalError.
            _host.Dispose();
            _host = null;
            Assert.Equal(EUpdateAvailability.InternalError, (await Check()).GetUpdateAvailability());
        }

        public void Dispose()
        {
            _host?.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
