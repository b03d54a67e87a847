/*
 * Sets up a page that shows a data grid with alternating row styling and adds toolbar items that
 * differ by platform. The constructor must call InitializeComponent first, because dataGrid is
 * only usable once the markup has loaded. Each toolbar item gets its command, and on Android its
 * visibility, from a binding whose source is NameEntry.
 */
using LorroTix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Xamarin.Essentials;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailReportFormView : ContentPage
    {
        public object NameEntry { get; }

        public ExpenseDetailReportFormView()
        {
          InitializeComponent();
          // A count of 2 makes the row styling alternate on every other row.
          dataGrid.AlternationCount = 2;
          dataGrid.GridStyle = new TableStyles();

          BindableToolbarItem toolBarItem = new BindableToolbarItem();
          BindableToolbarItem pdfToolBarItem = new BindableToolbarItem();
          BindableToolbarItem sendItem = new BindableToolbarItem();

          var platform = Device.RuntimePlatform;
          // Only iOS and Android have cases, so any other platform gets no toolbar items.
          switch (platform)
          {
            // iOS gets a single primary icon item that is always visible.
            case Device.iOS:
            {
                toolBarItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "DisplayActionSheetCommand" });
                toolBarItem.IsVisible = true;
                toolBarItem.IconImageSource = "toolbar.png";
                toolBarItem.Order = ToolbarItemOrder.Primary;
                ToolbarItems.Add(toolBarItem);
                break;
            }

            // Android puts two text items in the overflow menu, and both show or hide together
            // through the same ShowCopyPrintButton binding.
            case Device.Android:
            {
                pdfToolBarItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "PDFCommand" });
                pdfToolBarItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton") { Source = NameEntry });
                pdfToolBarItem.Order = ToolbarItemOrder.Secondary;
                pdfToolBarItem.Text = "Download PDF";
                ToolbarItems.Add(pdfToolBarItem);

                sendItem.SetBinding(MenuItem.CommandProperty, new Binding { Source = NameEntry, Path = "SendCommand" });
                sendItem.SetBinding(BindableToolbarItem.IsVisibleProperty, new Binding("ShowCopyPrintButton") { Source = NameEntry });
                sendItem.Order = ToolbarItemOrder.Secondary;
                sendItem.Text = "Send";
                ToolbarItems.Add(sendItem);
                break;
            }
        }
        }

    }
}
