using System;
using System.Collections.Generic;

namespace exnLib
{
    public enum exnMessage : uint
    {
        NonUIReturn = 8,
        PassMessageToHost = 9,
        SendValueToProject = 10
    }

    public enum ProjectUISpec
    {
        Integrated,
        ManageExport,
        Window,
        ProjectVision,
        None
    }

    public enum ProjectPanel
    {
        Hierarchy
    }

    /// <summary>
    /// Features that the host application hides or shows
    /// </summary>
    public class AppSpecFlags
    {
        public bool HideDBOps;
        public bool HideSelectLanguage;
        public bool HideWPsEdit;
        public bool HideWPsEditInselection;
        public bool HideNewProject;
        public bool HideOpenProject;
        public bool HideEditProjectInfo;
        public bool HideMeasurementFactor;
        public bool WBSHyperlinkAvailable = true;
        public string ProjectCode;
        public string SelectWBSItemsText;
        public Dictionary<string, string> DockPanelText;
    }

    public static class AppSpec
    {
        public static AppSpecFlags Flags = new AppSpecFlags();

        /// <summary>
        /// The host reads exn's standard output: one line a message, the number, then the data
        /// </summary>
        public static void ExnServiceSendMessage(uint msg, string data)
        {
            Console.WriteLine($"{msg} {data}");
            Console.Out.Flush();
        }
    }
}
