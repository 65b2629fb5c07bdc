/*
 * Builds a read-only DevExpress grid inside a PopupContainerControl, so that a popup container
 * editor can show it as a lookup list. The constructor creates the grid first, because the columns
 * are added to its view and the container takes the grid as its child. Columns come from a
 * dictionary of field name to caption and are shown in the dictionary's enumeration order.
 * Clicking the grid or pressing Enter closes the popup of the editor that currently owns the
 * container.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{ 
    public class GridLookupFactory
    {
        private PopupContainerControl containerControl;
        private DevExpress.XtraGrid.GridControl grdControl;
        private DevExpress.XtraGrid.Views.Grid.GridView view;

        /// <summary>
        /// An editor uses this container as its popup control. Setting a different container does
        /// not move the grid, but the close handlers act on whichever container is set at that
        /// moment.
        /// </summary>
        public PopupContainerControl ContainerControl
        {
            get { return containerControl; }
            set { containerControl = value; }
        }
        
        public GridLookupFactory(Dictionary<string, string> columns, object datasource)
        {
            InitGridControl(datasource);
            InitColumns(columns);
            InitContainerControl();
        }

        private void InitContainerControl()
        {
            containerControl = new PopupContainerControl();
            containerControl.Controls.Add(grdControl);
            containerControl.Name = "containerControl ";
            containerControl.Size = new System.Drawing.Size(260, 100);
        }

        private void InitGridControl(object datasource)
        {
            grdControl = new DevExpress.XtraGrid.GridControl();
            view = new DevExpress.XtraGrid.Views.Grid.GridView();

            grdControl.Dock = System.Windows.Forms.DockStyle.Fill;
            grdControl.Location = new System.Drawing.Point(0, 0);
            grdControl.MainView = view;
            grdControl.Name = "grdControl";
            grdControl.Size = new System.Drawing.Size(327, 183);
            grdControl.TabIndex = 0;
            grdControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.view});
            grdControl.LookAndFeel.UseDefaultLookAndFeel = false;
            grdControl.LookAndFeel.SkinName = "Blue";
               

            view.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            view.GridControl = grdControl;
            view.Name = "view";
            // With editing off, a click selects a row and the click handler can close the popup.
            view.OptionsBehavior.Editable = false;
            view.OptionsSelection.EnableAppearanceFocusedCell = false;
            // The auto filter row lets the user type to narrow the list, and the filter panel is
            // never shown.
            view.OptionsView.ShowAutoFilterRow = true;
            view.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            view.OptionsView.ShowGroupPanel = false;
            view.Click += new EventHandler(this.view_Click);
            view.KeyDown += new System.Windows.Forms.KeyEventHandler(view_KeyDown);
             // This must be set before DataSource so that the view shows only the dictionary's
             // columns and does not create one for every field of the data source.
             view.OptionsBehavior.AutoPopulateColumns = false;
            grdControl.DataSource = datasource;
            view.FocusedRowHandle = -1;
        }

        private void InitColumns(Dictionary<string, string> columns)
        {
            int index = 0;
            foreach(string key in columns.Keys)
            {
                var gridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
                gridColumn.Caption = columns[key];
                gridColumn.FieldName = key;
                // For example, key "Code" with value "Codice" gives a column named "colCode" that
                // binds field Code and has the caption "Codice".
                gridColumn.Name = "col" + key;
                gridColumn.Visible = true;
                gridColumn.VisibleIndex = index;
                view.Columns.Add(gridColumn);
                index++;
            }
        }

        private void view_Click(object sender, EventArgs e)
        {
            // OwnerEdit is the editor showing this container; closing its popup means a single
            // click both picks the row and dismisses the list.
            containerControl.PopupContainerProperties.PopupControl.OwnerEdit.ClosePopup();
        }

        private void view_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only Return closes the popup; other keys stay with the grid, for example typing into
            // the auto filter row.
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
                containerControl.PopupContainerProperties.PopupControl.OwnerEdit.ClosePopup();
        }
    }
}
