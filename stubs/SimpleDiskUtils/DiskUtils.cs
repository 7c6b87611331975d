// Stand-in for the SimpleDiskUtils native plug-in: reports free space on the drive that holds a path.
using System.IO;

namespace SimpleDiskUtils
{
    public static class DiskUtils
    {
        /// <summary>Free megabytes of the drive holding path; a path that does not exist here means the current folder's drive.</summary>
        public static int CheckAvailableSpace(string path)
        {
            var root = Directory.Exists(path) ? path : Directory.GetCurrentDirectory();
            return (int)(new DriveInfo(Path.GetFullPath(root)).AvailableFreeSpace / (1024 * 1024));
        }
    }
}
