/*
 * Builds a data template whose factory produces a bold, medium-sized "Filter" label inside a stack
 * layout padded 10 on the left and top.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extended;
using Newtonsoft.Json;
using Plugin.Settings;
using LorroTix.Models;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.ViewModels;

namespace LorroTix.Views.Reports.ProductLedgerReport
{
	public partial class ProductLedgerReport : ContentPage
	{
		private DataTemplate CreateFilterHeaderTemplate()
		{
			// The lambda runs each time the template is instantiated, so every use gets its own
			// layout and label instead of sharing one view.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Padding = new Thickness(10, 10, 0, 0)
				};

				var label = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					HorizontalTextAlignment = TextAlignment.Start,
					Text = "Filter",
					VerticalTextAlignment = TextAlignment.Center
				};

				layout.Children.Add(label);
				return layout;
			});
		}
	}
}
