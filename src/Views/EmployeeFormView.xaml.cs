/*
 * Builds an employee edit form in code: a scrolling page with a General section and an Address
 * section, each an expander of labelled inputs. Every input binds by path to the page's
 * BindingContext, so the page holds no employee data itself; Save and Cancel bind to commands
 * there too. Static helper factories wrap each input in an SfTextInputLayout styled from
 * application-level resources, so those styles must be present before the page is built.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using LorroTix.Converters;
using LorroTix.Extensions;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Expander;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.XForms.TextInputLayout;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmployeeFormView : ContentPage
	{
		private SfTextInputLayout name;
		/// <summary>
		/// The mask groups 13 digit positions as 5, 7 and 1, matching the helper text shown under
		/// the field.
		/// </summary>
		private SfMaskedEdit CNIC;
		private SfMaskedEdit zip;
		private SfMaskedEdit phone;

		public EmployeeFormView()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The converters are passed straight into the Name bindings, and the resource dictionary
        /// also exposes them by key. The currency picker is enabled by ShowEntry and shown by
        /// MultiCurrencyEnable, so it can be visible but locked.
        /// </summary>
        private void InitializeComponent()
        {
            var firstValidationErrorConverter = new FirstValidationErrorConverter();
            var validPropertyConverter = new ValidPropertyConverter();
            Resources = new ResourceDictionary
            {
                { "FirstValidationErrorConverter", firstValidationErrorConverter },
                { "BooleanConverter", new BooleanConverter() },
                { "ValidPropertyConverter", validPropertyConverter }
            };

            this.SetBinding(TitleProperty, "PageTitle");

            var cancelItem = new ToolbarItem { Text = "Cancel" };
            cancelItem.SetBinding(MenuItem.CommandProperty, "CancelCommand");
            if (Device.RuntimePlatform == Device.UWP)
                cancelItem.Icon = "cancel.png";
            ToolbarItems.Add(cancelItem);

            var saveItem = new ToolbarItem { Text = "Save" };
            saveItem.SetBinding(MenuItem.CommandProperty, "SaveCommand");
            if (Device.RuntimePlatform == Device.UWP)
                saveItem.Icon = "save.png";
            ToolbarItems.Add(saveItem);

            var idEntry = new Entry { IsVisible = false };
            idEntry.SetBinding(Entry.TextProperty, "Employee.Id");

            // General section
            var nameEntry = new Entry();
            nameEntry.SetBinding(Entry.TextProperty, "Employee.Name", BindingMode.TwoWay);
            name = CreateInputLayout("Name", nameEntry);
            name.SetBinding(SfTextInputLayout.ErrorTextProperty, new Binding("Employee.ValidationErrors[Name]", converter: firstValidationErrorConverter));
            name.ErrorColor = Color.Red;
            name.SetBinding(SfTextInputLayout.HasErrorProperty, new Binding("Employee.ValidationErrors[Name]", converter: validPropertyConverter));
            name.ContainerBackgroundColor = Color.White;

            var departmentLayout = CreateInputLayout("Department", CreateComboBox("DepartmentList", "SelectedDepartment"));
            departmentLayout.Margin = new Thickness(0, 0, 0, 5);

            var designationLayout = CreateInputLayout("Designation", CreateComboBox("DesignationList", "SelectedDesignation"));
            designationLayout.Margin = new Thickness(0, 0, 0, 5);

            var currencyComboBox = CreateComboBox("CurrencyList", "SelectedCurrency");
            currencyComboBox.SetBinding(VisualElement.IsEnabledProperty, "ShowEntry");
            var currencyLayout = CreateInputLayout("Currency", currencyComboBox);
            currencyLayout.HelperText = "(Cannot be changed once Employee created.)";
            currencyLayout.ShowHelperText = true;
            currencyLayout.ErrorColor = Color.FromHex("#FFAF26");
            currencyLayout.SetBinding(VisualElement.IsVisibleProperty, "MultiCurrencyEnable");
            currencyLayout.Margin = new Thickness(0, 0, 0, 5);

            CNIC = new SfMaskedEdit { Keyboard = Keyboard.Numeric, Mask = "00000 0000000 0" };
            CNIC.SetBinding(SfMaskedEdit.ValueProperty, "Employee.CNIC", BindingMode.TwoWay);
            var cnicLayout = CreateInputLayout("CNIC", CNIC);
            cnicLayout.HelperText = "Enter 13 digits without (-)";
            cnicLayout.ContainerBackgroundColor = Color.White;
            cnicLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            var generalFields = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(12, 10, 12, 12)
            };
            generalFields.Children.Add(name);
            generalFields.Children.Add(departmentLayout);
            generalFields.Children.Add(designationLayout);
            generalFields.Children.Add(currencyLayout);
            generalFields.Children.Add(cnicLayout);
            generalFields.Children.Add(CreateDateLayout("Date of birth", "Employee.DateOfBirth"));
            generalFields.Children.Add(CreateDateLayout("Date Of Joining", "Employee.DateOfJoining"));
            generalFields.Children.Add(CreateDateLayout("Date of Resignation", "Employee.DateOfResignation"));

            var generalContent = new StackLayout { BackgroundColor = Color.White };
            generalContent.Children.Add(CreateSeparator(0.6));
            generalContent.Children.Add(generalFields);

            var generalExpander = CreateExpander("usericon.png", "General", generalContent);
            generalExpander.IsExpanded = true;

            // Address section
            zip = new SfMaskedEdit { Keyboard = Keyboard.Numeric, Mask = "000 000 000" };
            zip.SetBinding(SfMaskedEdit.ValueProperty, "Employee.Zip", BindingMode.TwoWay);
            var zipLayout = CreateInputLayout("Zip", zip);
            zipLayout.ContainerBackgroundColor = Color.White;
            zipLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            var stateLayout = CreateEntryLayout("State", "Employee.State");
            stateLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            var stateZipRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stateZipRow.Children.Add(stateLayout);
            stateZipRow.Children.Add(zipLayout);

            phone = new SfMaskedEdit { Keyboard = Keyboard.Numeric, Mask = "0000 0000000" };
            phone.SetBinding(SfMaskedEdit.ValueProperty, "Employee.Phone", BindingMode.TwoWay);
            var phoneLayout = CreateInputLayout("Phone", phone);
            phoneLayout.ContainerBackgroundColor = Color.White;

            var customFieldsRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            customFieldsRow.Children.Add(CreateCustomFieldLayout("TextField1Caption", "Employee.TextField1Value"));
            customFieldsRow.Children.Add(CreateCustomFieldLayout("TextField2Caption", "Employee.TextField2Value"));

            var addressFields = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(12, 10, 12, 12)
            };
            addressFields.Children.Add(CreateEntryLayout("Address Line 1", "Employee.Address1"));
            addressFields.Children.Add(CreateEntryLayout("Address Line 2", "Employee.Address2"));
            addressFields.Children.Add(CreateEntryLayout("City", "Employee.City"));
            addressFields.Children.Add(stateZipRow);
            addressFields.Children.Add(CreateInputLayout("Country", CreateComboBox("CountryList", "SelectedCountry")));
            addressFields.Children.Add(CreateEntryLayout("Email", "Employee.Email"));
            addressFields.Children.Add(CreateEntryLayout("Contact Person", "Employee.ContactPerson"));
            addressFields.Children.Add(phoneLayout);
            addressFields.Children.Add(CreateEntryLayout("Fax", "Employee.Fax", Keyboard.Numeric));
            addressFields.Children.Add(customFieldsRow);

            var addressContent = new StackLayout { BackgroundColor = Color.White };
            addressContent.Children.Add(CreateSeparator(0.7));
            addressContent.Children.Add(addressFields);

            var addressExpander = CreateExpander("InvoiceLocation.png", "Address", addressContent);

            var pageLayout = new StackLayout { Padding = new Thickness(0, 10, 0, 10) };
            pageLayout.Children.Add(idEntry);
            pageLayout.Children.Add(generalExpander);
            pageLayout.Children.Add(addressExpander);

            Content = new ScrollView
            {
                BackgroundColor = Color.FromHex("#EDF2F5"),
                Content = pageLayout
            };
        }

        private static Style AppStyle(string key)
        {
            // A missing key or a non-Style value fails here, which happens while the page is being
            // built.
            return (Style)Application.Current.Resources[key];
        }

        private static SfTextInputLayout CreateInputLayout(string hint, View inputView)
        {
            return new SfTextInputLayout
            {
                Style = AppStyle("sftextInputLayoutStyle"),
                Hint = hint,
                InputView = inputView
            };
        }

        /// <summary>
        /// A null keyboard leaves the Entry's default keyboard in place, as every caller except Fax
        /// does.
        /// </summary>
        private static SfTextInputLayout CreateEntryLayout(string hint, string valuePath, Keyboard keyboard = null)
        {
            var entry = new Entry();
            if (keyboard != null)
                entry.Keyboard = keyboard;
            entry.SetBinding(Entry.TextProperty, valuePath, BindingMode.TwoWay);
            var layout = CreateInputLayout(hint, entry);
            layout.ContainerBackgroundColor = Color.White;
            return layout;
        }

        /// <summary>
        /// The hint is bound rather than fixed, so the caption for a custom field such as
        /// TextField1Caption comes from the bound object.
        /// </summary>
        private static SfTextInputLayout CreateCustomFieldLayout(string captionPath, string valuePath)
        {
            var entry = new Entry { Keyboard = Keyboard.Numeric };
            entry.SetBinding(Entry.TextProperty, valuePath, BindingMode.TwoWay);
            var layout = new SfTextInputLayout
            {
                Style = AppStyle("sftextInputLayoutStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ContainerBackgroundColor = Color.White,
                InputView = entry
            };
            // The bound hint takes the place of the hint that CreateInputLayout would otherwise
            // set as a fixed string.
            layout.SetBinding(SfTextInputLayout.HintProperty, captionPath);
            return layout;
        }

        private static SfTextInputLayout CreateDateLayout(string hint, string datePath)
        {
            var picker = new NullableDatePicker();
            // A two-way binding on NullableDate writes the picked date back to the bound path.
            picker.SetBinding(NullableDatePicker.NullableDateProperty, datePath, BindingMode.TwoWay);
            return CreateInputLayout(hint, picker);
        }

        /// <summary>
        /// DisplayMemberPath is "Name", so each item in the bound list needs a Name property to
        /// show text, and the selection is written back two-way.
        /// </summary>
        private static SfComboBox CreateComboBox(string listPath, string selectedPath)
        {
            var comboBox = new SfComboBox
            {
                Style = AppStyle("SfComboBoxStyle"),
                DisplayMemberPath = "Name",
                HeightRequest = 55
            };
            comboBox.SetBinding(SfComboBox.DataSourceProperty, listPath);
            comboBox.SetBinding(SfComboBox.SelectedItemProperty, selectedPath, BindingMode.TwoWay);
            return comboBox;
        }

        private static BoxView CreateSeparator(double height)
        {
            return new BoxView
            {
                HeightRequest = height,
                Color = Color.FromHex("#D1DBE1"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        private static SfExpander CreateExpander(string icon, string title, View content)
        {
            return new SfExpander
            {
                HeaderIconPosition = IconPosition.Start,
                BackgroundColor = Color.White,
                HeaderBackgroundColor = Color.White,
                AnimationDuration = 200,
                Header = CreateExpanderHeader(icon, title),
                Content = content
            };
        }

        /// <summary>
        /// A single 50-unit row holds the icon in a 35-unit column 0 and the title in a star-sized
        /// column 1.
        /// </summary>
        private static Grid CreateExpanderHeader(string icon, string title)
        {
            var header = new Grid();
            header.RowDefinitions.Add(new RowDefinition { Height = 50 });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            header.Children.Add(new Image
            {
                Source = icon,
                Margin = new Thickness(3),
                Aspect = Aspect.AspectFit
            });

            var titleLabel = new Label
            {
                TextColor = Color.FromHex("#495F6E"),
                Text = title,
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(titleLabel, 1);
            header.Children.Add(titleLabel);

            return header;
        }
	}
}
