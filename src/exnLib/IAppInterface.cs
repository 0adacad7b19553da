using System.Linq;
using HostServices;

namespace exnLib
{
    /// <summary>
    /// Defines the kind of UI that the application expects from the host application
    /// </summary>
    public interface IAppInterface
    {
         /// <summary>
        /// Base for all initialization needed by the app.
        /// </summary>
        /// <param name="prm">Generic parameter</param>
        /// <returns>success, e.g. not failed to find all db's assumed to exist</returns>
        bool InitApp(object prm);

        /// <summary>
        /// Base mechanism for wrapping up the app on behalf of the host platform
        /// </summary>
        /// <param name="prm"></param>
        void CloseApp(object prm);

        /// <summary>
        /// Parameter the app was initialized with
        /// </summary>
        string Param { get; set; }

        /// <summary>
        /// Specification of datastore to be used for the app.
        /// </summary>
        /// <returns></returns>
        DatastoreSpec GetDsSpec();

        /// <summary>
        /// Goes to the license mechanism to retrieve a license and check for application features
        /// Actual checking of license (number of installations, etc.) is done elsewhere
        /// </summary>
        /// <returns></returns>
        bool CheckLicense();

        /// <summary>
        /// Signifies the type of UI that the host app requires
        /// </summary>
        ProjectUISpec ProjectUISpec { get; }

        /// <summary>
        /// Allows iniitalization of specification for 'flags' = feature availability or requirements
        /// This is in the application interface space, but after InitApp
        /// </summary>
        void InitAppFlags();

        /// <summary>
        /// Used when app does not require to open project UI; usually after initApp
        /// </summary>
        /// <returns></returns>
        bool NonUICall();

        /// <summary>
        /// Used when measurement partial was saved.
        /// </summary>
        void MsrmntSaved(IMsrmntBase msrmnt);
    }
}
