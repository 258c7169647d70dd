using System;
using System.Diagnostics;
using System.IO;

namespace GCS.GCSBase.Helpers
{
    /// <summary>
    /// File and process helpers of the command line, the generator and the reports.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Creates the folder if it is missing; false when it cannot be made.
        /// </summary>
        public static bool createDict(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Cannot create " + path + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The date and time plus a random part, usable in a file name.
        /// </summary>
        public static string getDateRandFileComponent()
        {
            return DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Utils.randomInteger(1000000);
        }

        public static void saveToFile(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        public static void copyFile(string source, string destination)
        {
            File.Copy(source, destination, true);
        }

        /// <summary>
        /// A missing source folder copies nothing.
        /// </summary>
        public static void directoryCopy(string source, string destination, bool recursive)
        {
            DirectoryInfo dir = new DirectoryInfo(source);
            if (!dir.Exists)
                return;
            Directory.CreateDirectory(destination);
            foreach (FileInfo file in dir.GetFiles())
                file.CopyTo(Path.Combine(destination, file.Name), true);
            if (recursive)
                foreach (DirectoryInfo subDir in dir.GetDirectories())
                    directoryCopy(subDir.FullName, Path.Combine(destination, subDir.Name), true);
        }

        /// <summary>
        /// Runs the program to its end and returns what it wrote to standard output.
        /// </summary>
        public static string executeSynchronously(string exe, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(exe, args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public static void deleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
