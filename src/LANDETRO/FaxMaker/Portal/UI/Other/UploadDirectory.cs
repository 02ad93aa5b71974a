/*
 * Stores, reads and deletes files in the web application's temp folder, which is resolved on each
 * request through the server's path mapping. Every public method first maps that folder, then
 * turns the caller's file name into an absolute path and checks that it stays inside the folder,
 * so a name cannot reach files elsewhere. Writes create the folder when it is missing and
 * overwrite any existing file of the same name.
 */
using System;
using System.Web;
using System.IO;
using LANDETRO.FaxMaker.Settings;
using LANDETRO.FaxMaker.WCF.Reporting.ServiceObjects;
using System.Collections.Generic;
using LANDETRO.FaxMaker.WCF.User.ServiceObjects;

namespace LANDETRO.FaxMaker.Portal.UI.Other
{
    public class UploadDirectory
    {
        private const string DirectoryName = "temp";


        public static void SaveFile(MemoryStream stream, string filename)
        {
            string tempPath = GetTempPath();
            //if directory not existent create it
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            string fullPath = GetFullPath(tempPath, filename);

            // Copies the whole buffer whatever the source's position, so the caller's stream is
            // neither moved nor disposed.
            var copyStream = new MemoryStream(stream.ToArray());
            copyStream.Seek(0, SeekOrigin.Begin);

            //save the file
            using (FileStream fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
            {
                copyStream.WriteTo(fs);
                copyStream.Dispose();
            }
        }

        public static void SaveFile(Stream stream, string filename)
        {
            string tempPath = GetTempPath();
            //if directory not existent create it
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            string fullPath = GetFullPath(tempPath, filename);

            //save the file
            using (FileStream fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
            {
                // Copies only from the stream's current position, so a caller who has just written
                // to the stream must rewind it first.
                stream.CopyTo(fs);
            }
        }


        public static byte[] ReadFile(string filename)
        {
            string tempPath = GetTempPath();
            var fullPath = GetFullPath(tempPath, filename);

            if (!File.Exists(fullPath))
            {
                // A missing file yields null rather than an exception, so callers must check for
                // it.
                return null;
            }

            MemoryStream ms = new MemoryStream();
            using (FileStream reader = File.OpenRead(fullPath))
            {
                reader.CopyTo(ms);
                // ToArray still returns the buffer after a MemoryStream is closed, so closing
                // first is harmless.
                ms.Close();
                return ms.ToArray();
            }
        }


        public static void DeleteFile(string filename)
        {
            string tempPath = GetTempPath();
            var fullPath = GetFullPath(tempPath, filename);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        private static string GetTempPath()
        {
            // Depends on HttpContext.Current, so these methods only work while a request is being
            // handled.
            return HttpContext.Current.Server.MapPath("~/temp");
        }

        private static string GetFullPath(string tempPath, string filename)
        {
            // The added separator makes a sibling folder such as temp2 fail the prefix test below,
            // which a bare temp prefix would pass.
            string basePath = Path.GetFullPath(tempPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(tempPath, filename));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The file name must refer to a file inside the upload directory.", "filename");
            }
            return fullPath;
        }

        public static FileInfo GetFileInfo(string filename)
        {
            string tempPath = GetTempPath();
            var fullPath = GetFullPath(tempPath, filename);

            // A FileInfo is built even when no such file exists; callers check Exists.
            return new FileInfo(fullPath);
        }
    }
}
