/*
 * Lets the user search either the price list or master structures and pick several rows to add. A
 * keystroke in the search box enables a 150 ms timer whose tick runs LoadData, which fetches at
 * most 20 matching rows from the project's datastore and binds them to the grid; switching the
 * source radio group reloads at once. OK collects the Id and InfoCode of each selected row into
 * Items and then sets DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using exnLib;
using ILVSLib;

namespace exnAppInterfaces
{
    public partial class bzprcSelectItemsFrm : ilFormDialog
    {
        private IProjectDomainExt m_Proj;
        /// <summary>
        /// Delays the search after a keystroke; it belongs to the components container, so it is
        /// disposed with the form.
        /// </summary>
        private Timer m_LoadDataTimer = null;

        public bzprcSelectItemsFrm(IProjectDomainExt proj)
            : base(Guid.Empty)
        {
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.Sizable;
            m_Proj = proj;

            Init();
        }

        /// <summary>
        /// Used to filter and display either Items or WBS structures 
        /// </summary>
        public int ItemsType { get { return rgSource.SelectedIndex + 1; } }
        /// <summary>
        /// Null until OK is pressed; then holds one entry per selected row.
        /// </summary>
        public List<bzprcItemToAdd> Items { get; set; }

        private void Init()
        {
            // The designer leaves components null, so a container is created here for the timer to
            // belong to and to be released by Dispose.
            components = new System.ComponentModel.Container();
            m_LoadDataTimer = new Timer(components);
            m_LoadDataTimer.Tick += new EventHandler(M_LoadDataTimer_Tick);
            m_LoadDataTimer.Interval = 150;
            m_LoadDataTimer.Enabled = false;

            // Columns cannot take focus, so clicks select whole rows in the multi-select grid
            // instead of focusing cells.
            foreach (DevExpress.XtraGrid.Columns.GridColumn gc in xgvItems.Columns)
                gc.OptionsColumn.AllowFocus = false;

            // The dialog opens on the price list source, with the Info column captioned Supplier.
            rgSource.SelectedIndex = 0;
            gcInfo.Caption = "Supplier";
        }

        private void bzprcSelectItemsFrm_Load(object sender, EventArgs e)
        {
            base.AdjustStandardButtonsPositions(true, true);
        }

        private void M_LoadDataTimer_Tick(object sender, EventArgs e)
        {
            ilUIUtils.AssignDataSource(xgcItems, LoadData());
        }

        private DataTable LoadData()
        {
            string txtToSearch = teSearch.Text.Trim();
            // A blank or whitespace-only search returns null before any query is run.
            if (string.IsNullOrEmpty(txtToSearch))
                return null;

            // Single quotes are doubled so the search text stays inside the '{0}' literals of the
            // SQL.
            string sqlText = txtToSearch.Replace("'", "''");
            string sql = "";
            // The leading constant ItemType column, 1 or 2, matches ItemsType, which is
            // SelectedIndex + 1; master structures list only level 0 rows and report InfoCode 0.
            if (rgSource.SelectedIndex == 0)
            {
                sql = string.Format("select first 20 1 as ItemType, lst_productcode as Id, lst_name as Name, " +
                "lst_description as Description, slp_supplierprice_1 as Cost, Trim(sul_supplier_name) as Info, " +
                "sul_supplier_code as InfoCode from file36 join file49 on slp_productcode = lst_productcode " +
                "join file48 on sul_supplier_code = slp_supplier where lst_name containing '{0}' or lst_description containing '{0}' ", sqlText);
            }
            else
            {
                sql = string.Format("select first 20 2 as ItemType, stv_id as Id, stv_name as Name, stv_description as Description, stv_cost as Cost, " +
                    "Trim(stv_pricing) as Info, 0 as InfoCode from master_structure_view where stv_level = 0 " +
                    "and (stv_name containing '{0}' or stv_description containing '{0}') ", sqlText);
            }

            try
            {
                return m_Proj.Services.ProjectsHostServices.Datastore.CreateAndLoadDatatable("Items", sql);
            }
            finally
            {
                // Once a query has run, the timer is switched off so the next keystroke starts a
                // fresh delay.
                m_LoadDataTimer.Enabled = false;
            }
        }

        private void teSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // The timer is only enabled, not restarted, so all keys typed within 150 ms of the
            // first are covered by one query; the delay also lets the text catch up, as KeyDown
            // fires before the character is added.
            if (!m_LoadDataTimer.Enabled)
                m_LoadDataTimer.Enabled = true;
        }

        private void rgSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            ilUIUtils.AssignDataSource(xgcItems, LoadData());
            if (rgSource.SelectedIndex == 0)
                gcInfo.Caption = "Supplier";
            else
                gcInfo.Caption = "Priced By";
        }
        private void btnOk_Click(object sender, EventArgs e)
        {

            // Row handles come from GetSelectedRows and are read back through the Id and InfoCode
            // columns; btnOk has DialogResult None, so the form closes only when the result is set
            // below.
            int[] items = xgvItems.GetSelectedRows();
            Items = new List<bzprcItemToAdd>();
            for (int i = 0; i <= xgvItems.SelectedRowsCount - 1; i++)
                Items.Add(new bzprcItemToAdd
                {
                    Id = Convert.ToInt32(xgvItems.GetRowCellValue(items[i], gcId)),
                    InfoId = Convert.ToInt32(xgvItems.GetRowCellValue(items[i], gcInfoCode))
                });

            DialogResult = DialogResult.OK;
        }
    }

    public class bzprcItemToAdd
    {
        public int Id { get; set; }
        public int InfoId { get; set; }
    }
}
