// Stand-in for the DevExpress controls that the bzprc select-items dialog uses, built on Windows Forms:
// the grid shows its data source in the view's columns, with row selection.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.Utils
{
    /// <summary>
    /// The option flags of a view, column or appearance
    /// </summary>
    public class Options
    {
        public bool Editable = true, AllowFilter = true, AllowGroup = true, MultiSelect, ShowGroupPanel = true, AllowFocus = true, UseFont;
    }

    public class AppearanceObject
    {
        public Font Font;
        public Options Options = new Options();
    }

    public class ToolTipController : ToolTip
    {
        public AppearanceObject Appearance = new AppearanceObject();
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class RadioGroupItem
    {
        public object Value;
        public string Description;

        public RadioGroupItem(object value, string description)
        {
            Value = value;
            Description = description;
        }

        /// <summary>
        /// This stub drops the enabled and tag arguments, whereas DevExpress keeps them in the
        /// item's Enabled and Tag properties.
        /// </summary>
        public RadioGroupItem(object value, string description, bool enabled, object tag)
            : this(value, description)
        {
        }
    }
}

namespace DevExpress.XtraEditors
{
    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class LabelControl : Label
    {
    }

    public class SimpleButton : Button
    {
    }

    public class EditProperties : ISupportInitialize
    {
        public List<RadioGroupItem> Items = new List<RadioGroupItem>();
        public System.EventHandler Initialized;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Initialized?.Invoke(this, System.EventArgs.Empty);
        }
    }

    public class TextEdit : TextBox
    {
        public EditProperties Properties = new EditProperties();
    }

    /// <summary>
    /// One radio button an item, the items laid out in a row
    /// </summary>
    public class RadioGroup : FlowLayoutPanel
    {
        private int m_SelectedIndex = -1;
        public EditProperties Properties = new EditProperties();
        public object EditValue;
        public event System.EventHandler SelectedIndexChanged;

        public RadioGroup()
        {
            Properties.Initialized += (s, e) =>
            {
                foreach (RadioGroupItem item in Properties.Items)
                {
                    RadioButton rb = new RadioButton { Text = item.Description, AutoSize = true };
                    rb.CheckedChanged += (bs, be) => { if (rb.Checked) SelectedIndex = Controls.IndexOf(rb); };
                    Controls.Add(rb);
                }
            };
        }

        public int SelectedIndex
        {
            get { return m_SelectedIndex; }
            // In this stub, setting the index only checks its radio button and raises
            // SelectedIndexChanged, and EditValue is left as it was. In DevExpress, choosing an
            // item sets EditValue to that item's value.
            set
            {
                if (value == m_SelectedIndex)
                    return;
                m_SelectedIndex = value;
                ((RadioButton)Controls[value]).Checked = true;
                SelectedIndexChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }
    }
}

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        public Views.Base.BaseView MainView;
        public List<Views.Base.BaseView> ViewCollection = new List<Views.Base.BaseView>();

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : DataGridViewTextBoxColumn
    {
        public Utils.Options OptionsColumn = new Utils.Options();
        public int VisibleIndex;

        public string Caption
        {
            get { return HeaderText; }
            set { HeaderText = value; }
        }

        public string FieldName
        {
            get { return DataPropertyName; }
            set { DataPropertyName = value; }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component
    {
        public string Name;
        public GridControl GridControl;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>
    /// The view's columns and options go to its grid control when its initialisation ends
    /// </summary>
    public class GridView : Base.BaseView, ISupportInitialize
    {
        public List<GridColumn> Columns = new List<GridColumn>();
        public Utils.Options OptionsBehavior = new Utils.Options(), OptionsCustomization = new Utils.Options(),
            OptionsSelection = new Utils.Options(), OptionsView = new Utils.Options();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            GridControl.Columns.AddRange(Columns.OrderBy(c => c.VisibleIndex).ToArray());
            GridControl.ReadOnly = !OptionsBehavior.Editable;
            GridControl.MultiSelect = OptionsSelection.MultiSelect;
        }

        public int SelectedRowsCount => GridControl.SelectedRows.Count;

        public int[] GetSelectedRows()
        {
            return GridControl.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return GridControl[column.Index, rowHandle].Value;
        }
    }
}
