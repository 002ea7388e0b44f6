// Stand-in for the host frame's kernel (ArchitectureLayer.Architecture): the project's code runs against it.
using System.IO;

namespace ArchitectureLayer.Architecture
{
    public interface IKernel
    {
        FilesManager.IFilesManager FilesManager { get; }
    }

    public class Kernel : IKernel
    {
        public FilesManager.IFilesManager FilesManager { get; } = new FilesManager.FilesManagerBrick();
    }
}

namespace FilesManager
{
    public interface IFilesManager
    {
        /// <summary>True when the host keeps its data folder as an archive.</summary>
        bool DataFolderZipped { get; }
        /// <summary>Extracts a data file to a temporary folder and returns the extracted path(s).</summary>
        string[] ExtractFileToIsoLatedStorage(string relativePath);
        void DeleteIsolatedStorageFile(string path);
    }

    /// <summary>Plain files manager: the data folder is a folder on disk; an extraction copies the file to the temp folder.</summary>
    public class FilesManagerBrick : IFilesManager
    {
        public string DataFolder { get; set; } = "";
        public bool DataFolderZipped { get; set; }

        public string[] ExtractFileToIsoLatedStorage(string relativePath)
        {
            string source = Path.Combine(DataFolder, relativePath);
            if (!File.Exists(source)) return new string[0];
            string target = Path.Combine(Path.GetTempPath(), Path.GetFileName(relativePath));
            File.Copy(source, target, true);
            return new[] { target, target };
        }

        public void DeleteIsolatedStorageFile(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }
    }
}
