/*
 * Starts exn for a host: Main builds the adapter named on the command line, hands it the host
 * parameter string, and stops with 1 if InitApp or the licence check fails. RunLicensed then
 * initialises the services from the adapter's datastore spec and sets the flags. It runs either
 * the adapter's non-UI job or the project UI, then closes the adapter before terminating the
 * services.
 */
using System;
using exnAppInterfaces;
using exnLib;
using HostServices;
using ILVSLib;

namespace exn
{
    /// <summary>
    /// exn.exe &lt;adapter class&gt; "&lt;host parameters&gt;": starts exn for a host application
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: exn.exe <adapter class> \"<host parameters>\"");
                return 2;
            }
            // GetType with true throws for an unknown adapter name rather than giving null. Only
            // types in the exnAppInterfaces namespace of that assembly can be named, and args[1]
            // goes to their one-string constructor.
            AppInterfaceBase intfc = (AppInterfaceBase)Activator.CreateInstance(
                typeof(aceInterfaceV2).Assembly.GetType("exnAppInterfaces." + args[0], true), args[1]);
            // Because of the short-circuit, CheckLicense is never asked when InitApp fails.
            if (!intfc.InitApp(null) || !intfc.CheckLicense())
                return 1;
            return RunLicensed(intfc) ? 0 : 1;
        }

        /// <summary>
        /// What runs once the licence is checked: datastore, flags, the non-UI call or else the project UI
        /// </summary>
        public static bool RunLicensed(AppInterfaceBase intfc)
        {
            DatastoreSpec dsSpec = intfc.GetDsSpec();
            string msg = exnServices.Initialize(dsSpec, false);
            // On a failed initialisation neither CloseApp nor Terminate runs.
            if (msg != "")
            {
                Console.Error.WriteLine(msg);
                return false;
            }
            intfc.InitAppFlags();
            if (!intfc.NonUICall())
            {
                MainFrmOps.Proj = new ProjectDomain(dsSpec);
                intfc.HandleNotification(new HostAppNotificationMessage { Code = HostAppNotificationCode.InitializeAppUI });
                intfc.HandleNotification(new HostAppNotificationMessage { Code = HostAppNotificationCode.UIDone });
            }
            intfc.CloseApp(null);
            exnServices.Terminate(false);
            return true;
        }
    }
}
