/*
 * Builds the list-item templates for this page: each template holds a factory that builds a
 * horizontal row with one label bound to a property of the row's item. The two templates differ
 * only in the bound path, Name or Description.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Newtonsoft.Json;
using LorroTix.Constants;
using LorroTix.Services;
using LorroTix.Models;
using System.Runtime.CompilerServices;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Net.Http;
using System.Net.Http.Headers;
using Refit;
using Syncfusion.XForms.Buttons;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Syncfusion.XForms.ComboBox;

namespace LorroTix.Views
{
	public partial class SaleReturnDetailFormView: ContentPage
	{
		private DataTemplate CreateNameItemTemplate()
		{
			// The lambda runs each time the template creates a row, so each row gets its own
			// views.
			return new DataTemplate(() => CreateItemRow("Name"));
		}

		private DataTemplate CreateDescriptionItemTemplate()
		{
			return new DataTemplate(() => CreateItemRow("Description"));
		}

		private static View CreateItemRow(string bindingPath)
		{
			var row = new StackLayout
			{
				Padding = new Thickness(2, 0, 0, 2),
				Orientation = StackOrientation.Horizontal
			};

			var label = new Label
			{
				Margin = new Thickness(10, 0, 0, 0),
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 500
			};
			// The binding path is resolved against the row's binding context, which is the list
			// item, so the label shows that item's Name or Description.
			label.SetBinding(Label.TextProperty, new Binding(bindingPath));

			row.Children.Add(label);
			return row;
		}
	}
}
