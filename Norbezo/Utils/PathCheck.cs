/*
 * Classifies paths by file extension against fixed sets, and tells drive roots apart from ordinary
 * folders. Every Is* extension test first reduces the path to its extension through
 * GetExtensionIfExists, then lowercases it, so matching ignores case. The drive tests look the
 * path up among the machine's drives by exact name.
 */
using System;
using System.IO;
using System.Linq;

namespace Norbezo.Utils
{
    public static class PathCheck
    {
        /// <summary>
        /// Each set holds lowercase extensions with the leading dot, because callers lowercase the
        /// value before the lookup.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> PdfExtensions = new System.Collections.Generic.HashSet<string> {".pdf"};
        private static readonly System.Collections.Generic.HashSet<string> DocExtensions = new System.Collections.Generic.HashSet<string> {".docx"};
        private static readonly System.Collections.Generic.HashSet<string> ImageExtensions = new System.Collections.Generic.HashSet<string> {".jpg", ".png", ".gif", ".jpeg", ".bmp"};
        private static readonly System.Collections.Generic.HashSet<string> ExcelExtensions = new System.Collections.Generic.HashSet<string> {".xlsx"};
        private static readonly System.Collections.Generic.HashSet<string> VideoExtensions = new System.Collections.Generic.HashSet<string> {".avi", ".mp4", ".wmv", ".divx", ".mpeg", ".mov"};
        private static readonly System.Collections.Generic.HashSet<string> ObjExtensions = new System.Collections.Generic.HashSet<string> {".obj"};
        private static readonly System.Collections.Generic.HashSet<string> WebExtensions = new System.Collections.Generic.HashSet<string> {""};
        private static readonly System.Collections.Generic.HashSet<string> NoteExtensions = new System.Collections.Generic.HashSet<string> {".txt"};
        private static readonly System.Collections.Generic.HashSet<string> ThreeDExtensions = new System.Collections.Generic.HashSet<string> {""};
        
        /// <summary>
        /// A value that already starts with a dot is taken as a bare extension and returned
        /// unchanged. Otherwise a path with an extension is reduced to it, so "C:\docs\Report.PDF"
        /// becomes ".PDF", and IsPdf lowercases that to ".pdf". A null path throws on StartsWith.
        /// </summary>
        private static string GetExtensionIfExists(string path)
        {
            if (!path.StartsWith(".") && Path.HasExtension(path))
            {
                path = Path.GetExtension(path);
            }

            return path;
        }
        
        public static bool IsPdf(string path)
        {
            // Lowercasing here lets ".PDF", ".Pdf" and ".pdf" all match the single entry in the
            // set.
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            return PdfExtensions.Contains(extention);
        }
        
        public static bool IsDoc(string path)
        {
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            return DocExtensions.Contains(extention);
        }

        public static bool IsImage(string path)
        {
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            // For example, "photo.JPEG" becomes ".jpeg", which is in the set, so the result is
            // true.
            return ImageExtensions.Contains(extention);
        }

        public static bool IsExcel(string path)
        {
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            return ExcelExtensions.Contains(extention);
        }

        public static bool IsVideo(string path)
        {
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            return VideoExtensions.Contains(extention);
        }

        public static bool IsWeb(string path)
        {
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            return WebExtensions.Contains(extention);
        }
        
        public static bool IsThreeD(string path)
        {
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            return ThreeDExtensions.Contains(extention);
        }
        
        public static bool IsNote(string path)
        {
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            return NoteExtensions.Contains(extention);
        }

        public static bool IsObj(string path)
        {
            var extention = GetExtensionIfExists(path).ToLowerInvariant();

            return ObjExtensions.Contains(extention);
        }

        private static DriveInfo GetDrive(string path)
        {
            // DriveInfo names include the trailing separator, such as "C:\", so "C:" without it
            // finds no drive.
            return DriveInfo.GetDrives().SingleOrDefault(d => d.Name == path);
        }

        public static bool IsHardDrive(string path)
        {
            var drive = GetDrive(path);

            // A path that is not an exact drive root is neither kind of drive, so it gives false
            // here.
            if (drive == null)
            {
                return false;
            }

            return drive.DriveType == DriveType.Fixed;
        }

        public static bool IsOtherDrive(string path)
        {
            var drive = GetDrive(path);

            if (drive == null)
            {
                return false;
            }

            // Any drive type other than Fixed counts as other, including removable, network and
            // optical drives.
            return drive.DriveType != DriveType.Fixed;
        }

        public static bool IsFolder(string path)
        {
            // This is true only for existing directories that are not drive roots, so "C:\" gives
            // false while "C:\Users" gives true.
            return !IsHardDrive(path) && !IsOtherDrive(path) && Directory.Exists(path);
        }
    }
}
