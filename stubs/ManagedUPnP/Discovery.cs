// Stand-in for the ManagedUPnP library, which no registry serves here: a small UPnP control point
// with only the members that AtHome Serveur calls. It searches devices over SSDP (M-SEARCH),
// reads their descriptions over HTTP and calls their services with SOAP.
// The SSDP address is 239.255.255.250:1900; the environment variable SSDP_ADDRESS (host:port)
// points it at another one, such as this machine's loopback for runs and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ManagedUPnP
{
    [Flags]
    public enum AddressFamilyFlags
    {
        IPv4 = 1,
        IPv6 = 2
    }

    public class Devices : List<Device>
    {
    }

    public static class Discovery
    {
        public delegate void DevicesFoundDelegate(Devices devices, bool searchCompleted);

        /// <summary>
        /// addressFamilyFlags and resolveNetworkInterfaces have no effect in this stub, which
        /// searches only in the family of the SSDP endpoint; in the library the flags choose which
        /// address families are searched.
        /// </summary>
        public static void FindDevicesAsync(string searchURI, int timeout, int maxDevices, DevicesFoundDelegate devicesFound,
            AddressFamilyFlags addressFamilyFlags, bool resolveNetworkInterfaces)
        {
            new Thread(() =>
            {
                Devices devices = null;
                try
                {
                    devices = Search(searchURI, timeout, maxDevices);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                devicesFound(devices ?? new Devices(), devices != null);
            }) { IsBackground = true }.Start();
        }

        internal static IPEndPoint SsdpEndPoint()
        {
            string address = Environment.GetEnvironmentVariable("SSDP_ADDRESS");
            if (string.IsNullOrEmpty(address))
            {
                address = "239.255.255.250:1900";
            }
            int separator = address.LastIndexOf(':');
            return new IPEndPoint(IPAddress.Parse(address.Substring(0, separator)), int.Parse(address.Substring(separator + 1)));
        }

        /// <summary>
        /// Sends an M-SEARCH, collects the LOCATION of each answer until the timeout
        /// and reads each device's description
        /// </summary>
        internal static Devices Search(string searchURI, int timeout, int maxDevices)
        {
            IPEndPoint ssdp = SsdpEndPoint();
            string target = string.IsNullOrEmpty(searchURI) ? "ssdp:all" : searchURI;
            string request = "M-SEARCH * HTTP/1.1\r\nHOST: " + ssdp + "\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\nST: " + target + "\r\n\r\n";
            List<string> locations = new List<string>();

            using (UdpClient udp = new UdpClient(ssdp.AddressFamily))
            {
                byte[] data = Encoding.ASCII.GetBytes(request);
                udp.Send(data, data.Length, ssdp);
                DateTime end = DateTime.Now.AddMilliseconds(timeout);
                while (DateTime.Now < end && locations.Count < maxDevices)
                {
                    udp.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                    IPEndPoint from = null;
                    string answer;
                    try
                    {
                        answer = Encoding.ASCII.GetString(udp.Receive(ref from));
                    }
                    catch (SocketException e)
                    {
                        if (e.SocketErrorCode == SocketError.TimedOut) break;
                        if (e.SocketErrorCode == SocketError.ConnectionReset) continue;
                        throw;
                    }
                    string location = Header(answer, "LOCATION");
                    if (location != null && !locations.Contains(location))
                    {
                        locations.Add(location);
                    }
                }
            }

            Devices devices = new Devices();
            foreach (string location in locations)
            {
                try
                {
                    devices.Add(Device.Load(location));
                }
                catch (Exception e)
                {
                    Console.WriteLine("Description of " + location + " unreadable: " + e.Message);
                }
            }
            return devices;
        }

        private static string Header(string message, string name)
        {
            foreach (string line in message.Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                int separator = line.IndexOf(':');
                if (separator > 0 && line.Substring(0, separator).Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(separator + 1).Trim();
                }
            }
            return null;
        }

        internal static HttpWebRequest Request(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = null;
            request.Timeout = 5000;
            request.ServicePoint.Expect100Continue = false;
            return request;
        }

        internal static XDocument Read(WebResponse response)
        {
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return XDocument.Parse(reader.ReadToEnd());
            }
        }
    }

    public class Device
    {
        public string FriendlyName { get; private set; }
        public string UniqueDeviceName { get; private set; }
        public string Type { get; private set; }
        public string DocumentURL { get; private set; }
        public IPAddress[] RootHostAddresses { get; private set; }
        internal List<Service> Services { get; private set; }

        internal static Device Load(string location)
        {
            XDocument description = Discovery.Read(Discovery.Request(location).GetResponse());
            XNamespace ns = description.Root.Name.Namespace;
            XElement node = description.Root.Element(ns + "device");
            string urlBase = (string)description.Root.Element(ns + "URLBase");
            Uri baseUri = new Uri(string.IsNullOrEmpty(urlBase) ? location : urlBase);

            Device device = new Device();
            device.FriendlyName = (string)node.Element(ns + "friendlyName");
            device.UniqueDeviceName = (string)node.Element(ns + "UDN");
            device.Type = (string)node.Element(ns + "deviceType");
            device.DocumentURL = location;
            Uri uri = new Uri(location);
            device.RootHostAddresses = uri.HostNameType == UriHostNameType.Dns ? Dns.GetHostAddresses(uri.Host) : new[] { IPAddress.Parse(uri.Host.Trim('[', ']')) };
            device.Services = node.Descendants(ns + "service").Select(s => new Service(device,
                (string)s.Element(ns + "serviceId"),
                (string)s.Element(ns + "serviceType"),
                new Uri(baseUri, (string)s.Element(ns + "SCPDURL")),
                new Uri(baseUri, (string)s.Element(ns + "controlURL")))).ToList();
            return device;
        }
    }

    public class Service
    {
        private Uri scpdUrl;
        private Uri controlUrl;
        private XDocument scpd;

        public string Id { get; private set; }
        public string ServiceTypeIdentifier { get; private set; }
        public Device Device { get; private set; }

        /// <summary>
        /// Name of the device and kind of service, such as "Living room TV - AVTransport"
        /// </summary>
        public string Name
        {
            get
            {
                string[] parts = ServiceTypeIdentifier.Split(':');
                return Device.FriendlyName + " - " + (parts.Length >= 2 ? parts[parts.Length - 2] : ServiceTypeIdentifier);
            }
        }

        internal Service(Device device, string id, string type, Uri scpdUrl, Uri controlUrl)
        {
            Device = device;
            Id = id;
            ServiceTypeIdentifier = type;
            this.scpdUrl = scpdUrl;
            this.controlUrl = controlUrl;
        }

        /// <summary>
        /// Calls the action with its in arguments in the order of the service description,
        /// returns its out arguments in that order
        /// </summary>
        public object[] InvokeAction(string actionName, object[] inArgs)
        {
            if (scpd == null)
            {
                scpd = Discovery.Read(Discovery.Request(scpdUrl.AbsoluteUri).GetResponse());
            }
            XNamespace ns = scpd.Root.Name.Namespace;
            XElement action = scpd.Root.Descendants(ns + "action").FirstOrDefault(a => (string)a.Element(ns + "name") == actionName);
            if (action == null)
            {
                throw new InvalidOperationException("No action " + actionName + " in " + ServiceTypeIdentifier);
            }
            var arguments = action.Descendants(ns + "argument").Select(a => new { Name = (string)a.Element(ns + "name"), Out = (string)a.Element(ns + "direction") == "out" }).ToList();
            string[] inNames = arguments.Where(a => !a.Out).Select(a => a.Name).ToArray();
            if ((inArgs ?? new object[0]).Length != inNames.Length)
            {
                throw new ArgumentException(actionName + " takes " + inNames.Length + " arguments");
            }

            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace u = ServiceTypeIdentifier;
            XDocument envelope = new XDocument(new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", soap),
                new XAttribute(soap + "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/"),
                new XElement(soap + "Body", new XElement(u + actionName, new XAttribute(XNamespace.Xmlns + "u", u),
                    inNames.Select((name, i) => new XElement(name, Convert.ToString(inArgs[i])))))));

            HttpWebRequest request = Discovery.Request(controlUrl.AbsoluteUri);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=\"utf-8\"";
            request.Headers.Add("SOAPACTION", "\"" + ServiceTypeIdentifier + "#" + actionName + "\"");
            byte[] body = Encoding.UTF8.GetBytes(envelope.Declaration + envelope.ToString(SaveOptions.DisableFormatting));
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            XDocument answer;
            try
            {
                answer = Discovery.Read(request.GetResponse());
            }
            catch (WebException e)
            {
                throw new InvalidOperationException(actionName + " failed: " + e.Message, e);
            }
            XElement result = answer.Descendants(soap + "Body").Elements().First();
            return arguments.Where(a => a.Out)
                .Select(a => (object)(string)result.Elements().FirstOrDefault(x => x.Name.LocalName == a.Name)).ToArray();
        }
    }

    public class DeviceAddedEventArgs : EventArgs
    {
        public Device Device { get; private set; }

        public DeviceAddedEventArgs(Device device)
        {
            Device = device;
        }
    }

    public class ServiceAddedEventArgs : EventArgs
    {
        public Service Service { get; private set; }

        public ServiceAddedEventArgs(Service service)
        {
            Service = service;
        }
    }

    public class SearchCompleteEventArgs : EventArgs
    {
    }

    public delegate void DeviceAddedEventHandler(object sender, DeviceAddedEventArgs a);
    public delegate void ServiceAddedEventHandler(object sender, ServiceAddedEventArgs a);
    public delegate void SearchCompleteEventHandler(object sender, SearchCompleteEventArgs a);
}

