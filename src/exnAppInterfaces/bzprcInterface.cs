/*
 * Connects the host platform to the bzprc application: it checks the license, builds the datastore
 * spec from the semicolon-separated tokens in Intfc.Param, sets UI flags and offers a project copy
 * that runs without UI. Every setting is read from that one parameter string, so tokens such as
 * WBSMode, EstimateCode, CopyProject, OriginalId and NewId steer behaviour. NonUICall reuses
 * GetDsSpec and starts and stops exnServices on its own only when none are already running.
 */
using System;
using System.Collections.Generic;
using HostServices;
using exnLib;
using ILVSLib;
using Licensing;
using ILStandardLIB;
using bzprcHost;
using System.Security;

namespace exnAppInterfaces
{
    [SecuritySafeCritical]
    public class bzprcInterface : AppInterfaceBase
    {
        public override ProjectUISpec ProjectUISpec
        {
            get
            {
                return exnLib.ProjectUISpec.None;
            }
        }

        private bool CopyProject
        {
            get
            {
                // True only when the CopyProject token is exactly "1"; any other value or a
                // missing token makes NonUICall do nothing.
                return ilLIB.ReadToken("CopyProject", Intfc.Param, ";") == "1";
            }
        }

        public bzprcInterface()
        {
            ilStandardLIB.ApplicationName = "bzprcExtraxion";
        }

        public bzprcInterface(string param)
            : base(param)
        {
            ilStandardLIB.ApplicationName = "bzprcExtraxion";
        }
        
        public override void InitAppFlags()
        {
            // WBS mode needs the token to parse to 1; a missing or non-numeric value falls back to
            // 0 and so to the plain mode.
            bool isWBS = ilLIB.s2i(ilLIB.ReadToken("WBSMode", Intfc.Param, ";"), 0) == 1;

            AppSpec.Flags.HideDBOps = true;
            AppSpec.Flags.HideNewProject = true;
            AppSpec.Flags.HideOpenProject = true;
            AppSpec.Flags.HideEditProjectInfo = true;

            AppSpec.Flags.HideWPsEdit = true;
            AppSpec.Flags.HideWPsEditInselection = isWBS;

            AppSpec.Flags.ProjectCode = ilStandardLIB.ReadToken("EstimateCode", Intfc.Param, ";");
            if (isWBS)
            {
                // In WBS mode the hierarchy dock panel is relabelled, keyed by the enum name, and
                // the selection command gets matching wording; otherwise the selection text stays
                // empty.
                AppSpec.Flags.DockPanelText = new Dictionary<string, string>();
                AppSpec.Flags.DockPanelText.Add(ProjectPanel.Hierarchy.ToString(), "Global Structures");
            }
            AppSpec.Flags.SelectWBSItemsText = isWBS ? "Select Global Structures" : "";
            AppSpec.Flags.WBSHyperlinkAvailable = false;
        }
   
        public override bool CheckLicense()
        {
            LicenseIntf intf = new LicenseIntf();
            // The host parameters plus an ApplicationName token go to the licensing check; a
            // failure is reported to the host and returns false without running the base check.
            if (!intf.CheckLicense(Intfc.Param + String.Format(";ApplicationName={0}", "bzprcExtraxion")))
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
            dsSpec.AppMode = ApplicationMode.bzprc;
            dsSpec.ServerName = ilLIB.ReadToken("Data Source", prm, ";");
            dsSpec.DBName = ilLIB.ReadToken("Initial catalog", prm, ";");
            // A missing or non-numeric Port token becomes 0.
            dsSpec.Port = ilLIB.s2i(ilLIB.ReadToken("Port", prm, ";"), 0);
            dsSpec.ServerUserId = ilLIB.ReadToken("User Id", prm, ";");
            dsSpec.ServerPassword = ilLIB.ReadToken("Password", prm, ";");

            // The whole parameter string is passed on so services can read further tokens;
            // DoCopyProject builds on this by adding EstimateId.
            dsSpec.ServiceSpecificFlags = prm;
            return dsSpec;
        }

        private bool DoCopyProject()
        {
            int OriginalId = ilLIB.s2i(ilLIB.ReadToken("OriginalId", Intfc.Param, ";"), 0);
            int NewId = ilLIB.s2i(ilLIB.ReadToken("NewId", Intfc.Param, ";"), 0);
            // The product is zero when either id is missing or unparsable, since both default to
            // 0; e.g. OriginalId=12 with no NewId gives 12*0=0 and the copy is refused.
            if (OriginalId * NewId == 0)
            {
                ilLIB.MsgBox("OriginalId and/or NewId not given");
                return false;
            }
            DatastoreSpec dsSpec = GetDsSpec();
            // The target id reaches the host services as the EstimateId token in the service
            // flags.
            dsSpec.ServiceSpecificFlags = ilLIB.WriteToken("EstimateId", dsSpec.ServiceSpecificFlags, NewId.ToString(), ";");
            
            // Services are started here only when none are running, and lclInitialized records
            // that this call owns them.
            bool lclInitialized = !CommonInfo.exnServicesInitialized;  // Existing exnServices will be used by preference
            if (lclInitialized)
            {
                // A non-empty string from Initialize is an error text, handed to MessageException.
                string s = exnLib.exnServices.Initialize(dsSpec, true);
                if (s != "")
                    ilLIB.MessageException(s);
            }

            try
            {
                bzprcProjectsHostServices hostServices = new bzprcProjectsHostServices(dsSpec);
                hostServices.ImportProject(Guid.Empty, null, null);
            }
            finally
            {
                // Only services started by this call are terminated, and the NonUIReturn message
                // is sent to the host even when the import throws.
                if (lclInitialized)
                    exnLib.exnServices.Terminate(true);

                AppSpec.ExnServiceSendMessage((uint)exnMessage.NonUIReturn, null);
            }
            return true;
        }

        public override bool NonUICall()
        {
            // Only the copy request is handled; without CopyProject=1 the call returns false.
            if (CopyProject)
                return DoCopyProject();
            else
                return false;
        }
    }
}
