/*
 * Builds, in code rather than markup, the cell template for a ContentPage's list of transfer
 * records. The factory lambda runs for each cell the list creates. It nests a Frame, two Grids and
 * a vertical StackLayout whose rows mostly pair a caption label with a value label. Every value
 * label is bound by property name to the cell's binding context, using names taken from ORDER_HDR,
 * so the items must expose those properties. Shared styles are looked up in the application
 * resources, so those keys must exist before the first cell is built.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel.DataAnnotations;
using Syncfusion.ListView.XForms;
using LorroTix.ViewModels;
using LorroTix.Behaviors;
using LorroTix.Views.TransferOut;
using LorroTix.Models;
using Plugin.Settings;
using Syncfusion.SfPullToRefresh.XForms;

namespace LorroTix.Views.TransferIn
{
    public partial class TransferInListView : ContentPage
    {
        /// <summary>
        /// Because the template wraps a factory, each cell gets its own view tree and its own
        /// converter instances, and nothing below is shared between cells. The field is not static,
        /// so each page instance holds its own template object.
        /// </summary>
        readonly DataTemplate LoadDataTemplate = new DataTemplate(() =>
        {
            #region Cell
            var cell = new ViewCell();

            // The shadow is turned on only on Android and UWP. On every other platform the frame
            // shows just its white outline.
            var frame = new Frame()
            {
                Margin = 1,
                Padding = 1,
                HasShadow = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP,
                OutlineColor = Color.White,
                CornerRadius = 2
            };
            // The outer grid supplies the 10-unit padding on every side, between the frame border
            // and the content.
            var grid = new Grid()
            {
                Padding = new Thickness(10, 10, 10, 10),
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };
            // Star columns split the width equally whether or not they hold content, and the stack
            // is placed only in column 0, so it gets half of this grid's width.
            var mainGrid = new Grid()
            {
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // subGrid centres mainGrid vertically inside the padded grid, and its single star row
            // lets mainGrid fill that row.
            var subGrid = new Grid()
            {
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            // **---1. 创建主 StackLayout (Vertical)---**
            var mainStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            mainGrid.Children.Add(mainStackLayout, 0, 0);
            #region  // **---Item 1: From---**
            // The resource indexer runs when a cell is built, not when the page is constructed. A
            // missing "StackLayoutStart" or "LableFont" entry therefore fails on the first cell.
            var item1StackLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["StackLayoutStart"],
            };

            item1StackLayout.Children.Add(new Label()
            {
                Style = (Style)Application.Current.Resources["LableFont"],
                Text = "From:",
                TextColor = Color.Black,
            });
            var fromWarehouseNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Caption"),
            };
            // The binding path is a plain string resolved against the cell's binding context at
            // runtime. nameof only keeps that string in step with ORDER_HDR if the property is
            // renamed.
            fromWarehouseNameLabel.SetBinding(Label.TextProperty, new Binding(nameof(ORDER_HDR.FromWarehouseName)));
            fromWarehouseNameLabel.TextColor = Color.Black;
            item1StackLayout.Children.Add(fromWarehouseNameLabel);
            mainStackLayout.Children.Add(item1StackLayout);
            #endregion

            #region // **---Item 2: To---**
            var item2StackLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["StackLayoutStart"],
            };

            item2StackLayout.Children.Add(new Label()
            {
                Style = (Style)Application.Current.Resources["LableFont"],
                Text = "To:",
                TextColor = Color.Black,
            });
            var toWarehouseNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Caption"),
            };
            toWarehouseNameLabel.SetBinding(Label.TextProperty, new Binding(nameof(ORDER_HDR.ToWarehouseName)));
            toWarehouseNameLabel.TextColor = Color.Black;
            item2StackLayout.Children.Add(toWarehouseNameLabel);
            mainStackLayout.Children.Add(item2StackLayout);
            #endregion

            #region  //  **---Item 3: Reference---**
            var item3StackLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["StackLayoutStart"],
            };

            item3StackLayout.Children.Add(new Label()
            {
                Style = (Style)Application.Current.Resources["LableFont"],
                Text = "Reference:",
                TextColor = Color.Black,
            });
            var referenceLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Caption")
            };
            referenceLabel.SetBinding(Label.TextProperty, new Binding(nameof(ORDER_HDR.Reference)));
            referenceLabel.TextColor = Color.Black;
            item3StackLayout.Children.Add(referenceLabel);
            mainStackLayout.Children.Add(item3StackLayout);
            #endregion

            #region  //  **---Item 4: Date and Number---**
            var item4StackLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["StackLayoutStart"],
            };

            item4StackLayout.Children.Add(new Label()
            {
                Style = (Style)Application.Current.Resources["LableFont"],
                Text = "Date:",
                TextColor = Color.Green,
            });
            var dateLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Caption")
            };
            // The converter runs before StringFormat, so the value already shifted to local time
            // is what gets formatted. It shows as a two-digit day, a two-digit month and a
            // four-digit year, joined by hyphens.
            dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(ORDER_HDR.Date), converter: new UtcToLocalDateTimeConverter(), stringFormat: "{0:dd-MM-yyyy}"));
            dateLabel.TextColor = Color.Black;
            item4StackLayout.Children.Add(dateLabel);
            // An unbound separator that sits between the date and the number on the same row.
            item4StackLayout.Children.Add(new Label()
            {
                FontSize=16,
                Style = (Style)Application.Current.Resources["LableFont"],
                Text = "||",
                TextColor = Color.Black,
            });
            var numberLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Caption")
            };
            numberLabel.SetBinding(Label.TextProperty, new Binding(nameof(ORDER_HDR.Number)));
            numberLabel.TextColor = Color.Black;
            item4StackLayout.Children.Add(numberLabel);
            mainStackLayout.Children.Add(item4StackLayout);
            #endregion

            #region  **---Item 5: T.O. Number---**
            var item5StackLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["StackLayoutStart"],
            };
            var labelRef = new Label()
            {
                Style = (Style)Application.Current.Resources["LableFont"],
                Text = "T.O. #: ",
                TextColor = Color.Green,
            };
            // Only this caption's visibility follows TransferOutIsVisible. The number label beside
            // it has no visibility binding and shows whatever its own binding yields.
            labelRef.SetBinding(Label.IsVisibleProperty, new Binding(nameof(ORDER_HDR.TransferOutIsVisible)));
            item5StackLayout.Children.Add(labelRef);
            var transferOutNumberLabel = new Label { FontAttributes = FontAttributes.Bold, FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Caption") };
            // The dotted path first reads TransferOut from the context and then Number from that
            // object. The text tracks changes at either step when the objects raise change
            // notifications.
            transferOutNumberLabel.SetBinding(Label.TextProperty, new Binding($"{nameof(ORDER_HDR.TransferOut)}.Number"));
            transferOutNumberLabel.TextColor = Color.Black;
            item5StackLayout.Children.Add(transferOutNumberLabel);
            mainStackLayout.Children.Add(item5StackLayout);
            #endregion

            #region

            //**---Item 6: Total and Status---**
            var item6StackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Style = (Style)Application.Current.Resources["StackLayoutEnd"],
            };
            // Captions and values sit in two parallel vertical stacks and are matched only by
            // position: the second caption labels the second value. A row added to one stack must
            // go at the same index in the other. MinimumWidthRequest lets layout shrink this
            // caption column, when space is short, to no less than 140 units.
            var item6_labelStackLayout = new StackLayout
            {
                MinimumWidthRequest = 140,
            };
            item6_labelStackLayout.Children.Add(new Label()
            {
                Style = (Style)Application.Current.Resources["LableFont"],
                Text = "Date:",
                TextColor = Color.Green,
            });

            item6_labelStackLayout.Children.Add(new Label()
            {
                Style = (Style)Application.Current.Resources["LableFont"],
                FontSize = 16,
                Text = "Total:",
                TextColor = Color.Green,
            });

            item6_labelStackLayout.Children.Add(new Label()
            {
                Style = (Style)Application.Current.Resources["LableFont"],
                FontSize = 16,
                Text = "Status:",
                TextColor = Color.Green,
            });
            item6StackLayout.Children.Add(item6_labelStackLayout);


            // With an empty initializer, the value stack keeps the default vertical orientation,
            // giving one value per line beside its caption.
            var item6_valueStackLayout = new StackLayout
            {
            };

            // This text is bound to the transfer's date, shifted from UTC to local time before
            // formatting.
            var item6DateLabel = new Label()
            {
                FontSize = 16,
                Style = (Style)Application.Current.Resources["LableFont"],
                TextColor = Color.OrangeRed,
            };
            // This is the same conversion and format as the row-4 date, so both places show
            // identical text for a given record.
            item6DateLabel.SetBinding(Label.TextProperty, new Binding(nameof(ORDER_HDR.Date), converter: new UtcToLocalDateTimeConverter(), stringFormat: "{0:dd-MM-yyyy}"));
            item6_valueStackLayout.Children.Add(item6DateLabel);

            //totalLabel
            var totalLabel = new Label
            {

                FontSize = 16,
                FontAttributes = FontAttributes.Bold,

            };
            // The n2 format adds group separators and exactly two decimals, following the current
            // culture. For example, 1234.5 shows as 1,234.50 under an English culture.
            totalLabel.SetBinding(Label.TextProperty, new Binding(nameof(ORDER_HDR.Total), stringFormat: "{0:n2}"));
            totalLabel.TextColor = Color.OrangeRed;
            item6_valueStackLayout.Children.Add(totalLabel);

            //StatusLabel
            var statusLabel = new Label
            {
                FontSize = 16,
            };

            // The displayed status is whatever EnumDescriptionConverter returns for the bound
            // value, not the value's raw ToString.
            statusLabel.SetBinding(Label.TextProperty, new Binding(nameof(ORDER_HDR.Status), converter: new EnumDescriptionConverter()));
            statusLabel.TextColor = Color.OrangeRed;
            item6_valueStackLayout.Children.Add(statusLabel);
            item6StackLayout.Children.Add(item6_valueStackLayout);
            mainStackLayout.Children.Add(item6StackLayout);
            #endregion

            
            // The view tree is assembled from the inside out: mainGrid into subGrid, subGrid into
            // the padded grid, and the grid into the frame, which becomes the cell's single view.
            subGrid.Children.Add(mainGrid);
            grid.Children.Add(subGrid);
            frame.Content = grid;
            cell.View = frame;

            return cell;
            #endregion

        });
    }
}
