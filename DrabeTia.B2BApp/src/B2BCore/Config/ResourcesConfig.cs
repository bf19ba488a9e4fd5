/*
 * Holds product settings read from an XML resources file in one lazily created, process-wide
 * instance. Current creates that instance with all properties null, and Init must then be called
 * with a file path before the properties hold values.
 */
using System;
using System.Xml.Linq;

namespace DrabeTia.B2BApp.B2BCore.Config
{
    internal class ResourcesConfig
    {

        private static readonly object _lock = new object();
        /// <summary>
        /// volatile makes the assignment in Current visible to threads that read _instance outside
        /// the lock.
        /// </summary>
        private static volatile ResourcesConfig _instance = null;

        public string ProductTypeName { get; private set; }
        public string IsPreRelease { get; private set; }
        public string Version { get; private set; }
        public string PublicVersion { get; private set; }
        public string OpenWebTradeConsole { get; private set; }
        
        public static ResourcesConfig Current
        {
            get
            {
                // The outer test skips the lock once the instance exists. The inner test stops two
                // threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ResourcesConfig();
                        }
                    }
                }

                return _instance;
            }
        }

        private ResourcesConfig()
        {
            
        }

        public void Init(string resourcesFilePath)
        {
            // Load throws on a missing or malformed file, and nothing here catches it, so the
            // exception reaches Init's caller.
            XElement xmlDocument = XElement.Load(resourcesFilePath);
            if (xmlDocument == null) return;

            // Each setting is a direct child of the root element, and a missing element sets its
            // property to null. All values stay strings, so IsPreRelease is not parsed to a bool.
            // Calling Init again overwrites every property.
            ProductTypeName = xmlDocument.Element("ProductTypeName")?.Value;
            IsPreRelease = xmlDocument.Element("IsPreRelease")?.Value;
            Version = xmlDocument.Element("Version")?.Value;
            PublicVersion = xmlDocument.Element("PublicVersion")?.Value;
            OpenWebTradeConsole = xmlDocument.Element("OpenWebTradeConsole")?.Value;
            
        }
    }
}
