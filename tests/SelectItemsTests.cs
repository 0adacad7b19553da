/*
 * Fills a bzprcHost.sql database with three priced products and two structures, and opens the
 * select-items form. It simulates typing into its search box and checks the grid rows and headers
 * for both sources, then the items the form returns after all rows are selected and OK is clicked.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using exnAppInterfaces;
using exnLib;
using ILVSLib.Datastores;
using Xunit;

namespace exnTests
{
    public class SelectItemsTests
    {
        [Fact]
        public void SearchesThePriceListAndTheStructuresAndReturnsTheSelectedRows()
        {
            string db = Host.CreateDb("bzprcHost.sql");
            Datastore ds = Host.Open(db);
            ds.Execute("insert into file36 values (11, 'Bolt M8', 'steel bolt')");
            ds.Execute("insert into file36 values (12, 'Nut M8', 'for the bolts')");
            ds.Execute("insert into file36 values (13, 'Washer', 'flat')");
            ds.Execute("insert into file48 values (5, 'Acme')");
            // Every product is priced by supplier 5.
            ds.Execute("insert into file49 select lst_productcode, 5, 1.25 from file36");
            ds.Execute("insert into master_structure_view values (21, 0, 'Bolted frame', 'frame', 99, 'Unit')");
            ds.Execute("insert into master_structure_view values (22, 1, 'Bolted part', 'part', 9, 'Unit')");
            ds.Close();

            bzprcSelectItemsFrm frm = new bzprcSelectItemsFrm(new ProjectDomain(new bzprcInterface(Host.Server + "Initial catalog=" + db).GetDsSpec()));
            frm.Show();
            TextEdit search = Host.Field<TextEdit>(frm, "teSearch");
            GridControl grid = Host.Field<GridControl>(frm, "xgcItems");
            Func<string, string> type = text =>
            {
                search.Text = text;
                // OnKeyDown is protected, so it is invoked by reflection. The loop then pumps
                // messages for a second so that the search can fill the grid.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(search, new object[] { new KeyEventArgs(Keys.A) });
                for (DateTime end = DateTime.Now.AddSeconds(1); DateTime.Now < end;)
                    Application.DoEvents();
                // Each row is shown as its first and fourth cells.
                return string.Join(";", grid.Rows.Cast<DataGridViewRow>().Select(r => $"{r.Cells[0].Value}|{r.Cells[3].Value}"));
            };

            // "bolt" matches a name ("Bolt M8") and a description ("for the bolts") regardless of
            // case, but not "Washer". Empty text clears the grid.
            Assert.Equal("Bolt M8|Acme;Nut M8|Acme", type("bolt"));
            Assert.Equal("Supplier", grid.Columns[3].HeaderText);
            Assert.Equal("", type(""));
            // Index 1 switches to the structures, where the fourth column becomes "Priced By" and
            // only "Bolted frame" is expected to match.
            Host.Field<RadioGroup>(frm, "rgSource").SelectedIndex = 1;
            Assert.Equal("Bolted frame|Unit", type("BOLT"));
            Assert.Equal("Priced By", grid.Columns[3].HeaderText);

            Host.Field<RadioGroup>(frm, "rgSource").SelectedIndex = 0;
            type("M8");
            grid.SelectAll();
            Host.Field<Button>(frm, "btnOk").PerformClick();
            Assert.Equal(DialogResult.OK, frm.DialogResult);
            // The items come back in row order as product id and supplier id.
            Assert.Equal("11/5;12/5", string.Join(";", frm.Items.Select(i => $"{i.Id}/{i.InfoId}")));
            frm.Dispose();
        }
    }
}
