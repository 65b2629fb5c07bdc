// Stands in for DevExpress.XtraGrid (GridControl, GridView, GridColumn and their options):
// a read-only DataGridView with an auto-filter row above it. The grid binds straight to the data
// source through the parent's BindingContext, and the focused row is the CurrencyManager position.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Visible and VisibleIndex are independent here, and a column shows only when Visible is
        /// true and VisibleIndex is not negative. In DevExpress the two are linked, and setting
        /// Visible to true gives the column a VisibleIndex.
        /// </summary>
        public int VisibleIndex { get; set; } = -1;
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        internal event EventHandler Changed;
        /// <summary>
        /// Only Add or Insert rebuilds the grid. Removing, replacing or clearing columns, or
        /// changing a column after it was added, leaves the shown grid as it was until MainView or
        /// DataSource is set again. DevExpress updates its view on those changes.
        /// </summary>
        protected override void InsertItem(int index, GridColumn item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, Never }

    public abstract class BaseView : Component
    {
        public string Name { get; set; }
    }

    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views)
        {
            foreach (BaseView view in views)
                Add(view);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        /// <summary>
        /// This stub stores the option and never reads it.
        /// </summary>
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class GridOptionsView
    {
        public bool ShowAutoFilterRow { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        /// <summary>
        /// This stub never reads ShowGroupPanel or ShowFilterPanelMode and never draws a group
        /// panel. DevExpress shows its group panel when ShowGroupPanel is true.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
    }

    /// <summary>Columns, options and events of the grid it is assigned to.</summary>
    public class GridView : BaseView
    {
        private GridControl gridControl;
        private int focusedRowHandle;

        public GridView()
        {
            OptionsBehavior = new GridOptionsBehavior();
            OptionsSelection = new GridOptionsSelection();
            OptionsView = new GridOptionsView();
            Columns = new GridColumnCollection();
            Columns.Changed += delegate { if (gridControl != null) gridControl.Rebuild(); };
        }

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                gridControl = value;
                if (value != null && value.MainView != this)
                    value.MainView = this;
            }
        }

        /// <summary>
        /// This stub stores the style and never reads it.
        /// </summary>
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public GridOptionsBehavior OptionsBehavior { get; private set; }
        public GridOptionsSelection OptionsSelection { get; private set; }
        public GridOptionsView OptionsView { get; private set; }
        public GridColumnCollection Columns { get; private set; }

        /// <summary>The focused row index; negative = no row focused.</summary>
        public int FocusedRowHandle
        {
            // Here the handle is the DataGridView row index, with -1 for no row. In DevExpress,
            // negative handles also mark group rows and special rows such as the auto-filter row.
            get { return gridControl == null ? focusedRowHandle : gridControl.FocusedRow; }
            set
            {
                focusedRowHandle = value;
                if (gridControl != null)
                    gridControl.FocusedRow = value;
            }
        }

        public event EventHandler Click;
        public event KeyEventHandler KeyDown;

        internal void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
        internal void RaiseKeyDown(KeyEventArgs e) { KeyDown?.Invoke(this, e); }
    }
}

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// The grid: a filter row (one box per column, "begins with" on the column text) over a
    /// read-only DataGridView. Not a ContainerControl, so the rows are bound through the
    /// BindingContext of the control that holds it.
    /// </summary>
    public class GridControl : Panel
    {
        private sealed class Grid : DataGridView
        {
            internal GridView View;

            /// <summary>Return goes to the view's KeyDown instead of moving to the next row.</summary>
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if ((keyData & Keys.KeyCode) == Keys.Return && View != null)
                {
                    View.RaiseKeyDown(new KeyEventArgs(keyData));
                    return true;
                }
                return base.ProcessDialogKey(keyData);
            }

            protected override bool ProcessDataGridViewKey(KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Return)
                    return true;
                return base.ProcessDataGridViewKey(e);
            }
        }

        private readonly Grid grid;
        private readonly Panel filterRow;
        private readonly List<TextBox> filterBoxes = new List<TextBox>();
        private GridView mainView;
        private object dataSource;
        private int focusedRow = -1;
        private bool rebuilding;

        public GridControl()
        {
            LookAndFeel = new UserLookAndFeel();
            ViewCollection = new ViewRepositoryCollection();
            grid = new Grid();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.MultiSelect = false;
            grid.BackgroundColor = SystemColors.Window;
            grid.BorderStyle = BorderStyle.None;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.CellClick += delegate { if (mainView != null) mainView.RaiseClick(); };
            grid.KeyDown += delegate(object sender, KeyEventArgs e) { if (mainView != null) mainView.RaiseKeyDown(e); };
            grid.CurrentCellChanged += delegate { SyncPosition(); };
            grid.DataBindingComplete += delegate { if (focusedRow < 0) FocusedRow = -1; };
            grid.ColumnWidthChanged += delegate { PlaceFilterBoxes(); };
            grid.Scroll += delegate { PlaceFilterBoxes(); };
            grid.ColumnHeaderMouseClick += OnColumnHeaderMouseClick;
            filterRow = new Panel();
            filterRow.Dock = DockStyle.Top;
            filterRow.Height = 21;
            filterRow.Visible = false;
            Controls.Add(grid);
            Controls.Add(filterRow);
        }

        /// <summary>
        /// This stub stores the look-and-feel object and never applies it to the grid.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get; private set; }
        public ViewRepositoryCollection ViewCollection { get; private set; }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value as GridView;
                grid.View = mainView;
                if (mainView != null && mainView.GridControl != this)
                    mainView.GridControl = this;
                Rebuild();
            }
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                Rebuild();
            }
        }

        internal int FocusedRow
        {
            get { return grid.CurrentRow == null ? -1 : grid.CurrentRow.Index; }
            set
            {
                focusedRow = value;
                if (value < 0 || value >= grid.Rows.Count)
                {
                    grid.ClearSelection();
                    if (grid.CurrentCell != null && grid.Columns.Count > 0)
                        grid.CurrentCell = null;
                }
                else
                {
                    grid.CurrentCell = grid.Rows[value].Cells[FirstVisibleColumn()];
                }
            }
        }

        private int FirstVisibleColumn()
        {
            foreach (DataGridViewColumn column in grid.Columns)
                if (column.Visible)
                    return column.Index;
            return 0;
        }

        /// <summary>Applies the view's options and columns and binds the data source again.</summary>
        internal void Rebuild()
        {
            GridView view = mainView;
            rebuilding = true;
            grid.DataSource = null;
            grid.Columns.Clear();
            if (view != null)
            {
                grid.ReadOnly = !view.OptionsBehavior.Editable;
                grid.AutoGenerateColumns = view.OptionsBehavior.AutoPopulateColumns;
                List<GridColumn> columns = new List<GridColumn>(view.Columns);
                columns.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
                foreach (GridColumn column in columns)
                {
                    DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
                    c.Name = column.Name;
                    c.HeaderText = column.Caption;
                    c.DataPropertyName = column.FieldName;
                    c.Visible = column.Visible && column.VisibleIndex >= 0;
                    c.SortMode = DataGridViewColumnSortMode.Automatic;
                    grid.Columns.Add(c);
                }
                filterRow.Visible = view.OptionsView.ShowAutoFilterRow;
            }
            grid.DataSource = dataSource;
            rebuilding = false;
            BuildFilterBoxes();
            FocusedRow = focusedRow;
        }

        private void SyncPosition()
        {
            if (grid.CurrentRow == null || dataSource == null || grid.BindingContext == null)
                return;
            focusedRow = grid.CurrentRow.Index;
            BindingManagerBase manager = grid.BindingContext[dataSource];
            if (manager.Position != focusedRow && focusedRow < manager.Count)
                manager.Position = focusedRow;
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            base.OnBindingContextChanged(e);
            FocusedRow = focusedRow;
        }

        private void BuildFilterBoxes()
        {
            foreach (TextBox box in filterBoxes)
                box.Dispose();
            filterBoxes.Clear();
            foreach (DataGridViewColumn column in grid.Columns)
            {
                TextBox box = new TextBox();
                box.Tag = column;
                box.TextChanged += delegate { ApplyFilter(); };
                box.KeyDown += delegate(object sender, KeyEventArgs e)
                {
                    if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Return)
                    {
                        e.Handled = true;
                        grid.Focus();
                        if (grid.Rows.Count > 0 && grid.CurrentRow == null)
                            FocusedRow = 0;
                    }
                };
                filterBoxes.Add(box);
                filterRow.Controls.Add(box);
            }
            PlaceFilterBoxes();
        }

        private void PlaceFilterBoxes()
        {
            if (rebuilding)
                return;
            foreach (TextBox box in filterBoxes)
            {
                DataGridViewColumn column = (DataGridViewColumn)box.Tag;
                Rectangle r = column.Visible && column.Index >= 0 && column.Index < grid.Columns.Count ? grid.GetColumnDisplayRectangle(column.Index, false) : Rectangle.Empty;
                box.Visible = r.Width > 0;
                box.SetBounds(r.X, 0, r.Width, filterRow.Height);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            PlaceFilterBoxes();
        }

        /// <summary>Rows whose column text begins with each filter box's text.</summary>
        private void ApplyFilter()
        {
            // Filtering works only when the data source is a DataView or DataTable. With any other
            // source the filter boxes change nothing, unlike DevExpress, which filters any bound
            // source.
            DataView rows = dataSource as DataView ?? (dataSource is DataTable ? ((DataTable)dataSource).DefaultView : null);
            if (rows == null)
                return;
            StringBuilder filter = new StringBuilder();
            foreach (TextBox box in filterBoxes)
            {
                DataGridViewColumn column = (DataGridViewColumn)box.Tag;
                if (box.Text.Length == 0 || string.IsNullOrEmpty(column.DataPropertyName))
                    continue;
                if (filter.Length > 0)
                    filter.Append(" AND ");
                filter.Append("Convert([").Append(column.DataPropertyName.Replace("]", "\\]")).Append("], 'System.String') LIKE '")
                    .Append(EscapeLike(box.Text)).Append("%'");
            }
            rows.RowFilter = filter.ToString();
        }

        private static string EscapeLike(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\'')
                    sb.Append("''");
                else if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>The column menu; its texts are read from the active grid localizer when it opens.</summary>
        private void OnColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            DataGridViewColumn column = grid.Columns[e.ColumnIndex];
            // The DevExpress column header menu also offers other commands, such as grouping and
            // the column chooser. This stub's menu has only these four items.
            ContextMenuStrip menu = new ContextMenuStrip();
            AddItem(menu, GridStringId.MenuColumnSortAscending, delegate { grid.Sort(column, ListSortDirection.Ascending); });
            AddItem(menu, GridStringId.MenuColumnSortDescending, delegate { grid.Sort(column, ListSortDirection.Descending); });
            AddItem(menu, GridStringId.MenuColumnClearSorting, delegate
            {
                // Clear Sorting likewise acts only on DataView or DataTable sources. For any other
                // source it does nothing.
                DataView rows = dataSource as DataView ?? (dataSource is DataTable ? ((DataTable)dataSource).DefaultView : null);
                if (rows != null)
                    rows.Sort = "";
            });
            AddItem(menu, GridStringId.MenuColumnClearFilter, delegate
            {
                foreach (TextBox box in filterBoxes)
                    box.Text = "";
            });
            menu.Closed += delegate { BeginInvoke((MethodInvoker)menu.Dispose); };
            menu.Show(grid, grid.PointToClient(Cursor.Position));
        }

        private static void AddItem(ContextMenuStrip menu, GridStringId id, Action action)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(GridLocalizer.Active.GetLocalizedString(id));
            item.Click += delegate { action(); };
            menu.Items.Add(item);
        }
    }
}
