/*
 * Checks the adapter jobs that run without a database by calling the adapters directly and
 * capturing what they write to the host through Host.Output. Several tests read or reset static
 * state such as AppSpec.Flags and the licence controller, so they rely on the assembly running
 * tests one at a time.
 */
using System;
using Activatar;
using ampSASSHost;
using ampSSHost;
using exnAppInterfaces;
using exnLib;
using HostServices;
using ILVSLib.Datastores;
using Xunit;

namespace exnTests
{
    /// <summary>
    /// The adapters' jobs that need no database: start, licence, connection spec, flags, the amp session
    /// </summary>
    public class AdapterTests
    {
        [Fact]
        public void StartEndsAtTheRefusedLicence()
        {
            // rc starts at 0, so the later check of 1 proves that Main itself returned it.
            int rc = 0;
            // The catalog file is never opened, because the refused licence ends Main before
            // RunLicensed. Only the licence line reaches the output, which shows that cxn's
            // InitApp passed.
            string output = Host.Output(() => rc = exn.Program.Main(new[] { "cxnInterfaceV2", Host.Server + "Initial catalog=/tmp/x.fdb" }));
            Assert.Equal("9 Licensing problem\n", output);
            Assert.Equal(1, rc);
        }

        [Theory]
        [InlineData(typeof(aceInterfaceV2))]
        [InlineData(typeof(ampInterfaceV2))]
        [InlineData(typeof(bzprcInterface))]
        [InlineData(typeof(cxnInterfaceV2))]
        [InlineData(typeof(prjvInterface))]
        public void RefusedLicenceIsToldToTheHost(Type adapter)
        {
            // Every adapter gets the same parameter string, and each must both refuse and tell the
            // host.
            AppInterfaceBase intfc = (AppInterfaceBase)Activator.CreateInstance(adapter, "HaspId=1");
            bool licensed = true;
            // licensed starts true, so the False check proves CheckLicense returned false and did
            // not just leave the variable unset.
            Assert.Equal("9 Licensing problem\n", Host.Output(() => licensed = intfc.CheckLicense()));
            Assert.False(licensed);
        }

        [Fact]
        public void ServerAdaptersReadTheConnectionFromTheHostParameters()
        {
            // Keys are matched regardless of case: "data source" and "INITIAL CATALOG" here, "Data
            // Source" elsewhere. A user with a password gives ace the UserPass mode.
            DatastoreSpec ace = new aceInterfaceV2("data source=srv;INITIAL CATALOG=db;User Id=u;Password=pw;Lang=en-US").GetDsSpec();
            Assert.Equal(new object[] { ApplicationMode.exnMonitor, "srv", "db", "u", "pw", SQLServerAuthenticationMode.UserPass },
                new object[] { ace.AppMode, ace.ServerName, ace.DBName, ace.ServerUserId, ace.ServerPassword, ace.SQLServerAuthentication });

            // Without a user, cxn gets empty credentials and Windows authentication. Its
            // ServiceSpecificFlags is the whole parameter string with ";RunFromCxn=1" appended.
            DatastoreSpec cxn = new cxnInterfaceV2("Data Source=srv;Initial catalog=db").GetDsSpec();
            Assert.Equal(new object[] { ApplicationMode.Cxn, "", "", SQLServerAuthenticationMode.WindowsAuthentication, "Data Source=srv;Initial catalog=db;RunFromCxn=1" },
                new object[] { cxn.AppMode, cxn.ServerUserId, cxn.ServerPassword, cxn.SQLServerAuthentication, cxn.ServiceSpecificFlags });

            // With a user id, prjv uses UsernameAndPassword, a different member from ace's
            // UserPass.
            DatastoreSpec prjv = new prjvInterface("Data Source=srv;User Id=u").GetDsSpec();
            Assert.Equal(new object[] { ApplicationMode.PV, "srv", SQLServerAuthenticationMode.UsernameAndPassword },
                new object[] { prjv.AppMode, prjv.ServerName, prjv.SQLServerAuthentication });

            Assert.Equal(3050, new bzprcInterface("Data Source=srv;Port=3050").GetDsSpec().Port);
            // A port that is not a number gives 0 instead of an exception, while "3050" is parsed
            // as an int.
            DatastoreSpec bzprc = new bzprcInterface("Data Source=srv;Port=x").GetDsSpec();
            Assert.Equal(new object[] { ApplicationMode.bzprc, 0 }, new object[] { bzprc.AppMode, bzprc.Port });
        }

