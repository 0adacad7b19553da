/*
 * Runs the adapters against real Firebird databases. Each test makes a fresh database from the
 * schema and seeds three work packages with an ACE name and a prjv cost code. It then opens a
 * ProjectDomain from an adapter's datastore spec, saves measurements, and checks what the host is
 * told or which rows are stored.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using exnAppInterfaces;
using exnLib;
using HostServices;
using ILVSLib.Datastores;
using Xunit;

namespace exnTests
{
    /// <summary>
    /// The jobs on a Firebird database made from the shipped schema
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so the ids differ per test. m_Wp4 is never put in
        /// the interface tables.
        /// </summary>
        private readonly Guid m_Wp1 = Guid.NewGuid(), m_Wp2 = Guid.NewGuid(), m_Wp3 = Guid.NewGuid(), m_Wp4 = Guid.NewGuid();

        private string CreateProjectDb()
        {
            string db = Host.CreateDb();
            Datastore ds = Host.Open(db);
            // Each tuple is id, ACE name and prjv cost code, with the id stored as a string.
            foreach (var row in new[] { (m_Wp1, "WP1", "CC1"), (m_Wp2, "WP2", "CC2"), (m_Wp3, "WP3", "CC3") })
            {
                ds.Execute("insert into alcPMWPsInterfaceToACE values (@p0, @p1)", row.Item1.ToString(), row.Item2);
                ds.Execute("insert into alcPMWPsInterfaceToPrjv values (@p0, @p1)", row.Item1.ToString(), row.Item3);
            }
            ds.Close();
            return db;
        }

        /// <summary>
        /// Saves 1.5 for WP1, 2 for WP2 (known by its original id) and 3 for a work item whose original WP3 has no value
        /// </summary>
        private string Save(IProjectDomainExt proj)
        {
            MsrmntBase msrmnt = new MsrmntBase(proj);
            msrmnt.WBSItemsAffected.Add(new MsrmntWBSItem { Id = m_Wp1, Value = 1.5 });
            msrmnt.WBSItemsAffected.Add(new MsrmntWBSItem { OriginalId = m_Wp2, Value = 2 });
            // The value 3 is saved under m_Wp4 with m_Wp3 only as its original id.
            msrmnt.WBSItemsAffected.Add(new MsrmntWBSItem { Id = m_Wp4, OriginalId = m_Wp3, Value = 3 });
            return Host.Output(msrmnt.Save);
        }

        private static ProjectDomain OpenProject(AppInterfaceBase intfc)
        {
            return new ProjectDomain(intfc.GetDsSpec());
        }

        [Fact]
        public void AceGetsTheSavedValuesPerWorkPackage()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the decimal separator is a comma, so the expected "1.5" shows that ace
            // writes values independently of the thread culture. The finally restores the culture
            // for the other tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ProjectDomain proj = OpenProject(new aceInterfaceV2(Host.Server + "Initial catalog=" + CreateProjectDb() + ";ProjId=P1"));
                // Lines come in no fixed order, so they are sorted before comparing. WP3 gets 0
                // because its value was saved under m_Wp4.
                Assert.Equal(new[] { "10 WP1=1.5", "10 WP2=2", "10 WP3=0" }, Save(proj).Split('\n').Where(l => l != "").OrderBy(l => l));
                // A measurement with no items sends nothing to the host.
                Assert.Equal("", Host.Output(new MsrmntBase(proj).Save));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PrjvGetsTheSavedValuesPerCostCode()
        {
            ProjectDomain proj = OpenProject(new prjvInterface(Host.Server + "Initial catalog=" + CreateProjectDb() + ";ProjId=P1"));
            Assert.Equal(new[] { "10 CC1=1.5", "10 CC2=2", "10 CC3=0" }, Save(proj).Split('\n').Where(l => l != "").OrderBy(l => l));
        }

        [Fact]
        public void ValuesAreSummedPerWorkItemAndFiltered()
        {
            string db = CreateProjectDb();
            ProjectDomain p1 = OpenProject(new cxnInterfaceV2(Host.Server + "Initial catalog=" + db + ";ProjId=P1"));
            ProjectDomain p2 = OpenProject(new cxnInterfaceV2(Host.Server + "Initial catalog=" + db + ";ProjId=P2"));
            // P1 saves twice and P2 once, giving WP1 three times 1.5.
            Save(p1);
            Save(p1);
            Save(p2);
            Guid msrmnt = Guid.NewGuid();
            p2.Services.ProjectsHostServices.SaveWBSMsrmntValue(msrmnt, m_Wp1, 0.25);
            // The second value for the same measurement and item replaces the first. So WP1 totals
            // 4.5 + 0.5 = 5 over all measurements and projects, 1.5 × 2 = 3 for P1 alone, and 0.5
            // for this measurement alone.
            p2.Services.ProjectsHostServices.SaveWBSMsrmntValue(msrmnt, m_Wp1, 0.5);
            WBSItems items = new WBSItems();
            items.WorkItems.AddRange(new[] { m_Wp1, m_Wp3 });
            ProjectsHostServices services = p1.Services.ProjectsHostServices;
            Func<DataTable, string> show = dt => string.Join(";", dt.Rows.Cast<DataRow>().Select(r => $"{r["Id"]}={r["Value"]}"));
            // m_Wp3 is asked for but gets no row, since nothing was stored under its id.
            Assert.Equal($"{m_Wp1}=5", show(services.LoadWBSMsrmntValues(Guid.Empty, items, null)));
            Assert.Equal($"{m_Wp1}=3", show(services.LoadWBSMsrmntValues(Guid.Empty, items, "P1")));
            Assert.Equal($"{m_Wp1}=0.5", show(services.LoadWBSMsrmntValues(msrmnt, items, null)));
        }

        [Fact]
        public void CxnTellsTheHostWhetherValuesWereSaved()
        {
            cxnInterfaceV2 cxn = new cxnInterfaceV2(Host.Server + "Initial catalog=" + CreateProjectDb() + ";ProjId=P1");
            // A run whose project has no saved values reports 0 from the UIDone handler.
            Assert.Equal("9 0\n", Host.Output(() => Assert.True(exn.Program.RunLicensed(cxn))));
            // RunLicensed has already closed its own run, so the project is set here to drive the
            // UIDone handler directly. It reports 1 after a save and empty text once
            // MainFrmOps.Proj is null.
            MainFrmOps.Proj = OpenProject(cxn);
            Save(MainFrmOps.Proj);
            ILVSLib.HostAppNotificationMessage uiDone = new ILVSLib.HostAppNotificationMessage { Code = ILVSLib.HostAppNotificationCode.UIDone };
            Assert.Equal("9 1\n", Host.Output(() => cxn.HandleNotification(uiDone)));
            MainFrmOps.Proj = null;
            Assert.Equal("9 \n", Host.Output(() => cxn.HandleNotification(uiDone)));
        }

        [Fact]
        public void AmpImportsTheProjectFileIntoTheSSDatabase()
        {
            string file = CreateProjectDb();
            Save(OpenProject(new aceInterfaceV2(Host.Server + "Initial catalog=" + file)));
            string ss = Host.CreateDb();
            ampInterfaceV2 amp = new ampInterfaceV2("ApplicationName=ampSSExtraxion;" + Host.Server + "Initial catalog=" + ss +
                ";ProjId=P7;GetReleaseDate=1;ProjectFname=" + file);
            // The run is a non-UI call and leaves the services terminated. By its end, the three
            // values saved in the project file are in the SS database under P7.
            Assert.Equal("8 \n", Host.Output(() => Assert.True(exn.Program.RunLicensed(amp))));
            Assert.False(CommonInfo.exnServicesInitialized);
            Assert.Equal(3, Host.Open(ss).CreateAndLoadDatatable("v", "select * from MsrmntValues where ProjId = 'P7'").Rows.Count);
        }

        [Fact]
        public void BzprcCopiesTheOriginalEstimate()
        {
            string db = CreateProjectDb();
            Save(OpenProject(new bzprcInterface(Host.Server + "Initial catalog=" + db + ";ProjId=7")));
            bzprcInterface bzprc = new bzprcInterface(Host.Server + "Initial catalog=" + db + ";CopyProject=1;OriginalId=7;NewId=9");
            // The copy puts the three values saved under project 7 into project 9.
            Assert.Equal("8 \n", Host.Output(() => Assert.True(exn.Program.RunLicensed(bzprc))));
            bzprcInterface noOriginal = new bzprcInterface(Host.Server + "Initial catalog=" + db + ";CopyProject=1;NewId=9");
            // Without OriginalId the copy is refused with a message box and NonUICall gives false.
            // CopyProject=0 also gives false.
            Host.ClosingMessageBoxes(() => Assert.False(noOriginal.NonUICall()));
            Assert.Equal("1.5;2;3", string.Join(";", Host.Open(db).CreateAndLoadDatatable("v",
                "select \"Value\" from MsrmntValues where ProjId = '9' order by 1").Rows.Cast<DataRow>().Select(r => r[0])));
            Assert.False(new bzprcInterface("CopyProject=0").NonUICall());
        }
    }
}
