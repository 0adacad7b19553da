/*
 * Connects the host to the Constraxion application with a windowed project UI. It checks the
 * license, hides database and project management commands, and builds a datastore spec from the
 * semicolon-separated tokens in Intfc.Param, adding RunFromCxn=1 to the flags. When the host
 * reports that the UI is done, it sends the open project's return flag back to the host.
 */
using System;
using HostServices;
using exnLib;
using ILVSLib;
using ILVSLib.Datastores;
using Licensing;
using Activatar;
using System.Security;
using ILStandardLIB;

namespace exnAppInterfaces
{
    public class cxnInterfaceV2 : AppInterfaceBase
    {
        public override ProjectUISpec ProjectUISpec
        {
            get
            {
                return exnLib.ProjectUISpec.Window;
            }
        }

        public cxnInterfaceV2()
        {
            ilStandardLIB.ApplicationName = "Constraxion";
        }

        public cxnInterfaceV2(string param)
            : base(param)
        {
            ilStandardLIB.ApplicationName = "Constraxion";
        }
        
        public override void InitAppFlags()
        {
            AppSpec.Flags.HideDBOps = true;
            AppSpec.Flags.HideNewProject = true;
            AppSpec.Flags.HideOpenProject = true;
            AppSpec.Flags.HideEditProjectInfo = true;
        }
   
        public override bool CheckLicense()
        {
            LicenseIntf intf = new LicenseIntf();
            // A failed license check is reported to the host and returns false without running the
            // base check.
            if (!intf.CheckLicense(Intfc.Param + String.Format(";ApplicationName={0}", "Constraxion")))
            {
                base.PassMessageToHost("Licensing problem");
                return false;
            }
            return base.CheckLicense();
        }

        public override DatastoreSpec GetDsSpec()
        {
            string prm = Intfc.Param;

            DatastoreSpec dsSpec = new DatastoreSpec();
            dsSpec.AppMode = ApplicationMode.Cxn;
            dsSpec.ServerName = ilLIB.ReadToken("Data Source", prm, ";");
            dsSpec.DBName = ilLIB.ReadToken("Initial catalog", prm, ";");
            dsSpec.ServerUserId = ilLIB.ReadToken("User Id", prm, ";");
            dsSpec.ServerPassword = ilLIB.ReadToken("Password", prm, ";");
            // An empty User Id selects Windows authentication; any other value uses the given user
            // name and password.
            dsSpec.SQLServerAuthentication = (dsSpec.ServerUserId != "") ? SQLServerAuthenticationMode.UsernameAndPassword : SQLServerAuthenticationMode.WindowsAuthentication;

            // The token is written into the local copy of the parameters, so services reading the
            // flags see RunFromCxn=1 while Intfc.Param itself is not reassigned.
            prm = ilLIB.WriteToken("RunFromCxn", prm, "1", ";");
            dsSpec.ServiceSpecificFlags = prm;
            return dsSpec;
        }


        public override bool HandleNotification(ILVSLib.INotificationMessage message)
        {
            if (message is ILVSLib.HostAppNotificationMessage)
            {
                ILVSLib.HostAppNotificationMessage realMessage = message as ILVSLib.HostAppNotificationMessage;
                switch (realMessage.Code)
                {
                    case ILVSLib.HostAppNotificationCode.InitializeAppUI:
                        break;
                    case ILVSLib.HostAppNotificationCode.UIDone:
                         // With no open project an empty string is passed, so the host gets a
                         // reply on UIDone in either case.
                         PassMessageToHost(MainFrmOps.Proj != null ? MainFrmOps.Proj.Services.ProjectsHostServices.ReturnFlagToHost() : "");
                        break;

                }
            }
            // Every message, handled above or not, still goes on to the base handler.
            return base.HandleNotification(message);
        }
    }

}
