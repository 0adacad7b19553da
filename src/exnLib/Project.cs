using System;
using System.Collections.Generic;
using HostServices;

namespace exnLib
{
    public class ProjectServices
    {
        public ProjectsHostServices ProjectsHostServices;
    }

    public interface IProjectDomainExt
    {
        ProjectServices Services { get; }
    }

    /// <summary>
    /// The open project: its host services on the DatastoreSpec's database
    /// </summary>
    public class ProjectDomain : IProjectDomainExt
    {
        public ProjectDomain(DatastoreSpec dsSpec)
        {
            Services = new ProjectServices { ProjectsHostServices = new ProjectsHostServices(dsSpec) };
        }

        public ProjectServices Services { get; private set; }
    }

    /// <summary>
    /// A work item that a measurement touched; one known only by its original id has an empty Id
    /// </summary>
    public class MsrmntWBSItem
    {
        public Guid Id;
        public Guid OriginalId;
        public double Value;
    }

    public interface IMsrmntBase
    {
        List<MsrmntWBSItem> WBSItemsAffected { get; }
        IProjectDomainExt Proj { get; }
    }

    public class MsrmntBase : IMsrmntBase
    {
        public MsrmntBase(IProjectDomainExt proj)
        {
            Proj = proj;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public List<MsrmntWBSItem> WBSItemsAffected { get; } = new List<MsrmntWBSItem>();
        public IProjectDomainExt Proj { get; private set; }

        /// <summary>
        /// Writes the value of each work item through the project's host services, then tells the current interface
        /// </summary>
        public void Save()
        {
            foreach (MsrmntWBSItem item in WBSItemsAffected)
                Proj.Services.ProjectsHostServices.SaveWBSMsrmntValue(Id, item.Id != Guid.Empty ? item.Id : item.OriginalId, item.Value);
            AppInterfaceBase.Intfc.MsrmntSaved(this);
        }
    }
}
