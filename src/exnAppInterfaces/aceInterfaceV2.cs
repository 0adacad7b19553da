/*
 * Adapts the host application framework for the aceExtraxion product, which runs in exnMonitor
 * mode against a SQL Server datastore. GetDsSpec builds the connection from tokens in the
 * interface parameter string. It also sets the UI flags and initializes the library in the
 * requested language. After each saved measurement, MsrmntSaved finds the affected work packages
 * in the alcPMWPsInterfaceToACE mapping table. It then sends each mapped item's current value to
 * the host as an "aceWPId=value" message.
 */
using System;
using exnLib;
using HostServices;
using System.Linq;
using ILVSLib;
using System.Windows.Forms;
using System.Data;

namespace exnAppInterfaces
{
    /// <summary>
    /// Integrated project UI with database, language, project and work-package editing hidden; the
    /// application name is fixed to aceExtraxion.
    /// </summary>
    public class aceInterfaceV2 : AppInterfaceBase
    {
        public override ProjectUISpec ProjectUISpec => ProjectUISpec.Integrated;
        public aceInterfaceV2()
        {
            ILStandardLIB.ilStandardLIB.ApplicationName = "aceExtraxion";
        }
        public aceInterfaceV2(string param) : base(param)
        {
            ILStandardLIB.ilStandardLIB.ApplicationName = "aceExtraxion";
        }
        public override void InitAppFlags()
        {
            AppSpec.Flags.HideDBOps = true;
            AppSpec.Flags.HideSelectLanguage = true;
            AppSpec.Flags.HideWPsEdit = true;
            AppSpec.Flags.HideWPsEditInselection = true;
            AppSpec.Flags.HideNewProject = true;
            AppSpec.Flags.HideOpenProject = true;
            AppSpec.Flags.HideEditProjectInfo = true;
            AppSpec.Flags.WBSHyperlinkAvailable = false;
        }
        public override bool CheckLicense()
        {
            Licensing.LicenseIntf licensing = new Licensing.LicenseIntf();

            // The application name is appended to the caller's parameters, so the license check
            // always runs for aceExtraxion whatever the host passed.
            if (!licensing.CheckLicense(Intfc.Param + ";ApplicationName=aceExtraxion"))
            {
                PassMessageToHost("Licensing problem");
                return false;
            }
            return base.CheckLicense();
        }
        public override DatastoreSpec GetDsSpec()
        {
            string param = Intfc.Param;
            DatastoreSpec dsSpec = new DatastoreSpec();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The development flag is set only when the process command line contains an exact
                // "alcdev" argument.
                if (Environment.GetCommandLineArgs().Contains("alcdev"))
                    ILVSLib.ilLIB.AppFlags.Development = true;
                dsSpec.AppMode = ApplicationMode.exnMonitor;
                dsSpec.ServerName = ilLIB.ReadToken("Data Source", param);
                dsSpec.DBName = ilLIB.ReadToken("Initial catalog", param);
                dsSpec.ServerUserId = ilLIB.ReadToken("User Id", param);
                dsSpec.ServerPassword = ilLIB.ReadToken("Password", param);
                // An empty User Id token selects NT authentication; any non-empty value, for
                // example "User Id=u1", selects user/password login.
                dsSpec.SQLServerAuthentication = dsSpec.ServerUserId != "" ?
                    ILVSLib.Datastores.SQLServerAuthenticationMode.UserPass :
                    ILVSLib.Datastores.SQLServerAuthenticationMode.NT;
                dsSpec.ServiceSpecificFlags = param;
                // Flags and application name are set again here because GetDsSpec may be the first
                // call that reaches this instance's configuration.
                InitAppFlags();
                ILStandardLIB.ilStandardLIB.ApplicationName = "aceExtraxion";
                // Library initialization uses the Lang token; an absent token is passed through as
                // the empty string.
                ilLIB.InitializeApplication(false, ilLIB.ReadToken("Lang", param));

            }
            finally
            {
                // The cursor is restored even if token parsing or initialization throws.
                Cursor.Current = Cursors.Default;
            }
            return dsSpec;
        }
        /// <summary>
        /// Pushes the latest stored values of the work packages touched by a saved measurement to
        /// the host, one message per mapped package.
        /// </summary>
        public override void MsrmntSaved(IMsrmntBase msrmnt)
        {
            if (msrmnt.WBSItemsAffected == null || msrmnt.WBSItemsAffected.Count == 0) return;
            WBSItems wp = new WBSItems();

            foreach (MsrmntWBSItem wbsItem in msrmnt.WBSItemsAffected)
            {
                // Both the current and the original identifier are collected so mapping rows keyed
                // on either one are found; Guid.Empty entries are skipped.
                if (wbsItem.Id != Guid.Empty) wp.WorkItems.Add(wbsItem.Id);
                if (wbsItem.OriginalId != Guid.Empty) wp.WorkItems.Add(wbsItem.OriginalId);
            }
            // Returns before any query when no non-empty identifier remains.
            if (wp.WorkItems.Count == 0) return;
            DataTable aceWBSs = msrmnt.Proj.Services.ProjectsHostServices.Datastore.CreateAndLoadDatatable("temp",
                $"Select * From alcPMWPsInterfaceToACE Where WPGID in ({msrmnt.Proj.Services.ProjectsHostServices.GetWorkItemsFilter(wp)})");
            DataTable values = msrmnt.Proj.Services.ProjectsHostServices.LoadWBSMsrmntValues(Guid.Empty, wp, null);
            foreach (DataRow aceWBS in aceWBSs.Rows)
            {
                // Measurement values are matched to each mapping row by the row's WPGID.
                DataRow[] filtered = values.Select($"Id = '{aceWBS["WPGID"]}'");
                string val = "0";
                // Only an exact single match is used; zero or several matches send "0", so a
                // mapped package with no stored value still reports "17=0" for aceWPId 17.
                if (filtered.Length == 1) val = ilLIB.Num2Calc(filtered[0]["Value"].ToString());
                AppSpec.ExnServiceSendMessage((uint)exnMessage.SendValueToProject, $"{aceWBS["aceWPId"]}={val}");
            }
        }

    }
}