namespace ManagedUPnP.Components
{
    /// <summary>
    /// Searches devices in the background once Active is set; once it is unset, no more devices are told
    /// </summary>
    public class UPnPDiscovery
    {
        private bool active;

        public string SearchURI { get; set; }

        public event EventHandler SearchStarted;
        public event DeviceAddedEventHandler DeviceAdded;
        public event ServiceAddedEventHandler ServiceAdded;
        public event SearchCompleteEventHandler SearchComplete;
        public event EventHandler SearchFailed;
        public event EventHandler SearchEnded;

        public bool Active
        {
            get { return active; }
            set
            {
                if (value && !active)
                {
                    new Thread(Search) { IsBackground = true }.Start();
                }
                active = value;
            }
        }

        private void Search()
        {
            SearchStarted?.Invoke(this, EventArgs.Empty);
            try
            {
                Devices devices = Discovery.Search(SearchURI, 2000, int.MaxValue);
                foreach (Device device in devices.TakeWhile(d => active))
                {
                    DeviceAdded?.Invoke(this, new DeviceAddedEventArgs(device));
                    foreach (Service service in device.Services)
                    {
                        ServiceAdded?.Invoke(this, new ServiceAddedEventArgs(service));
                    }
                }
                SearchComplete?.Invoke(this, new SearchCompleteEventArgs());
            }
            catch (SocketException)
            {
                SearchFailed?.Invoke(this, EventArgs.Empty);
            }
            active = false;
            SearchEnded?.Invoke(this, EventArgs.Empty);
        }
    }
}
