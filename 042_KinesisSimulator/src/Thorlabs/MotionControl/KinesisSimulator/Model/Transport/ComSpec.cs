/*
 * Holds a host and port parsed from a "host:port" string and resolves them to an IPEndPoint. A
 * literal address is used directly; otherwise the first IPv4 result of a DNS lookup is taken.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using System;
using System.Linq;
using System.Net;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    internal class ComSpec
    {
        public ComSpec(string host, uint portNo)
        {
            Host = host;
            PortNo = portNo;
        }

        public uint PortNo { get; }
        public string Host { get; }

        public IPEndPoint GetIPEndPoint()
        {
            IPAddress a = null;
            // A literal IPv4 or IPv6 address is used as it stands, with no lookup.
            if (IPAddress.TryParse(Host, out a))
            {
                // PortNo is cast to int for IPEndPoint, which throws ArgumentOutOfRangeException
                // for values above 65535.
                return new IPEndPoint(a, (int)PortNo);
            }
            else
            {
                IPAddress[] alist = null;
                try
                {
                    alist = System.Net.Dns.GetHostAddresses(Host);
                }
                catch (Exception e)
                {
                    // A lookup failure is rethrown as ArgumentException, with the original as the
                    // inner exception.
                    throw new ArgumentException("No IP address found for supplied host name {0}", Host, e);
                }
                if (alist != null && alist.Any())
                {
                    // IPv6 results are skipped, so a name with only IPv6 addresses falls through
                    // to the exception below.
                    var firstV4 = alist.Where(ipa => ipa.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                    if (firstV4.Any())
                    {
                        return new IPEndPoint(firstV4.First(), (int)PortNo);
                    }
                }
            }
            throw new ArgumentException("No IP V4 address found for supplied host name {0}", Host);
        }

        public static bool TryParse(string comspec, out ComSpec value)
        {
            value = null;
            // Split runs before the try, so a null string throws instead of returning false.
            var parts = comspec.Split(':');
            try
            {
                // Only the first two parts are read: "dev:80:x" gives host dev and port 80, while
                // "::1:80" gives an empty second part whose parse fails, so false. A missing or
                // non-numeric port is caught below and returns false.
                var host = parts[0];
                var port = uint.Parse(parts[1]);


                // Port 0 or an empty host is rejected.
                if (port > 0 && host != string.Empty)
                {
                    value = new ComSpec(host, port);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception) { value = null;  return false; }
        }
    }
}
