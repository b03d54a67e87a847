/*
 * Builds in code the loader view that the page's pull-to-refresh control shows while it refreshes.
 * The view is a card whose labels bind to fields such as Vendor.Name, Date, DueDate, Number,
 * Status, Currency, NetAmount and BalanceAmount. The constructor first runs InitializeComponent so
 * the XAML-declared PullToRefresh control exists. It then wraps a factory lambda in a DataTemplate
 * and assigns that template to the control's LoaderTemplate. Styles and converters come from
 * Application.Current.Resources by key, and those lookups run each time the template is
 * instantiated, not when the page is constructed.
 */
namespace LorroTix.Views
{
    using System;
    using System.ComponentModel;
    using Syncfusion.ListView.XForms;
    using Syncfusion.SfPullToRefresh.XForms;
    using LorroTix.Entities;
    using LorroTix.Services;
    using LorroTix.State;
    using LorroTix.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseInvoiceListView : ContentPage
    {
        public PurchaseInvoiceListView ()
		{
			// This must run before the LoaderTemplate assignment below, because PullToRefresh is a
			// field created from the XAML; without it that assignment would dereference null.
			InitializeComponent ();

			// The lambda runs each time the control instantiates the template, so every loader
			// gets its own new tree of layouts and labels and no view instances are shared between
			// instantiations.
			DataTemplate loadTemplate = new DataTemplate(() =>
			{
				Grid grid = new Grid();
				grid.VerticalOptions = LayoutOptions.Center;
				grid.RowDefinitions.Add(new RowDefinition { Height = 2 });
				StackLayout linear = new StackLayout()
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal
				};

				#region rectangle loader
				Frame rectLoader = new Frame();
				rectLoader.BackgroundColor = Color.FromRgb(241, 241, 241);
				rectLoader.Margin = new Thickness(1);
				Padding = new Thickness(0);
				// Style lookups cast the result of the ResourceDictionary indexer, so a missing
				// key throws when the template is instantiated rather than when the page is
				// constructed.
				rectLoader.Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutStart"];
				rectLoader.OutlineColor = Color.White;
				rectLoader.Padding = new Thickness(10, 10, 10, 10);
				// Shadow is switched on only when the runtime platform string is exactly Android
				// or UWP; every other platform, iOS included, gets a flat frame.
				rectLoader.HasShadow = Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "UWP" ? true : false;
				Grid rectGrid = new Grid() { RowSpacing = 0, ColumnSpacing = 0 };
				// The card grid has one star-height row; the left block goes into column 0 and the
				// right block into column 1 further down.
				rectGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


                StackLayout myrecordsStack = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal
                };
                StackLayout rectLoadstackLay0 = new StackLayout()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutStart"],
                };
                Label vendorAccLable = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                };
                // A nested path: the label resolves Vendor first, then Name, against whatever
                // binding context the control gives the loader.
                vendorAccLable.SetBinding(Label.TextProperty, "Vendor.Name");
                vendorAccLable.TextColor = Color.Black;
                rectLoadstackLay0.Children.Add(vendorAccLable);
                myrecordsStack.Children.Add(rectLoadstackLay0);

