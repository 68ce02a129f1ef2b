/*
 * Appends text to files and copies directory trees. SaveFile creates the target folder if needed
 * and appends content to path + fileName, so path must end with a separator; it reports failure as
 * false rather than throwing. The lock belongs to the instance, so it orders only writes made
 * through the same FilesOperation object. The static copy methods walk a source tree recursively,
 * creating each destination folder and overwriting files that already exist.
 */
using System;
using System.Text;
using System.IO;

namespace AutoScale.APIService
{
    public class FilesOperation
    {
        private object lockHelper = new object();

        public bool SaveFile(string path, string fileName, string content, string encoding = "UTF-8")
        {
            try
            {
                bool bHaveWriteFile = false;
                lock (lockHelper)
                {
                    try
                    {
                        CreateDirectory(path);
                        using (FileStream fa = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                        {
                            using (StreamWriter sw = new StreamWriter(fa, Encoding.GetEncoding(encoding)))
                            {
                                sw.Write(content);
                            }
                        }
                        bHaveWriteFile = true;
                    }
                    catch { }
                }
                // Any error while opening or writing is swallowed inside the lock, leaving the
                // flag false.
                return bHaveWriteFile;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when it created the folder; an existing folder or an error both give
        /// false, and SaveFile ignores the result.
        /// </summary>
        public bool CreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static void copyDirectory(string sourceDirectory, string destDirectory)
        {
            if (!Directory.Exists(sourceDirectory))
            {
                // A missing source is created empty, so the copy then finds nothing to copy and
                // only creates the destination.
                Directory.CreateDirectory(sourceDirectory);
            }
            if (!Directory.Exists(destDirectory))
            {
                Directory.CreateDirectory(destDirectory);
            }
            copyFile(sourceDirectory, destDirectory);
            string[] subDir = Directory.GetDirectories(sourceDirectory);
            foreach (string dir in subDir)
            {
                // The subpath is the part after the source prefix, e.g. "src\sub" under "src"
                // yields "\sub".
                string newDestDir = destDirectory + "\\" + dir.Substring(sourceDirectory.Length);
                copyDirectory(dir, newDestDir);
            }
        }

        public static void copyFile(string sourceDirectory, string destDirectory)
        {

            string[] files = Directory.GetFiles(sourceDirectory);
            foreach (string filePath in files)
            {
                string newDestFileName = destDirectory + "\\" + filePath.Substring(sourceDirectory.Length);
                if (File.Exists(newDestFileName))
                {
                    File.Copy(filePath, newDestFileName, true);
                }
                else
                {
                    File.Copy(filePath, newDestFileName);
                }
            }
        }
    }
}
