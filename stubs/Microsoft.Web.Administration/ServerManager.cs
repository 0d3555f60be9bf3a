// Stand-in for IIS's management API (Microsoft.Web.Administration), with only the members that
// MakeIISApp calls. IIS is a Windows host that these machines lack: the sites live in the file
// applicationHost.config of the working directory, in IIS's own configuration format.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ServerManager
    {
        private const string ConfigFile = "applicationHost.config";

        private XDocument _config;
        private SiteCollection _sites;

        /// <summary>
        /// The file is read on first use; a missing file throws, as a machine without IIS would.
        /// </summary>
        public SiteCollection Sites
        {
            get
            {
                if (_sites == null)
                {
                    _config = XDocument.Load(ConfigFile);
                    _sites = new SiteCollection(_config.Root.Element("system.applicationHost").Element("sites"));
                }
                return _sites;
            }
        }

        /// <summary>
        /// The only place the file is written.
        /// </summary>
        public void CommitChanges()
        {
            if (_config != null)
            {
                _config.Save(ConfigFile);
            }
        }

        /// <summary>
        /// The first child element of that name whose attribute has that value; null when none has.
        /// </summary>
        internal static XElement Child(XElement parent, string name, string attribute, string value)
        {
            return parent.Elements(name).FirstOrDefault(e => (string)e.Attribute(attribute) == value);
        }
    }

    public class SiteCollection
    {
        private readonly XElement _element;

        internal SiteCollection(XElement element)
        {
            _element = element;
        }

        public Site this[string name]
        {
            get
            {
                XElement site = ServerManager.Child(_element, "site", "name", name);
                return site == null ? null : new Site(site);
            }
        }

        public Site this[int index]
        {
            get { return new Site(_element.Elements("site").ElementAt(index)); }
        }
    }

    public class Site
    {
        internal Site(XElement element)
        {
            Applications = new ApplicationCollection(element);
        }

        public ApplicationCollection Applications { get; private set; }
    }

    public class ApplicationCollection
    {
        private readonly XElement _element;

        internal ApplicationCollection(XElement element)
        {
            _element = element;
        }

        public Application this[string path]
        {
            get
            {
                XElement app = ServerManager.Child(_element, "application", "path", path);
                return app == null ? null : new Application(app);
            }
        }

        /// <summary>
        /// As IIS does, the new application gets a root virtual directory "/" at physicalPath.
        /// </summary>
        public Application Add(string path, string physicalPath)
        {
            XElement app = new XElement("application", new XAttribute("path", path));
            _element.Add(app);
            Application application = new Application(app);
            application.VirtualDirectories.Add("/", physicalPath);
            return application;
        }
    }

    public class Application
    {
        internal Application(XElement element)
        {
            VirtualDirectories = new VirtualDirectoryCollection(element);
        }

        public VirtualDirectoryCollection VirtualDirectories { get; private set; }
    }

    public class VirtualDirectoryCollection
    {
        private readonly XElement _element;

        internal VirtualDirectoryCollection(XElement element)
        {
            _element = element;
        }

        public VirtualDirectory this[string path]
        {
            get
            {
                XElement dir = ServerManager.Child(_element, "virtualDirectory", "path", path);
                return dir == null ? null : new VirtualDirectory(dir);
            }
        }

        public VirtualDirectory Add(string path, string physicalPath)
        {
            XElement dir = new XElement("virtualDirectory", new XAttribute("path", path), new XAttribute("physicalPath", physicalPath));
            _element.Add(dir);
            return new VirtualDirectory(dir);
        }
    }

    public class VirtualDirectory
    {
        private readonly XElement _element;

        internal VirtualDirectory(XElement element)
        {
            _element = element;
        }

        public string PhysicalPath
        {
            get { return (string)_element.Attribute("physicalPath"); }
            set { _element.SetAttributeValue("physicalPath", value); }
        }
    }
}
