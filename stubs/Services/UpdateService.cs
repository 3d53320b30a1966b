// Stand-in for the update web service (part of stubs/Services): answers computed from the data folder.
// update.json there lists the zones, projects, transport lines and the ANRU/OIN texts, each with the
// timestamp of its last change ("Modified"); images/<id>.png are the image files.
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace Services
{
    internal static class UpdateService
    {
        private static readonly string[] Lists = { "ProjectZones", "Projects", "ProjectsTransport" };

        public static bool TryHandle(ServiceHost host, HttpListenerContext context, string path)
        {
            var parts = path.Split('/');
            if (path == "update")
                ServiceHost.Write(context, 200, "application/json", Update(host, context.Request).ToJsonString());
            else if (parts.Length == 2 && parts[0] == "images" && File.Exists(ImageFile(host, parts[1] + ".png")))
                ServiceHost.Write(context, 200, "application/json",
                    new JsonObject { ["Id"] = int.Parse(parts[1]), ["Url"] = host.BaseUrl + "files/" + parts[1] + ".png" }.ToJsonString());
            else if (parts.Length == 2 && parts[0] == "files" && File.Exists(ImageFile(host, parts[1])))
                ServiceHost.Write(context, 200, "image/png", File.ReadAllBytes(ImageFile(host, parts[1])));
            else
                return false;
            return true;
        }

        private static string ImageFile(ServiceHost host, string name)
        {
            return Path.Combine(host.DataFolder, "images", Path.GetFileName(name));
        }

        /// <summary>What changed after the client's timestamp; the ANRU/OIN areas are always sent, a list update.json lacks never.</summary>
        private static JsonObject Update(ServiceHost host, HttpListenerRequest request)
        {
            if (host.ApiKey == null || request.Headers["api-key"] != host.ApiKey)
                return new JsonObject { ["Success"] = false };
            var timestamp = long.Parse(ServiceHost.ReadForm(request, "timestamp") ?? "0");
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(host.DataFolder, "update.json"))).AsObject();
            var items = Lists.Where(data.ContainsKey).SelectMany(l => data[l].AsArray()).Append(data["zoneOIN"]).Append(data["zoneANRU"]).ToList();
            var answer = new JsonObject
            {
                ["Success"] = true,
                ["Updated"] = items.Any(i => (long)i["Modified"] > timestamp),
                ["Timestamp"] = items.Max(i => (long)i["Modified"]),
                ["zoneOIN"] = data["zoneOIN"].DeepClone(),
                ["zoneANRU"] = data["zoneANRU"].DeepClone()
            };
            foreach (var list in Lists.Where(data.ContainsKey))
                answer[list] = new JsonArray(data[list].AsArray().Where(i => (long)i["Modified"] > timestamp).Select(i => i.DeepClone()).ToArray());
            return answer;
        }
    }
}
