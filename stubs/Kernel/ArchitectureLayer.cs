// Stand-in for the host frame's kernel (ArchitectureLayer.Architecture): the project's code runs against it.
// It holds the elements provider (every brick/module registered under its full id), the services manager
// (internal services by id, events and errors), the domain id, the user level and the data/bitmaps folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArchitectureLayer.Services;

namespace ArchitectureLayer
{
    /// <summary>User level of the frame's session.</summary>
    public enum UserLevel
    {
        Basic,
        Advanced,
        Expert
    }
}

namespace ArchitectureLayer.Architecture
{
    public interface IKernel
    {
        FilesManager.IFilesManager FilesManager { get; }
        ElementsProvider ElementsProvider { get; }
        ServicesManager ServicesManager { get; }
        string DomainId { get; }
        UserLevel UserLevel { get; }
        string GetFullAbsoluteBitmapsPath(string relativePath);
        string GetFullAbsoluteDataPath(string moduleId, string relativePath);
    }

    public class Kernel : IKernel
    {
        public Kernel() : this("ATV320") { }

        public Kernel(string domainId)
        {
            DomainId = domainId;
            ElementsProvider = new ElementsProvider(this);
            ServicesManager = new ServicesManager();
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            DataFolder = baseDir;
            BitmapsFolder = Path.Combine(baseDir, "Bitmaps");
        }

        public FilesManager.IFilesManager FilesManager { get; } = new FilesManager.FilesManagerBrick();
        public ElementsProvider ElementsProvider { get; }
        public ServicesManager ServicesManager { get; }
        public string DomainId { get; set; }
        public UserLevel UserLevel { get; set; } = UserLevel.Expert;

        /// <summary>Folder the data paths are relative to (the frame's installation data folder).</summary>
        public string DataFolder { get; set; }
        public string BitmapsFolder { get; set; }

        public string GetFullAbsoluteBitmapsPath(string relativePath)
        {
            return Path.Combine(BitmapsFolder, relativePath ?? "");
        }

        /// <summary>The module id (may be null) names a sub-folder of the data folder.</summary>
        public string GetFullAbsoluteDataPath(string moduleId, string relativePath)
        {
            string folder = string.IsNullOrEmpty(moduleId) ? DataFolder : Path.Combine(DataFolder, moduleId);
            return Path.GetFullPath(Path.Combine(folder, (relativePath ?? "").Replace('\\', Path.DirectorySeparatorChar)));
        }
    }

    /// <summary>The frame's registry of architecture elements, by full id ("ATV320#DEV#Drive#DeviceModule.DD.Device").</summary>
    public class ElementsProvider
    {
        private readonly IKernel kernel;
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();
        private readonly List<string> order = new List<string>();

        public ElementsProvider(IKernel kernel)
        {
            this.kernel = kernel;
        }

        /// <summary>Registers an element; an ArchitectureElement gets its id and the kernel.</summary>
        public void AddElement(string id, object element)
        {
            ArchitectureElement architectureElement = element as ArchitectureElement;
            if (architectureElement != null)
            {
                architectureElement.Id = id;
                architectureElement.Kernel = kernel;
            }
            if (!elements.ContainsKey(id)) order.Add(id);
            elements[id] = element;
        }

        public object GetElement(string id)
        {
            object element;
            return id != null && elements.TryGetValue(id, out element) ? element : null;
        }

        public T GetElement<T>(string id) where T : class
        {
            return GetElement(id) as T;
        }

        /// <summary>All elements of a type, in registration order.</summary>
        public List<T> GetElements<T>() where T : class
        {
            return order.Select(id => elements[id]).OfType<T>().ToList();
        }
    }
}

namespace ArchitectureLayer.Services
{
    /// <summary>The frame's services manager: internal services by id, events, errors.</summary>
    public class ServicesManager
    {
        private readonly Dictionary<string, SynchronousService> services = new Dictionary<string, SynchronousService>();

        /// <summary>Raised by NotifyEvent (event id, data).</summary>
        public event Action<string, object> EventNotified;

        public void RegisterService(SynchronousService service)
        {
            services[service.Id] = service;
        }

        public bool SynchronousServiceRegistered(string serviceId)
        {
            return services.ContainsKey(serviceId);
        }

        /// <summary>Runs the registered service; an unknown id is reported and gives null.</summary>
        public object[] ExecuteInternalService(string serviceId, params object[] arguments)
        {
            SynchronousService service;
            if (!services.TryGetValue(serviceId, out service))
            {
                Console.WriteLine("[ServicesManager] no service registered under '" + serviceId + "'");
                return null;
            }
            return service.Execute(arguments);
        }

        public void NotifyEvent(string eventId, object data)
        {
            Console.WriteLine("[Event] " + eventId + ": " + data);
            EventNotified?.Invoke(eventId, data);
        }

        public void NotifyError(ErrorLevel level, string message)
        {
            Console.WriteLine("[Error " + level + "] " + message);
        }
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

    /// <summary>Plain files manager: the data folder is a folder on disk, never an archive, so nothing is extracted.</summary>
    public class FilesManagerBrick : IFilesManager
    {
        public bool DataFolderZipped => false;

        public string[] ExtractFileToIsoLatedStorage(string relativePath) => throw new NotSupportedException("The data folder is not an archive.");

        public void DeleteIsolatedStorageFile(string path) => throw new NotSupportedException("The data folder is not an archive.");
    }
}
