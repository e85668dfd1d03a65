using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PCXDataLayer;

namespace PCXLibrary
{
    /// <summary>
    /// A polygon service: its name, description and the endpoint with the polygons
    /// </summary>
    public class Service
    {
        public string srvName { get; set; }
        public string srvDescription { get; set; }
        public string srvEndpoint { get; set; }
    }

    /// <summary>
    /// The polygon services of the services file (Addition\Services.xml):
    /// &lt;Services&gt;&lt;Service&gt;&lt;srvName/&gt;&lt;srvDescription/&gt;&lt;srvEndpoint/&gt;&lt;/Service&gt;&lt;/Services&gt;
    /// </summary>
    public class ListOfServices
    {
        private readonly List<Service> Services = new List<Service>();

        public ListOfServices(InfraProcessing pcxDL)
        {
            // Parse throws on empty or malformed text. The root's own name is never checked; only
            // its direct "Service" children are read.
            XElement root = XElement.Parse(pcxDL.getServices());
            foreach (XElement srv in root.Elements("Service"))
            {
                Service service = new Service();
                // A missing child element casts to null instead of throwing, so any of the three
                // fields may be null.
                service.srvName = (string)srv.Element("srvName");
                service.srvDescription = (string)srv.Element("srvDescription");
                service.srvEndpoint = (string)srv.Element("srvEndpoint");
                Services.Add(service);
            }
        }

        public List<string> ServiceNames()
        {
            return (from Service srv in Services select srv.srvName).ToList();
        }

        /// <returns>null when there is no service with this name</returns>
        public Service GetService(string name)
        {
            // Names compare case-sensitively. If a name appears twice, the first one in file order
            // is returned.
            return Services.FirstOrDefault(srv => srv.srvName == name);
        }
    }
}