        [Fact]
        public void AmpEditionsHaveTheirOwnConnection()
        {
            // The single-user edition takes the project file name and a fixed ProjectsDBPassword
            // value, and rewrites EmbeddedInAMP=0 to 1 in the flags.
            DatastoreSpec single = new ampInterfaceV2("ProjectFName=p.fdb;EmbeddedInAMP=0").GetDsSpec();
            Assert.Equal(new object[] { ApplicationMode.SingleUser, "p.fdb", "PROJECTS_DB_PASSWORD", "ProjectFName=p.fdb;EmbeddedInAMP=1" },
                new object[] { single.AppMode, single.Filename, single.ProjectsDBPassword, single.ServiceSpecificFlags });

            // For the SS edition, GetDsSpec also sets the static users and lib database names on
            // the host-service classes to the catalog, and uses NT authentication.
            DatastoreSpec ss = new ampInterfaceV2("ApplicationName=ampSSExtraxion;Data Source=srv;Initial catalog=ss").GetDsSpec();
            Assert.Equal(new object[] { ApplicationMode.SingleUserSServer, "srv", "ss", "ss", SQLServerAuthenticationMode.NT },
                new object[] { ss.AppMode, ss.ServerName, ampSSApplicationManagementHostServices.UsersDBName, ampSSLibHostServices.LibDBName, ss.SQLServerAuthentication });

            // MaximumNumberOfUsers goes into the licence controller's concurrent user count, and a
            // SASS parameter string without it throws FormatException.
            DatastoreSpec sass = new ampInterfaceV2("ApplicationName=ampSASSExtraxion;Initial catalog=sass;MaximumNumberOfUsers=7").GetDsSpec();
            Assert.Equal(new object[] { ApplicationMode.SingleUserSServerConcurrent, "sass", "sass", 7 },
                new object[] { sass.AppMode, ampSASSApplicationManagementHostServices.UsersDBName, ampSASSLibHostServices.LibDBName, LicenseController.LicCtrl.PrdctInfo.ConcurrentUsersNo });
            Assert.Throws<FormatException>(() => new ampInterfaceV2("ApplicationName=ampSASSExtraxion").GetDsSpec());

            Assert.Equal(ApplicationMode.exn, new ampInterfaceV2("ApplicationName=ampSAExtraxion").GetDsSpec().AppMode);
        }

        [Fact]
        public void BzprcFlagsFollowWBSMode()
        {
            // WBSMode=1 hides the WP edit in selection and sets the WBS texts, and EstimateCode
            // becomes ProjectCode.
            new bzprcInterface("WBSMode=1;EstimateCode=E-12").InitAppFlags();
            Assert.Equal(new object[] { true, "E-12", "Select Global Structures", "Global Structures" },
                new object[] { AppSpec.Flags.HideWPsEditInselection, AppSpec.Flags.ProjectCode, AppSpec.Flags.SelectWBSItemsText, AppSpec.Flags.DockPanelText["Hierarchy"] });

            // Flags are reset first, so the values checked come from this call and not from the
            // WBSMode call before it.
            AppSpec.Flags = new AppSpecFlags();
            new bzprcInterface("EstimateCode=E-13").InitAppFlags();
            Assert.Equal(new object[] { false, "E-13", "", null }, new object[] { AppSpec.Flags.HideWPsEditInselection, AppSpec.Flags.ProjectCode, AppSpec.Flags.SelectWBSItemsText, AppSpec.Flags.DockPanelText });
        }

        [Theory]
        [InlineData("ampExtraxion", true, true)]
        [InlineData("ampSSExtraxion", true, true)]
        [InlineData("ampSAExtraxion", false, false)]
        [InlineData("ampSASSExtraxion", true, false)]
        public void AmpFlagsFollowTheEdition(string edition, bool hideDBOps, bool hideProjOps)
        {
            new ampInterfaceV2("ApplicationName=" + edition).InitAppFlags();
            // Across the four editions, the measurement factor is always hidden and the WBS
            // hyperlink always off. DB operations are hidden on all but SA, and project operations
            // only on the plain and SS editions.
            Assert.Equal(new[] { hideDBOps, hideProjOps, hideProjOps, hideProjOps, true, false },
                new[] { AppSpec.Flags.HideDBOps, AppSpec.Flags.HideNewProject, AppSpec.Flags.HideOpenProject, AppSpec.Flags.HideEditProjectInfo, AppSpec.Flags.HideMeasurementFactor, AppSpec.Flags.WBSHyperlinkAvailable });
        }

        [Fact]
        public void AmpSessionIsLoggedUnderTheEditionsId()
        {
            ampInterfaceV2 amp = new ampInterfaceV2("ApplicationName=ampSSExtraxion;ProductSerialNumber=123");
            // InitApp and CloseApp each write a StoreLog line to standard error, in then out,
            // under the SS prefix joined to the serial number.
            Assert.Equal("StoreLog I SS_123 refused\nStoreLog O SS_123 refused\n", Host.Output(() =>
            {
                Assert.True(amp.InitApp(null));
                amp.CloseApp(null);
            }, true));
        }

        [Fact]
        public void AmpInitAppRefusesMissingParameters()
        {
            bool res = true;
            // Both missing keys are named in one message and InitApp gives false. The next line
            // shows that lower-case keys are found.
            Assert.Equal("9 Parameter(s) not found (ProjectFName,UserId) (SNH)\n", Host.Output(() => res = new ampInterfaceV2("HaspId=1").InitApp(null)));
            Assert.False(res);
            Assert.True(new ampInterfaceV2("projectfname=p.fdb;userid=u;HaspId=1").InitApp(null));

            foreach (string param in new[] { "ApplicationName=ampSAExtraxion;HaspId=-1", "ApplicationName=ampSAExtraxion" })
            {
                res = true;
                // A HaspId of -1 and a missing HaspId give the same message. ClosingMessageBoxes
                // keeps the box InitApp opens from blocking the test.
                Assert.Equal("9 HaspId is not valid-1\n", Host.Output(() => Host.ClosingMessageBoxes(() => res = new ampInterfaceV2(param).InitApp(null))));
                Assert.False(res);
            }
        }

        [Fact]
        public void AmpReleaseDateIsANonUIReturn()
        {
            bool res = false;
            // GetReleaseDate=1 makes NonUICall do its job, send the release-date line and return
            // true; without it, the call returns false.
            Assert.Equal("8 ReleaseDate=yyyymmdd\n", Host.Output(() => res = new ampInterfaceV2("ApplicationName=ampSSExtraxion;GetReleaseDate=1").NonUICall()));
            Assert.True(res);
            Assert.False(new ampInterfaceV2("ApplicationName=ampSSExtraxion").NonUICall());
        }
    }
}
