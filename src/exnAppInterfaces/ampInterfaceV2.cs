/*
 * Adapts the host framework to four named amp variants, chosen by the ApplicationName token and
 * defaulting to ampExtraxion. The variant name is stored in the shared
 * ilStandardLIB.ApplicationName. It decides which UI operations are hidden, which datastore mode
 * and connection GetDsSpec builds, and which prefix marks the install id in the start and end log.
 * NonUICall serves two headless requests: importing a project into the ampSSExtraxion datastore
 * and returning a release date. InitApp checks the required tokens and the Hasp id before logging
 * the session start, and CloseApp logs its end.
 */
using System;
using exnLib;
using HostServices;
using ILVSLib;
using ILVSLib.Datastores;
using ampSASSHost;
using ampSSHost;
using System.Windows.Forms;
using Licensing;
using Activatar;

namespace exnAppInterfaces
{
    public class ampInterfaceV2 : AppInterfaceBase
    {
        public override ProjectUISpec ProjectUISpec => ProjectUISpec.ManageExport;

        /// <summary>
        /// True only for the ampSSExtraxion variant with a non-empty ProjectFname token; both
        /// properties re-read Intfc.Param on every access.
        /// </summary>
        private bool ImportingProject => ILStandardLIB.ilStandardLIB.ApplicationName == "ampSSExtraxion" && ilLIB.ReadToken("ProjectFname", Intfc.Param) != "";
        /// <summary>
        /// Only the exact token value "1" requests the release date.
        /// </summary>
        private bool GetReleaseDate => ilLIB.ReadToken("GetReleaseDate", Intfc.Param) == "1";
        public ampInterfaceV2()
        {
            ILStandardLIB.ilStandardLIB.ApplicationName = "ampExtraxion";
        }
        /// <summary>
        /// The variant comes from the ApplicationName token, so every later name comparison depends
        /// on what the host passed here.
        /// </summary>
        public ampInterfaceV2(string param) : base(param)
        {
            ILStandardLIB.ilStandardLIB.ApplicationName = GetProductTitle(param);
        }
        public override void InitAppFlags()
        {
            // Database operations stay visible only for ampSAExtraxion, and project operations
            // only for ampSAExtraxion and ampSASSExtraxion. With ampSSExtraxion, for example, all
            // of these flags are true.
            AppSpec.Flags.HideDBOps = ILStandardLIB.ilStandardLIB.ApplicationName != "ampSAExtraxion";
            bool hideProjOps = ILStandardLIB.ilStandardLIB.ApplicationName != "ampSAExtraxion" &&
                ILStandardLIB.ilStandardLIB.ApplicationName != "ampSASSExtraxion";
            AppSpec.Flags.HideNewProject = hideProjOps;
            AppSpec.Flags.HideOpenProject = hideProjOps;
            AppSpec.Flags.HideEditProjectInfo = hideProjOps;
            AppSpec.Flags.HideMeasurementFactor = true;
            AppSpec.Flags.WBSHyperlinkAvailable = false;
        }
        public override bool CheckLicense()
        {
            LicenseIntf licensing = new LicenseIntf();

            if (!licensing.CheckLicense(Intfc.Param))
            {
                PassMessageToHost("Licensing problem");
                return false;
            }
            return base.CheckLicense();
        }
        /// <summary>
        /// Each known variant sets its own AppMode. Any other name leaves AppMode at its default
        /// and only sets ServiceSpecificFlags.
        /// </summary>
        public override DatastoreSpec GetDsSpec()
        {
            string param = Intfc.Param;
            DatastoreSpec dsSpec = new DatastoreSpec();
            if (ILStandardLIB.ilStandardLIB.ApplicationName == "ampExtraxion")
            {
                dsSpec.AppMode = ApplicationMode.SingleUser;
                dsSpec.ProjectsDBPassword = "PROJECTS_DB_PASSWORD";
                // Single-user mode works on the project file named by the ProjectFname token.
                dsSpec.Filename = ilLIB.ReadToken("ProjectFname", param);
            }
            else if (ILStandardLIB.ilStandardLIB.ApplicationName == "ampSSExtraxion")
            {
                dsSpec.AppMode = ApplicationMode.SingleUserSServer;
                PrepareSSOperation(param, dsSpec);
                // The database name filled in by PrepareSSOperation is also given to the static
                // users and library host services, so this assignment must follow that call.
                ampSSApplicationManagementHostServices.UsersDBName = dsSpec.DBName;
                ampSSLibHostServices.LibDBName = dsSpec.DBName;
            }
            else if (ILStandardLIB.ilStandardLIB.ApplicationName == "ampSAExtraxion")
            {
                dsSpec.AppMode = ApplicationMode.exn;
            }
            else if (ILStandardLIB.ilStandardLIB.ApplicationName == "ampSASSExtraxion")
            {
                dsSpec.AppMode = ApplicationMode.SingleUserSServerConcurrent;
                PrepareSSOperation(param, dsSpec);
                ampSASSApplicationManagementHostServices.UsersDBName = dsSpec.DBName;
                ampSASSLibHostServices.LibDBName = dsSpec.DBName;
                // A non-numeric or empty MaximumNumberOfUsers token makes Convert.ToInt32 throw a
                // FormatException before dsSpec is returned.
                LicenseController.LicCtrl.PrdctInfo.SetConcurrentUsersNo(Convert.ToInt32(ilLIB.ReadToken("MaximumNumberOfUsers", param)));
            }
            // WriteToken returns a new string, so EmbeddedInAMP=1 is added only to the flags copy
            // while Intfc.Param keeps its original value.
            param = ilLIB.WriteToken("EmbeddedInAMP", param, "1");
            dsSpec.ServiceSpecificFlags = param;
            return dsSpec;
        }
        public override bool NonUICall()
        {
            // Import is checked before the release-date request; false is returned when neither
            // applies.
            if (ImportingProject)
            {
                // ImportingProject requires ampSSExtraxion, so GetDsSpec here always takes the
                // SingleUserSServer branch.
                ImportProject(GetDsSpec());
                return true;
            }
            if (GetReleaseDate)
            {
                NonUIReturn("ReleaseDate=yyyymmdd");
                return true;
            }
            return false;
        }
        public override bool InitApp(object prm)
        {
            // A headless import skips parameter validation and the start-of-session log.
            if (ImportingProject)
                return true;
            if (ILStandardLIB.ilStandardLIB.ApplicationName == "ampExtraxion")
            {
                string[] reqPrm = { "ProjectFName", "UserId" };
                string notFnd = "";
                // Missing tokens are joined with commas, so when both are absent the message reads
                // "(ProjectFName,UserId)".
                foreach (string rp in reqPrm)
                    if (ilLIB.ReadToken(rp, Intfc.Param) == "")
                        notFnd += notFnd == "" ? rp : "," + rp;
                if (notFnd != "")
                {
                    PassMessageToHost($"Parameter(s) not found ({notFnd}) (SNH)");
                    return false;
                }
            }
            // An empty id, or the value "-1", rejects startup; the message goes both to the host
            // and to a message box.
            if (HaspId() == "" || HaspId() == "-1")
            {
                string errMsg = "HaspId is not valid-1";
                PassMessageToHost(errMsg);
                MessageBox.Show(errMsg);
                return false;
            }
            else
            {
                // "I" opens the session in the license log; CloseApp writes the matching "O" with
                // the same instance id.
                ampLicensing.StoreLog("I", GetInstId(), false);
            }
            return true;
        }
        public override void CloseApp(object prm)
        {
            ampLicensing.StoreLog("O", GetInstId(), false);
        }
        private string GetInstId()
        {
            // The raw id gets a variant prefix. For Hasp id 123 under ampSASSExtraxion the result
            // is "SASS_123"; ampExtraxion and unknown names keep "123".
            string res = HaspId();
            if (ILStandardLIB.ilStandardLIB.ApplicationName == "ampSSExtraxion")
                res = "SS_" + res;
            else if (ILStandardLIB.ilStandardLIB.ApplicationName == "ampSAExtraxion")
                res = "SA_" + res;
            else if (ILStandardLIB.ilStandardLIB.ApplicationName == "ampSASSExtraxion")
                res = "SASS_" + res;
            return res;
        }
        private string HaspId()
        {
            string res = ilLIB.ReadToken("HaspId", Intfc.Param);
            // ProductSerialNumber is used only when the HaspId token is empty.
            if (res == "") res = ilLIB.ReadToken("ProductSerialNumber", Intfc.Param);
            return res;
        }
        private string GetProductTitle(string param)
        {
            string res = ilLIB.ReadToken("ApplicationName", param);
            if (res == "") res = "ampExtraxion";
            return res;
        }
        private void PrepareSSOperation(string param, DatastoreSpec dsSpec)
        {
            dsSpec.ServerName = ilLIB.ReadToken("Data Source", param);
            dsSpec.DBName = ilLIB.ReadToken("Initial catalog", param);
            dsSpec.ServerUserId = ilLIB.ReadToken("User Id", param);
            dsSpec.ServerPassword = ilLIB.ReadToken("Password", param);
            // An empty User Id selects NT authentication; otherwise user and password are used.
            dsSpec.SQLServerAuthentication = dsSpec.ServerUserId != "" ?
                ILVSLib.Datastores.SQLServerAuthenticationMode.UserPass :
                ILVSLib.Datastores.SQLServerAuthenticationMode.NT;
        }
        private void ImportProject(DatastoreSpec dsSpec)
        {
            // Services are initialized only when not already running, and only a run started here
            // is terminated in the finally block.
            bool needsInit = !CommonInfo.exnServicesInitialized;
            if (needsInit)
            {
                string msg = exnServices.Initialize(dsSpec, true);
                if (msg != "")
                    ilLIB.MessageException(msg);
            }
            try
            {
                ampSSProjectsHostServices ps = new ampSSProjectsHostServices(dsSpec);
                // The import passes Guid.Empty together with the ProjId and ProjectFname tokens
                // from the current parameters.
                ps.ImportProject(Guid.Empty, ilLIB.ReadToken("ProjId", Intfc.Param), ilLIB.ReadToken("ProjectFname", Intfc.Param));
            }
            finally
            {
                if (needsInit)
                    exnServices.Terminate(true);
                // NonUIReturn is sent after the import, failed or not, to tell the host the non-UI call is done.
                AppSpec.ExnServiceSendMessage((uint)exnMessage.NonUIReturn, null);
            }
        }
    }
}
