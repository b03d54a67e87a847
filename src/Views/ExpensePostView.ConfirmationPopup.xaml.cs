/*
 * Builds the view templates for a confirmation popup on the expense posting page: a bold, centred
 * header title and a grey body label on white. Each template creates new views whose text and
 * visibility bind by property name to whatever binding context the popup gives them.
 */
using Xamarin.Forms;


namespace LorroTix.Views
{
    public partial class ExpensePostView : ContentPage
    {
        private DataTemplate CreateConfirmationPopupHeaderTemplate()
        {
            // The lambda runs each time the template is instantiated, so every popup gets its own
            // label and layout rather than sharing one.
            return new DataTemplate(() =>
            {
                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black
                };
                // String paths are not checked at compile time, so renaming the bound property
                // leaves this title blank without an error.
                titleLabel.SetBinding(Label.TextProperty, "ConfirmationPopupTitle");

                // Left padding of 20 matches the content stack below.
                var headerLayout = new StackLayout
                {
                    Padding = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                headerLayout.Children.Add(titleLabel);
                return headerLayout;
            });
        }

        private DataTemplate CreateConfirmationPopupContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var contentLabel = new Label
                {
                    BackgroundColor = Color.White,
                    FontSize = 16,
                    TextColor = Color.Gray
                };
                // Visibility binds separately from text, so the body can be hidden while the
                // header still shows.
                contentLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowConfirmationPopupContent");
                contentLabel.SetBinding(Label.TextProperty, "ConfirmationPopupContent");

                // The body label sits in a horizontal row.
                var stack = new StackLayout
                {
                    StyleId = "stack",
                    Padding = new Thickness(20, 10, 5, 5),
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal
                };
                stack.Children.Add(contentLabel);
                return stack;
            });
        }
    }
}
