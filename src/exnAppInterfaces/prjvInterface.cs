/*
 * Connects the host to the prjv application with the ProjectVision UI and sends measurement
 * results back to it. License checking, flags and the datastore spec come from the
 * semicolon-separated tokens in Intfc.Param. After a measurement is saved, MsrmntSaved maps each
 * affected work item to a cost code through a table lookup and sends one costcode=value message
 * per mapped item.
 */
using System;
using System.Linq;
using HostServices;
using exnLib;
using ILVSLib;
using ILVSLib.Datastores;
using Licensing;
using ILStandardLIB;
using System.Security;
using System.Data;

namespace exnAppInterfaces
{
    [SecuritySafeCritical]
    public class prjvInterface : AppInterfaceBase
    {
        public override ProjectUISpec ProjectUISpec
        {
            get
            {
                return exnLib.ProjectUISpec.ProjectVision;
            }
        }

        public prjvInterface()
        {
            ilStandardLIB.ApplicationName = "prjvExtraxion";
        }

        public prjvInterface(string param)
            : base(param)
        {
            ilStandardLIB.ApplicationName = "prjvExtraxion";
        }
        
        public override void InitAppFlags()
        {
            AppSpec.Flags.HideDBOps = true;
            AppSpec.Flags.HideNewProject = true;
            AppSpec.Flags.HideOpenProject = true;
            AppSpec.Flags.HideEditProjectInfo = true;

            AppSpec.Flags.HideWPsEdit = true;
            // Work package editing is hidden both in general and within a selection, and WBS
            // hyperlinks are turned off.
            AppSpec.Flags.HideWPsEditInselection = true;

            AppSpec.Flags.WBSHyperlinkAvailable = false;
        }
   
        public override bool CheckLicense()
        {
            LicenseIntf intf = new LicenseIntf();
            // The license is checked under the prjvExtraxion name; a failure is reported to the
            // host and returns false.
            if (!intf.CheckLicense(Intfc.Param + String.Format(";ApplicationName={0}", "prjvExtraxion")))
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
            dsSpec.AppMode = ApplicationMode.PV; 
            dsSpec.ServerName = ilLIB.ReadToken("Data Source", prm, ";");
            dsSpec.DBName = ilLIB.ReadToken("Initial catalog", prm, ";");
            dsSpec.ServerUserId = ilLIB.ReadToken("User Id", prm, ";");
            dsSpec.ServerPassword = ilLIB.ReadToken("Password", prm, ";");
            // An empty User Id means Windows authentication; otherwise user name and password are
            // used.
            dsSpec.SQLServerAuthentication = (dsSpec.ServerUserId != "") ? SQLServerAuthenticationMode.UsernameAndPassword : SQLServerAuthenticationMode.WindowsAuthentication;

            dsSpec.ServiceSpecificFlags = prm;
            return dsSpec;
        }

        public override void MsrmntSaved(IMsrmntBase msrmnt)
        {
            // Nothing is sent when no WBS items were affected.
            if (msrmnt.WBSItemsAffected == null || msrmnt.WBSItemsAffected.Count == 0)
                return;
            WBSItems workItems = new WBSItems();
            foreach (var item in msrmnt.WBSItemsAffected)
            {
                // Both the current and the original id of each item are collected, skipping empty
                // Guids, so a mapping stored under either id is found.
                if(item.Id != Guid.Empty)
                    workItems.WorkItems.Add(item.Id);
                if(item.OriginalId != Guid.Empty)
                    workItems.WorkItems.Add(item.OriginalId);
            }
            if (workItems.WorkItems.Count == 0)
                return;

            // Only work items with a row in alcPMWPsInterfaceToPrjv lead to a message; the text of
            // the IN list comes from GetWorkItemsFilter.
            DataTable dt = msrmnt.Proj.Services.ProjectsHostServices.Datastore.CreateAndLoadDatatable("temp", string.Format("Select * From alcPMWPsInterfaceToPrjv Where WPGID in ({0})", msrmnt.Proj.Services.ProjectsHostServices.GetWorkItemsFilter(workItems)));
            DataTable results = msrmnt.Proj.Services.ProjectsHostServices.LoadWBSMsrmntValues(Guid.Empty, workItems, null);

            foreach(DataRow row in dt.Rows)
            {
                // Exactly one value row must match the WPGID; none or several send "0" instead, so
                // a missing result gives costcode=0.
                DataRow[] res = results.Select(string.Format("Id = '{0}'", row["WPGID"]));
                string value = res.Length == 1 ? ilLIB.Num2Calc(res[0]["Value"].ToString()) : "0";

                // The message text is the row's prjvCostCode, an equals sign and the formatted
                // value.
                AppSpec.ExnServiceSendMessage((uint)exnMessage.SendValueToProject, string.Format("{0}={1}", row["prjvCostCode"], value));
            }
        }
    }
}
