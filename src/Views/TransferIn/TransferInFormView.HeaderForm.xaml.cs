/*
 * Builds the transfer-in header form in code rather than XAML: a scrolling white grid that holds a
 * vertical stack of pickers, entries, a date picker, a comments editor and an "Add Product Detail"
 * button. The Bind extension at the end ties each control to the binding context by path and
 * returns the same control, so bindings can be chained inside object initializers. Combo boxes
 * attach EventToCommandBehavior with the SelectionChanged event name and a bound command, and
 * several input layouts read TransferIn.ValidationErrors through converters. Most fields also
 * follow IsEnabled, and styles and converters come from StaticResource.
 */
using LorroTix.Behaviors;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LorroTix.Views.TransferIn
{
	public partial class TransferInFormView : ContentPage
	{
		private sealed partial class TransferInTemplate
		{
			/// <summary>
			/// Returns the root ScrollView as object and sets no binding context, so every path
			/// resolves against whatever context the returned view gets. The date field uses
			/// UtcToLocalDateTimeConverter in a two-way binding, and the button's IsVisible and
			/// IsEnabled both follow IsEnabled, so the button is hidden whenever the form is
			/// disabled.
			/// </summary>
			internal object LoadDataTemplate()
			{
				// This combo box is created before the tree so that the same instance can be both
				// the Transfer Out InputView and the control registered as "comboBox2". Each item
				// in TransferOutList is shown by its Number property, and the chosen item is
				// written back to SelectedTransferOut.
				var comboBox2 = new SfComboBox()
				{
					DisplayMemberPath = "Number",
					StyleId = "comboBox2",
					Style = (Style)StaticResource("SfComboBoxStyle"),
					Behaviors =
					{
						new EventToCommandBehavior {
							// The event name is a string, so it must match the SfComboBox event
							// exactly, and the command comes from the binding context.
							EventName = "SelectionChanged"
						}.Bind(EventToCommandBehavior.CommandProperty, "TransferOutChangeCommand")
					}
				}
				.Bind(SfComboBox.DataSourceProperty, "TransferOutList")
				.Bind(SfComboBox.SelectedItemProperty, "SelectedTransferOut", BindingMode.TwoWay);

				// Like comboBox2, the editor is held in a variable so that it can be registered by
				// name after the tree is built, and its text is bound two-way to
				// TransferIn.Comments.
				var comments = new Editor ()
				{
					StyleId = "comments",
					Style = (Style)StaticResource("Editor")
				}
				.Bind(Editor.TextProperty, "TransferIn.Comments", BindingMode.TwoWay);

				// The scroll view is the root, so a long form can scroll on small screens.
				var scrollView = new ScrollView
				{
					Content = new Grid
					{
						BackgroundColor = Color.White,
						Children =
						{
							new StackLayout
							{
								Orientation = StackOrientation.Vertical,
								VerticalOptions = LayoutOptions.FillAndExpand,
								Children =
								{
									new Entry()
									{
										// The entry is invisible but stays in the tree with its
										// Text bound to TransferIn.Id in the property's default
										// mode.
										IsVisible = false,
									}.Bind(Entry.TextProperty, "TransferIn.Id"),
									new SfTextInputLayout
									{
										ErrorColor = Color.Red,
										Hint = "From Warehouse",
										Style = (Style)StaticResource("sftextInputLayoutStyle"),
										InputView = new SfComboBox()
										{
											DisplayMemberPath = "Name",
											Style = (Style)StaticResource("SfComboBoxStyle"),
											Behaviors =
											{
												new EventToCommandBehavior {
													// The combo and its layout both bind IsEnabled, and
													// the error key "FromId" in the indexer path must
													// match the key held by ValidationErrors exactly,
													// including case.
													EventName = "SelectionChanged"
												}.Bind(EventToCommandBehavior.CommandProperty, "FromWarehouseChangeCommand")
											}
										}
										.Bind(SfComboBox.DataSourceProperty, "FromWarehouseList")
										.Bind(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay)
										.Bind(SfComboBox.SelectedItemProperty, "SelectedFromWarehouse", BindingMode.TwoWay)
									}
									.Bind(SfTextInputLayout.ErrorTextProperty, "TransferIn.ValidationErrors[FromId]", converter: (IValueConverter)StaticResource("FirstValidationErrorConverter"))
									.Bind(SfTextInputLayout.HasErrorProperty, "TransferIn.ValidationErrors[FromId]", converter: (IValueConverter)StaticResource("ValidPropertyConverter"))
									.Bind(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay),
									new SfTextInputLayout
									{
										ErrorColor = Color.Red,
										Hint = "To Warehouse",
										Style = (Style)StaticResource("sftextInputLayoutStyle"),
										InputView = new SfComboBox()
										{
											DisplayMemberPath = "Name",
											Style = (Style)StaticResource("SfComboBoxStyle"),
											Behaviors =
											{
												new EventToCommandBehavior {
													// Same pattern as From Warehouse, but the error path
													// uses the key "toId", so errors appear only if
													// ValidationErrors holds that exact key.
													EventName = "SelectionChanged"
												}.Bind(EventToCommandBehavior.CommandProperty, "ToWarehouseChangeCommand")
											}
										}
										.Bind(SfComboBox.DataSourceProperty, "ToWarehouseList")
										.Bind(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay)
										.Bind(SfComboBox.SelectedItemProperty, "SelectedToWarehouse", BindingMode.TwoWay)
									}
									.Bind(SfTextInputLayout.ErrorTextProperty, "TransferIn.ValidationErrors[toId]", converter: (IValueConverter)StaticResource("FirstValidationErrorConverter"))
									.Bind(SfTextInputLayout.HasErrorProperty, "TransferIn.ValidationErrors[toId]", converter: (IValueConverter)StaticResource("ValidPropertyConverter"))
									.Bind(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay),
									new SfTextInputLayout
									{
										Hint = "Transfer Out",
										Style = (Style)StaticResource("sftextInputLayoutStyle"),
										InputView = comboBox2
									}
									.Bind(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay),
									new Grid
									{
										RowSpacing = 0,
										ColumnDefinitions =
										{
										   new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star)},
										   new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star)},
										},
										Children =
										{
											{
												new Grid
												{
													// Added through Grid.Children.Add(view, 0, 0), which
													// puts it in column 0, row 0. The 35/65 star split
													// means that on a 300-unit width Series gets 105
													// units and the number field gets 195.
													VerticalOptions = LayoutOptions.Center,
													Children =
													{
														new SfTextInputLayout
														{
															// No DisplayMemberPath is set. Selection goes
															// two-way to SelectedSeries, while Text takes
															// TransferIn.Series in the property's default mode.
															Hint = "Series",
															Style = (Style)StaticResource("sftextInputLayoutStyle"),
															InputView = new SfComboBox()
															{
																Style = (Style)StaticResource("SfComboBoxStyle"),
																Behaviors =
																{
																	new EventToCommandBehavior {
																		EventName = "SelectionChanged"
																	}.Bind(EventToCommandBehavior.CommandProperty, "SeriesChangeCommand")
																}
															}
															.Bind(SfComboBox.DataSourceProperty, "SeriesList")
															.Bind(SfComboBox.SelectedItemProperty, "SelectedSeries", BindingMode.TwoWay)
															.Bind(SfComboBox.TextProperty, "TransferIn.Series")
														}
														.Bind(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay)
													}
												},
												0, 0
											},
											{
												new Grid
												{
													// Added with column 1, row 0, which is the wider
													// 65-star column.
													VerticalOptions = LayoutOptions.Center,
													Children =
													{
														new SfTextInputLayout
														{
															// Despite the hint, the number is bound two-way, so
															// typing here overwrites TransferIn.Number, and its
															// errors come from the "Number" key.
															ErrorColor = Color.Red,
															Hint = "Auto Generated Number",
															Style = (Style)StaticResource("sftextInputLayoutStyle"),
															InputView = new Entry ()
															{
																Style = (Style)StaticResource("EntryStyle")
															}
															.Bind(Entry.TextProperty, "TransferIn.Number", BindingMode.TwoWay)
														}
														.Bind(SfTextInputLayout.ErrorTextProperty, "TransferIn.ValidationErrors[Number]", converter: (IValueConverter)StaticResource("FirstValidationErrorConverter"))
														.Bind(SfTextInputLayout.HasErrorProperty, "TransferIn.ValidationErrors[Number]", converter: (IValueConverter)StaticResource("ValidPropertyConverter"))
														.Bind(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay)
													}
												},
												1, 0
											}
										}
									},
									new SfTextInputLayout
									{
										Hint = "Date",
										Style = (Style)StaticResource("sftextInputLayoutStyle"),
										InputView = new DatePicker ()
										{
											Style = (Style)StaticResource("NullableDatePicker")
										}
										.Bind(DatePicker.DateProperty, "TransferIn.Date", BindingMode.TwoWay, (IValueConverter)StaticResource("UtcToLocalDateTimeConverter"))
									}
									.Bind(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay),
									new SfTextInputLayout
									{
										Hint = "Reference",
										Style = (Style)StaticResource("sftextInputLayoutStyle"),
										InputView = new Entry ()
										{
											Style = (Style)StaticResource("EntryStyle")
										}
										.Bind(Entry.TextProperty, "TransferIn.Reference", BindingMode.TwoWay)
									}
									.Bind(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay),
									new SfTextInputLayout
									{
										Margin = new Thickness(0, -3, 0, 10),
										ErrorColor = Color.Red,
										Hint = "Comments",
										Style = (Style)StaticResource("sftextInputLayoutStyle"),
										InputView = comments
									}
									.Bind(SfTextInputLayout.ErrorTextProperty, "TransferIn.ValidationErrors[Comments]", converter: (IValueConverter)StaticResource("FirstValidationErrorConverter"))
									.Bind(SfTextInputLayout.HasErrorProperty, "TransferIn.ValidationErrors[Comments]", converter: (IValueConverter)StaticResource("ValidPropertyConverter"))
									.Bind(SfTextInputLayout.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay),
									new SfButton()
									{
										Margin = new Thickness(0, -5, 0, 5),
										Style = (Style)StaticResource("SfDetailButton"),
										Text = "Add Product Detail"
									}
									.Bind(SfButton.BorderColorProperty, "TransferInDetailButtonBorderColor", BindingMode.TwoWay)
									.Bind(SfButton.CommandProperty, "TransferInDetailCommand")
									.Bind(VisualElement.IsEnabledProperty, "IsEnabled", BindingMode.TwoWay)
									.Bind(VisualElement.IsVisibleProperty, "IsEnabled")
								}
							}
						}
					}
				};

				// A fresh scope is made on each call, so building the template again never
				// registers a duplicate name, which NameScope would reject.
				var nameScope = new NameScope ();
				// Attaching the scope to the root lets FindByName on the returned tree reach the
				// two named controls, and only those two.
				NameScope.SetNameScope(scrollView, nameScope);
				((INameScope)nameScope).RegisterName("comboBox2", comboBox2);
				((INameScope)nameScope).RegisterName("comments", comments);

				// The caller receives the fully bound tree, and the name scope is already attached
				// to it.
				return scrollView;
			}

			/// <summary>
			/// This resolves a resource key in the application's resources. A key found nowhere
			/// returns null. The casts at the call sites
			/// accept null, so a misspelt key leaves the default style or no converter, with no
			/// error.
			/// </summary>
			private object StaticResource(string key)
			{
				// Only application-level resources are searched, and when Application.Current is
				// null the lookup returns null instead of failing.
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
					return applicationValue;

				// Returning null lets the casts at the call sites succeed, so callers receive no
				// style or converter.
				return null;
			}
		}
	}

	/// <summary>
	/// Adds a fluent Bind call to any BindableObject so that the code-built views above can declare
	/// their bindings inline.
	/// </summary>
	internal static class TransferInFormBindingExtensions
	{
		/// <summary>
		/// The generic return type keeps the concrete control type, so an SfComboBox stays an
		/// SfComboBox through a chain and can still be assigned to InputView or added to Children.
		/// Mode and converter are optional and fall back to the property's default mode and no
		/// conversion.
		/// </summary>
		public static T Bind<T>(this T bindable, BindableProperty property, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null) where T : BindableObject
		{
			// The binding has no explicit source, so it reads from the BindingContext, and binding
			// the same property again replaces the earlier binding.
			bindable.SetBinding(property, new Binding(path, mode, converter));
			// Returning the same instance is what makes the chained calls and their use inside
			// collection initializers work.
			return bindable;
		}
	}
}
