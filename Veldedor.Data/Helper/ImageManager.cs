using System;
using System.Collections.Generic;
using System.IO;
using Veldedor.Data.Model;
using RestSharp;

namespace Veldedor.Data.Helper
{
    /// <summary>
    /// Cache des images du programme : dossier Images du dossier de données (|DataDirectory| de la
    /// chaîne de connexion, sinon le dossier du programme), un fichier par id d'image.
    /// </summary>
    public static class ImageManager
    {
        private static string ImageFolder =>
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory, "Images")).FullName;

        public static void DownloadImages(List<ImageResponse> images)
        {
            foreach (var image in images)
            {
                File.WriteAllBytes(GetImagePath(image.Id), new RestClient(image.Url).DownloadData(new RestRequest(), true));
            }
        }

        public static void CleanImageFolder(List<int> ids)
        {
            foreach (var id in ids)
            {
                File.Delete(GetImagePath(id));
            }
        }

        public static string GetImagePath(int id)
        {
            return Path.Combine(ImageFolder, id.ToString());
        }
    }
}
