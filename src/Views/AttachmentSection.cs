using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace LorroTix.Views
{
    /// <summary>
    /// The attachment section of the document pages whose head is built in code, as
    /// SaleReturnFormView.xaml has it: an "Upload Attachment" button bound to TakeAttachment, and
    /// the list of the document's attachments with the page's item template.
    /// </summary>
    static class AttachmentSection
    {
        /// <summary>attachments is the binding path of the document's Attachments; list is the page's attachmentListView.</summary>
        public static View Create(string attachments, DataTemplate itemTemplate, out SfListView list)
        {
            var takePhoto = new SfButton { Text = "Upload Attachment", BackgroundColor = Color.FromHex("#40DCB2"), Margin = new Thickness(0, 0, 0, 5), Style = (Style)Application.Current.Resources["SfButton"] };
            takePhoto.SetBinding(SfButton.CommandProperty, new Binding("TakeAttachment"));
            list = new SfListView { SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple, ItemTemplate = itemTemplate };
            list.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height"));
            list.SetBinding(SfListView.IsScrollBarVisibleProperty, new Binding("ShowAttachmentScroll", BindingMode.TwoWay));
            list.SetBinding(SfListView.ItemsSourceProperty, new Binding(attachments));
            return new StackLayout
            {
                Children = { takePhoto, new StackLayout { Padding = new Thickness(0, 4, 0, 0), Margin = new Thickness(0, 0, 0, 5), Children = { list } } }
            };
        }
    }
}
