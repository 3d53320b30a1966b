using System;
using System.Configuration;
using System.Data.Entity;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Transactions;
using RestSharp;
using Services;
using Veldedor.Data.Context;
using Veldedor.Data.Helper;
using Xunit;

// The tests share process-wide settings (appSettings, |DataDirectory|): they run one at a time.
[assembly: Xunit.v3.Parallelization(Mode = Xunit.Sdk.ParallelMode.None)]

namespace Veldedor.Tests
{
    /// <summary>Starts the stand-in services of stubs/Services on a free port of 127.0.0.1.</summary>
    public static class TestServices
    {
        /// <summary>Under qemu a first EF6 save can outlast TransactionScope's one-minute default.</summary>
        [ModuleInitializer]
        internal static void SlowMachines()
        {
            TransactionManager.DefaultTimeout = TransactionManager.MaximumTimeout;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static ServiceHost Start(string dataFolder = null)
        {
            return Answering(new ServiceHost(FreePort(), dataFolder ?? Path.GetTempPath()));
        }

        /// <summary>
        /// Asks the stand-in once, untimed: under qemu a process's first HTTP exchange outlasts the program's
        /// ten-second connection check, whichever test comes first.
        /// </summary>
        private static ServiceHost Answering(ServiceHost host)
        {
            new RestClient(host.BaseUrl).Execute(new RestRequest("test", Method.POST));
            return host;
        }

        /// <summary>
        /// A temp copy of the shipped data (stubs/Services/data) in the folder, |DataDirectory| pointed at it with a
        /// fresh database, and the update stand-in on it with the key (WebServiceUrl). SQLite: x64 only.
        /// </summary>
        public static ServiceHost StartWithDatabase(string folder, string key)
        {
            Assert.SkipUnless(RuntimeInformation.ProcessArchitecture == Architecture.X64, "SQLite interop is x64 only: run under qemu");
            var shipped = Path.Combine(AppContext.BaseDirectory, "UpdateData");
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(folder, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            DataBaseHelper.Initialize(new CreateDatabaseIfNotExists<DatabaseContext>());
            var host = Answering(new ServiceHost(FreePort(), folder, key));
            ConfigurationManager.AppSettings["WebServiceUrl"] = host.BaseUrl;
            return host;
        }
    }
}
