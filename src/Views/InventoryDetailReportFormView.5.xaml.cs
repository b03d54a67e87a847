/*
 * Shows the inventory detail report in a data grid fed through a pager, styling its columns from
 * the report's column definitions. The constructor loads the layout and points the grid's
 * localized strings at the app's localizer. When the binding context becomes an
 * InventoryDetailReportForm, the page subscribes to its NeedRefreshChanged event. Each raise
 * restyles the columns, fixes the row height and gives the form's ReportItems to the pager.
 * Styling picks width and alignment from the mapping name first (.NAME, .NUMBER), otherwise from
 * the Format of the definition column with the same mapping name.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using SyncfusionResources = Resources.SfDataGrid.SfDataGrid;

namespace LorroTix.Views
{
    public partial class InventoryDetailReportFormView : ContentPage
    {
        public InventoryDetailReportFormView(IContainer container)
        {
            InitializeComponent();
            // ResourceManager is set through the type, not through this grid, so every SfDataGrid
            // that resolves these resources afterwards gets the localizer's set; it is reassigned
            // each time the page is built.
            SyncfusionResources.ResourceManager = context => LorroTix.Controls.Localizer.sfDataGridResources;
        }

        protected override void OnBindingContextChanged()
        {
            // The handler is attached on every binding context change that sets an
            // InventoryDetailReportForm; a cleared context or one of another type is left alone.
            InventoryDetailReportForm reportForm = BindingContext as InventoryDetailReportForm;

            if (reportForm != null)
            {
                reportForm.NeedRefreshChanged += ReportForm_NeedRefreshChanged;
            }

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Reads the form from sender rather than from BindingContext, so it styles against the
        /// form that raised the event.
        /// </summary>
        private void ReportForm_NeedRefreshChanged(object sender, EventArgs e)
        {
            InventoryDetailReportForm component = sender as InventoryDetailReportForm;

            // A null DefinitionColumnView leaves the columns and ColumnSizer untouched, but the
            // row height and pager source below are still set.
            List<LorroTix.Data.Definition.DefinitionColumn> definitionColumns = component.DefinitionColumnView;
            this.SetGridColumnPropreties(definitionColumns);
            dataGrid.RowHeight = 45;
            // The items go to the pager, so the grid keeps its PagedSource binding and shows them a
            // page at a time.
            dataPager.Source = component.ReportItems;
        }

        private void SetGridColumnPropreties(List<LorroTix.Data.Definition.DefinitionColumn> definitionColumns)
        {
            if (definitionColumns != null)
            {
                // Only columns already on the grid are styled; a definition with no matching grid
                // column adds nothing.
                foreach (GridColumn column in dataGrid.Columns)
                {
                    // A column shown through a DisplayBinding, such as Quantity, has no mapping name
                    // to match by; it keeps the styling it was built with.
                    if (column.MappingName == null)
                        continue;
                    // The header alignment is carried over as Start or End, otherwise Center. Only
                    // the .NAME branch keeps this value; the later branches recompute or override
                    // it.
                    Xamarin.Forms.TextAlignment headerTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Start)
                        headerTextAlignment = Xamarin.Forms.TextAlignment.Start;
                    if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.End)
                        headerTextAlignment = Xamarin.Forms.TextAlignment.End;

                    // The checks are ordinal, case-sensitive substring tests in this order, so a
                    // mapping name holding both .NAME and .NUMBER is treated as a name column.
                    // Example: PRODUCT.NAME with no width gets '*', start-aligned text and its
                    // existing header alignment.
                    if (column.MappingName.Contains(".NAME"))
                    {
                        // A width already set is kept; only an empty or null one is filled, here
                        // and in every branch below.
                        if (string.IsNullOrEmpty(column.Width))
                            column.Width = "*";
                        column.TextAlignment = Xamarin.Forms.TextAlignment.Start;
                        column.HeaderTextAlignment = headerTextAlignment;
                    }
                    else if (column.MappingName.Contains(".NUMBER"))
                    {
                        if (string.IsNullOrEmpty(column.Width))
                            column.Width = "120";
                        // .NUMBER columns are forced to end alignment for both text and header,
                        // whatever they had before, with width 120 when unset.
                        column.TextAlignment = Xamarin.Forms.TextAlignment.End;
                        column.HeaderTextAlignment = Xamarin.Forms.TextAlignment.End;
                    }
                    else
                    {
                        // Matches by exact MappingName. A missing definition gives an empty
                        // format, which, like any format not named in the cases below (compared
                        // case-sensitively), falls to the default branch.
                        Data.Definition.DefinitionColumn definitionColumn = definitionColumns.Find(x => x.MappingName == column.MappingName);
                        string columnFormat = definitionColumn == null ? string.Empty : definitionColumn.Format;
                        switch (columnFormat)
                        {
                            // Numeric formats fall back to end alignment for text and header,
                            // keeping Start or Center if the column already has it. Example: an
                            // integer column with an empty width and start-aligned text ends with
                            // width 120, text Start, and header End unless it was Start or Center.
                            case "currency":
                            case "integer":
                            case "number":
                                Xamarin.Forms.TextAlignment textAlignment = Xamarin.Forms.TextAlignment.End;
                                if (column.TextAlignment == Xamarin.Forms.TextAlignment.Start)
                                    textAlignment = Xamarin.Forms.TextAlignment.Start;
                                if (column.TextAlignment == Xamarin.Forms.TextAlignment.Center)
                                    textAlignment = Xamarin.Forms.TextAlignment.Center;

                                headerTextAlignment = Xamarin.Forms.TextAlignment.End;
                                if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Start)
                                    headerTextAlignment = Xamarin.Forms.TextAlignment.Start;
                                if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Center)
                                    headerTextAlignment = Xamarin.Forms.TextAlignment.Center;

                                if (String.IsNullOrEmpty(column.Width))
                                    column.Width = "120";
                                column.TextAlignment = textAlignment;
                                column.HeaderTextAlignment = headerTextAlignment;
                                break;
                            // Dates fall back to start-aligned text but an end-aligned header,
                            // with width 150 when unset.
                            case "date":
                                textAlignment = Xamarin.Forms.TextAlignment.Start;
                                if (column.TextAlignment == Xamarin.Forms.TextAlignment.End)
                                    textAlignment = Xamarin.Forms.TextAlignment.End;
                                if (column.TextAlignment == Xamarin.Forms.TextAlignment.Center)
                                    textAlignment = Xamarin.Forms.TextAlignment.Center;

                                headerTextAlignment = Xamarin.Forms.TextAlignment.End;
                                if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Start)
                                    headerTextAlignment = Xamarin.Forms.TextAlignment.Start;
                                if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Center)
                                    headerTextAlignment = Xamarin.Forms.TextAlignment.Center;

                                if (string.IsNullOrEmpty(column.Width))
                                    column.Width = "150";
                                column.TextAlignment = textAlignment;
                                column.HeaderTextAlignment = headerTextAlignment;
                                break;
                            default:
                                // Without a known format, mapping names ending in DATE_MODIFIED or
                                // DATE_MODIFIED_UTC get the same treatment as the date format.
                                if (column.MappingName.EndsWith("DATE_MODIFIED") || column.MappingName.EndsWith("DATE_MODIFIED_UTC"))
                                {
                                    textAlignment = Xamarin.Forms.TextAlignment.Start;
                                    if (column.TextAlignment == Xamarin.Forms.TextAlignment.End)
                                        textAlignment = Xamarin.Forms.TextAlignment.End;
                                    if (column.TextAlignment == Xamarin.Forms.TextAlignment.Center)
                                        textAlignment = Xamarin.Forms.TextAlignment.Center;

                                    headerTextAlignment = Xamarin.Forms.TextAlignment.End;
                                    if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Start)
                                        headerTextAlignment = Xamarin.Forms.TextAlignment.Start;
                                    if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Center)
                                        headerTextAlignment = Xamarin.Forms.TextAlignment.Center;

                                    if (string.IsNullOrEmpty(column.Width))
                                        column.Width = "150";
                                    column.TextAlignment = textAlignment;
                                    column.HeaderTextAlignment = headerTextAlignment;
                                }
                                else if (column.MappingName.EndsWith("TIME_START") || column.MappingName.EndsWith("TIME_END"))
                                {
                                    textAlignment = Xamarin.Forms.TextAlignment.End;
                                    if (column.TextAlignment == Xamarin.Forms.TextAlignment.Start)
                                        textAlignment = Xamarin.Forms.TextAlignment.Start;
                                    if (column.TextAlignment == Xamarin.Forms.TextAlignment.Center)
                                        textAlignment = Xamarin.Forms.TextAlignment.Center;

                                    headerTextAlignment = Xamarin.Forms.TextAlignment.End;
                                    if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Start)
                                        headerTextAlignment = Xamarin.Forms.TextAlignment.Start;
                                    if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Center)
                                        headerTextAlignment = Xamarin.Forms.TextAlignment.Center;

                                    if (string.IsNullOrEmpty(column.Width))
                                        column.Width = "150";
                                    column.TextAlignment = textAlignment;
                                    column.HeaderTextAlignment = headerTextAlignment;
                                }
                                else
                                {
                                    // Every other column falls back to start alignment for text
                                    // and header and takes '*' when it has no width.
                                    textAlignment = Xamarin.Forms.TextAlignment.Start;
                                    if (column.TextAlignment == Xamarin.Forms.TextAlignment.End)
                                        textAlignment = Xamarin.Forms.TextAlignment.End;
                                    if (column.TextAlignment == Xamarin.Forms.TextAlignment.Center)
                                        textAlignment = Xamarin.Forms.TextAlignment.Center;

                                    headerTextAlignment = Xamarin.Forms.TextAlignment.Start;
                                    if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.End)
                                        headerTextAlignment = Xamarin.Forms.TextAlignment.End;
                                    if (column.HeaderTextAlignment == Xamarin.Forms.TextAlignment.Center)
                                        headerTextAlignment = Xamarin.Forms.TextAlignment.Center;

                                    if (string.IsNullOrEmpty(column.Width))
                                        column.Width = "*";
                                    column.TextAlignment = textAlignment;
                                    column.HeaderTextAlignment = headerTextAlignment;
                                }
                                break;
                        }
                    }
                }

                // Set only when definitions were given, after all widths are assigned. None turns
                // off the grid's automatic column sizing, so the widths set or kept above are the
                // ones used.
                dataGrid.ColumnSizer = ColumnSizer.None;
            }
        }
    }
}