                StackLayout myrecordsStackCL = new StackLayout()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutStart"],
                };

                #region My records Date

                StackLayout myrecordsStackAL1 = new StackLayout()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutStart"],

                };

                Label dtApprovedLable = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                };
                // 140 is only the width the layout may shrink this caption to when space is tight;
                // it does not force the label wider.
                dtApprovedLable.MinimumWidthRequest = 140;
                dtApprovedLable.Text = "Date:";
                dtApprovedLable.TextColor = Color.Green;
                myrecordsStackAL1.Children.Add(dtApprovedLable);

                Label dtApprovedLable_dt = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                };
                // The binding applies the resource converter first and then StringFormat, so the
                // converted value is shown as two-digit day, two-digit month and four-digit year
                // joined by hyphens. Because the converter is fetched with "as", a missing or
                // non-converter resource gives null and the raw Date is formatted directly.
                dtApprovedLable_dt.SetBinding(Label.TextProperty, new Binding() { Path = "Date", Converter = Application.Current.Resources["UtcToLocalDateTimeConverter"] as IValueConverter, StringFormat = "{0:dd-MM-yyyy}" });
                dtApprovedLable_dt.TextColor = Color.Black;
                myrecordsStackAL1.Children.Add(dtApprovedLable_dt);

                myrecordsStackCL.Children.Add(myrecordsStackAL1);

                #endregion My records Date

                #region My records Due date

                StackLayout myrecordsStackAL231 = new StackLayout()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutStart"]
                };

                Label dateLable = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                };

                dateLable.MinimumWidthRequest = 140;
                dateLable.Text = "Due Date:";
                dateLable.TextColor = Color.Green;
                myrecordsStackAL231.Children.Add(dateLable);

                Label dateLable_dt = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                };
                // Same converter and format as the Date label above, applied to DueDate, so both
                // dates on the card read in the same day-month-year layout.
                dateLable_dt.SetBinding(Label.TextProperty, new Binding() { Path = "DueDate", Converter = Application.Current.Resources["UtcToLocalDateTimeConverter"] as IValueConverter, StringFormat = "{0:dd-MM-yyyy}" });
                dateLable_dt.TextColor = Color.Black;

                myrecordsStackAL231.Children.Add(dateLable_dt);
                myrecordsStackCL.Children.Add(myrecordsStackAL231);

                #endregion My records Due date

                myrecordsStack.Children.Add(myrecordsStackCL);

                #region Right Side StackViews (  stacklayout stack1)

                // The right-hand block is end-aligned and top-aligned so it hugs the right edge of
                // column 1 regardless of how wide the left block is.
                StackLayout stack1 = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal
                };
                StackLayout stackLay5 = new StackLayout()
                {
                    Padding = new Thickness(0, 5, 0, 0),
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutEnd"],
                };

                #region Stk numberEx
                StackLayout stackLay7 = new StackLayout()
                {

                    Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutEnd"],
                    Spacing = 3
                };

                Label BillNoLable = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                };

                BillNoLable.SetBinding(Label.TextProperty, "Number");
                BillNoLable.TextColor = Color.Black;
                stackLay7.Children.Add(BillNoLable);

                Label seprateBill = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                };

                // Static separator placed between the bound number and the status text on the same
                // horizontal line.
                seprateBill.Text = " - ";
                seprateBill.TextColor = Color.Black;
                stackLay7.Children.Add(seprateBill);

                Label status = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["LableFont"],
                };

                // Status passes through the EnumDescriptionConverter resource; if that lookup
                // yields null, the binding falls back to showing the value's default string form.
                status.SetBinding(Label.TextProperty, new Binding() { Path = "Status", Converter = Application.Current.Resources["EnumDescriptionConverter"] as IValueConverter });
                status.TextColor = Color.OrangeRed;
                stackLay7.Children.Add(status);
                stackLay5.Children.Add(stackLay7);

                #endregion Stk numberEx

                #region Stk Net

                StackLayout stackLay8 = new StackLayout()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutEnd"],
                    Spacing = 3,
                };
                Label netLable = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                    TextColor = Color.Green,
                    Text = "Net:",
                    VerticalTextAlignment = TextAlignment.End,

                };
                stackLay8.Children.Add(netLable);

                Label currencyNetLable = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                };

                // The currency label sits between the "Net:" caption and the amount; the same
                // converter is reused for the balance line so both show the currency the same way.
                currencyNetLable.SetBinding(Label.TextProperty, new Binding() { Path = "Currency", Converter = Application.Current.Resources["LocalCurrencyConverter"] as IValueConverter });
                stackLay8.Children.Add(currencyNetLable);

                Label netLable_ValueNT = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                    TextColor = Color.Black,
                    Behaviors = {
                        new Behaviors.DecimalFormatBehavior()
                        {
                            // The StringFormat is a two-section .NET custom numeric format: the
                            // first section covers positive and zero values, the second covers
                            // negatives, with parentheses in place of a minus sign. For example,
                            // 1234.5 formats as "1,234.50 " and -1234.5 as "(1,234.50 )".
                            Format = "#,##0.00",
                            StringFormat = "{0:#,##0.00 ;(#,##0.00 )}",
                            ZeroReplace = "-",
                        }
                    }
                };

                // The binding target is the behavior's TextProperty, not Label.TextProperty.
                // NetAmount therefore reaches this label only through DecimalFormatBehavior, after
                // passing through the DecimalConverter resource.
                netLable_ValueNT.SetBinding(LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, new Binding() { Path = "NetAmount", Converter = Application.Current.Resources["DecimalConverter"] as IValueConverter });
                stackLay8.Children.Add(netLable_ValueNT);
                stackLay5.Children.Add(stackLay8);

                #endregion Stk Net

                #region Stk Balance

                StackLayout stackLay9 = new StackLayout()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["StackLayoutEnd"],
                    Spacing = 3,
                };
                Label balanceLable = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                    TextColor = Color.Green,
                    Text = "Bal:",
                };
                stackLay9.Children.Add(balanceLable);

                // Balance currency and value are orange while the net line stays black, so the two
                // amounts are told apart by colour as well as by caption.
                Label currencyBalanceLable = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                    TextColor = Color.Orange
                };
                currencyBalanceLable.SetBinding(Label.TextProperty, new Binding() { Path = "Currency", Converter = Application.Current.Resources["LocalCurrencyConverter"] as IValueConverter });
                stackLay9.Children.Add(currencyBalanceLable);

                Label balanceLable_Value = new Label()
                {
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["HeadingLableFont"],
                    TextColor = Color.Orange,
                    Behaviors =
                    {
                        new Behaviors.DecimalFormatBehavior()
                        {
                            Format = "#,##0.00",
                            StringFormat = "{0:#,##0.00 ;(#,##0.00 )}",
                            ZeroReplace = "-",
                        }
                    }
                };
                // Same target and converter pattern as the net amount, but bound to BalanceAmount,
                // so the two lines differ only in source field and colour.
                balanceLable_Value.SetBinding(LorroTix.Behaviors.DecimalFormatBehavior.TextProperty, new Binding() { Path = "BalanceAmount", Converter = Application.Current.Resources["DecimalConverter"] as IValueConverter });
                stackLay9.Children.Add(balanceLable_Value);

                stackLay5.Children.Add(stackLay9);

                #endregion Stk Balance

                stack1.Children.Add(stackLay5);

                #endregion Right Side StackViews (  stacklayout stack1)
                // Grid.Children.Add(view, column, row): left details go in column 0 and the
                // right-hand block in column 1, both in the single row.
                rectGrid.Children.Add(myrecordsStack, 0, 0);
                rectGrid.Children.Add(stack1, 1, 0);
				rectLoader.Content = rectGrid;
				// The card sits inside a horizontally centered StackLayout, which in turn is the
				// only child of the outer vertically centered grid.
				linear.Children.Add(rectLoader);

				#endregion rectangle loader
				grid.Children.Add(linear);
				return grid;
			});
			// The template is assigned here, once, in the constructor, after it is fully defined;
			// the lambda itself does not run until the control instantiates the loader.
			this.PullToRefresh.LoaderTemplate = loadTemplate;
		}
    }
}
