// Stand-in for the licence server; the real one is not here. It hosts the two operations of the licence
// service that the plug-in calls, over WCF on this machine: it always refuses (isExecutable answers
// false), accepts every seat release (killLicenseUsage), and prints each call.
using System;
using System.ServiceModel;
using System.Threading;

namespace LicenseServer
{
    [ServiceContract(Name = "ICyveLio", Namespace = "http://tempuri.org/")]
    public interface ICyveLio
    {
        [OperationContract(Action = "http://tempuri.org/ICyveLio/killLicenseUsage", ReplyAction = "http://tempuri.org/ICyveLio/killLicenseUsageResponse")]
        void killLicenseUsage(string _toolID, string _toolName, string _acadVersion, string _machineID, string _key);

        [OperationContract(Action = "http://tempuri.org/ICyveLio/isExecutable", ReplyAction = "http://tempuri.org/ICyveLio/isExecutableResponse")]
        bool isExecutable(string _machineId, string _name, string _domain, string _os, string _key);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RefusingLicenseService : ICyveLio
    {
        public void killLicenseUsage(string _toolID, string _toolName, string _acadVersion, string _machineID, string _key)
        {
            Console.WriteLine("[Licence server] killLicenseUsage({0}, {1}, {2}, {3}): seat released", _toolID, _toolName, _acadVersion, _machineID);
        }

        public bool isExecutable(string _machineId, string _name, string _domain, string _os, string _key)
        {
            Console.WriteLine("[Licence server] isExecutable({0}, {1}): refused", _machineId, _name);
            return false;
        }
    }

    public static class Program
    {
        public const string DefaultAddress = "http://localhost:8733/CyveLio/";

        public static ServiceHost Start(string address)
        {
            ServiceHost host = new ServiceHost(new RefusingLicenseService(), new Uri(address));
            host.AddServiceEndpoint(typeof(ICyveLio), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        /// <summary>Serves at the address given, else at the default one, until the process is stopped.</summary>
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : DefaultAddress;
            using (Start(address))
            {
                Console.WriteLine("[Licence server] stand-in listening at " + address);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
