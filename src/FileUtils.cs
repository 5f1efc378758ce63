using System;
using System.IO;

namespace WinoseLauncher
{
    // <summary>
    // Paths of the launcher and checks on folders chosen by the user
    // </summary>
    public static class FileUtils
    {
        public static string ExecutableBasePath => Path.GetDirectoryName(typeof(FileUtils).Assembly.Location);

        /// <summary>
        /// The Python shipped beside the launcher, laid out as in an old installation.
        /// </summary>
        public static string PythonBinary => EnsureBackslash(ExecutableBasePath) + "python\\python.exe";

        public static string EnsureBackslash(string path)
        {
            return string.IsNullOrEmpty(path) ? path : path.TrimEnd('\\') + "\\";
        }

        public static bool IsDirectoryWritable(string path)
        {
            try
            {
                using (File.Create(EnsureBackslash(path) + Path.GetRandomFileName(), 1, FileOptions.DeleteOnClose))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public static bool CheckWinoseLocation(string location)
        {
            return !string.IsNullOrEmpty(location)
                && File.Exists(EnsureBackslash(location) + "winose\\manage.py")
                && File.Exists(EnsureBackslash(location) + "python\\python.exe");
        }
    }
}
