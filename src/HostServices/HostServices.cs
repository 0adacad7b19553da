using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ILVSLib;
using ILVSLib.Datastores;

namespace HostServices
{
    public enum ApplicationMode
    {
        exnMonitor,
        SingleUser,
        SingleUserSServer,
        exn,
        SingleUserSServerConcurrent,
        Cxn,
        PV,
        bzprc
    }

    /// <summary>
    /// Where and how the app's data is stored, as the host application gave it
    /// </summary>
    public class DatastoreSpec
    {
        public ApplicationMode AppMode;
        public string ServerName;
        public string DBName;
        public int Port;
        public string ServerUserId;
        public string ServerPassword;
        public SQLServerAuthenticationMode SQLServerAuthentication;
        public string ServiceSpecificFlags;
        public string ProjectsDBPassword;
        public string Filename;

        /// <summary>
        /// Opens the database, or the project file where no database is named
        /// </summary>
        public Datastore OpenDatastore()
        {
            return new Datastore(ServerName, string.IsNullOrEmpty(DBName) ? Filename : DBName, Port, ServerUserId, ServerPassword);
        }
    }

    public class WBSItems
    {
        public List<Guid> WorkItems = new List<Guid>();
    }

    /// <summary>
    /// Measured values of the project named in the DatastoreSpec's flags
    /// </summary>
    public class ProjectsHostServices
    {
        protected const string SelectValues = "select MsrmntId, WBSItemId, \"Value\" from MsrmntValues";
        private const string InsertValue = "insert into MsrmntValues (MsrmntId, ProjId, WBSItemId, \"Value\") values (@p0, @p1, @p2, @p3)";
        protected DatastoreSpec m_DsSpec;
        private bool m_ValuesSaved = false;

        public Datastore Datastore { get; private set; }

        public ProjectsHostServices(DatastoreSpec dsSpec)
        {
            m_DsSpec = dsSpec;
            Datastore = dsSpec.OpenDatastore();
        }

        public virtual string ProjId => ilLIB.ReadToken("ProjId", m_DsSpec.ServiceSpecificFlags);

        /// <summary>
        /// The work items as a list for SQL's in (...)
        /// </summary>
        public string GetWorkItemsFilter(WBSItems items)
        {
            return string.Join(",", items.WorkItems.Select(id => $"'{id}'"));
        }

        /// <summary>
        /// Summed value per work item (Id, Value); Guid.Empty: of all measurements, null projId: of all projects
        /// </summary>
        public DataTable LoadWBSMsrmntValues(Guid msrmntId, WBSItems items, string projId)
        {
            List<object> values = new List<object> { msrmntId.ToString(), projId };
            values.AddRange(items.WorkItems.Select(id => id.ToString()));
            string sql = "select WBSItemId as Id, sum(\"Value\") as \"Value\" from MsrmntValues where WBSItemId in (" +
                string.Join(",", Enumerable.Range(2, items.WorkItems.Count).Select(i => "@p" + i)) + ")";
            if (msrmntId != Guid.Empty)
                sql += " and MsrmntId = @p0";
            if (projId != null)
                sql += " and ProjId = @p1";
            return Datastore.CreateAndLoadDatatable("Values", sql + " group by WBSItemId", values.ToArray());
        }

        /// <summary>
        /// Stores the value of a work item in a measurement of this project
        /// </summary>
        public void SaveWBSMsrmntValue(Guid msrmntId, Guid wbsItemId, double value)
        {
            Datastore.Execute("delete from MsrmntValues where MsrmntId = @p0 and ProjId = @p1 and WBSItemId = @p2",
                msrmntId.ToString(), ProjId, wbsItemId.ToString());
            Datastore.Execute(InsertValue,
                msrmntId.ToString(), ProjId, wbsItemId.ToString(), value);
            m_ValuesSaved = true;
        }

        public string ReturnFlagToHost()
        {
            return m_ValuesSaved ? "1" : "0";
        }

        /// <summary>
        /// Stores the rows of SelectValues as the values of project projId, in place of those it had
        /// </summary>
        protected void CopyValues(DataTable rows, string projId)
        {
            Datastore.Execute("delete from MsrmntValues where ProjId = @p0", projId);
            foreach (DataRow row in rows.Rows)
                Datastore.Execute(InsertValue,
                    row["MsrmntId"], projId, row["WBSItemId"], row["Value"]);
        }
    }
}

namespace ampSSHost
{
    using HostServices;

    public class ampSSProjectsHostServices : ProjectsHostServices
    {
        public ampSSProjectsHostServices(DatastoreSpec dsSpec)
            : base(dsSpec)
        {
        }

        /// <summary>
        /// Copies the values of the single-user project file fname into this database as project projId
        /// </summary>
        public void ImportProject(Guid msrmntId, string projId, string fname)
        {
            DatastoreSpec fileSpec = new DatastoreSpec { ServerName = m_DsSpec.ServerName, Port = m_DsSpec.Port, Filename = fname };
            Datastore file = fileSpec.OpenDatastore();
            try
            {
                CopyValues(file.CreateAndLoadDatatable("Values", SelectValues), projId);
            }
            finally
            {
                file.Close();
            }
        }
    }

    public static class ampSSApplicationManagementHostServices
    {
        public static string UsersDBName;
    }

    public static class ampSSLibHostServices
    {
        public static string LibDBName;
    }
}

namespace ampSASSHost
{
    public static class ampSASSApplicationManagementHostServices
    {
        public static string UsersDBName;
    }

    public static class ampSASSLibHostServices
    {
        public static string LibDBName;
    }
}

namespace bzprcHost
{
    using HostServices;

    /// <summary>
    /// The project of the bzprc host is its estimate, EstimateId
    /// </summary>
    public class bzprcProjectsHostServices : ProjectsHostServices
    {
        public bzprcProjectsHostServices(DatastoreSpec dsSpec)
            : base(dsSpec)
        {
        }

        public override string ProjId => ilLIB.ReadToken("EstimateId", m_DsSpec.ServiceSpecificFlags, ";");

        /// <summary>
        /// Copies the values of estimate OriginalId to this estimate
        /// </summary>
        public void ImportProject(Guid msrmntId, string projId, string fname)
        {
            CopyValues(Datastore.CreateAndLoadDatatable("Values", SelectValues + " where ProjId = @p0",
                ilLIB.ReadToken("OriginalId", m_DsSpec.ServiceSpecificFlags, ";")), ProjId);
        }
    }
}
