using System;
using HostServices;
using ILVSLib.Datastores;

namespace exnLib
{
    public static class CommonInfo
    {
        public static bool exnServicesInitialized;
    }

    public static class MainFrmOps
    {
        public static IProjectDomainExt Proj;
    }

    /// <summary>
    /// The app's services on the datastore of a DatastoreSpec
    /// </summary>
    public static class exnServices
    {
        private static Datastore m_Datastore;

        /// <summary>
        /// Opens the datastore; returns "" or the error
        /// </summary>
        public static string Initialize(DatastoreSpec dsSpec, bool nonUI)
        {
            try
            {
                m_Datastore = dsSpec.OpenDatastore();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            CommonInfo.exnServicesInitialized = true;
            return "";
        }

        public static void Terminate(bool nonUI)
        {
            m_Datastore.Close();
            CommonInfo.exnServicesInitialized = false;
        }
    }
}
