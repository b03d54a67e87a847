/*
 * Builds two list-row templates for the sale order detail form. Each row is a horizontal stack
 * holding one indented, fixed-width label; one template binds the label to an item's Name and the
 * other to its Description.
 */
using System.ComponentModel;
using LorroTix.ViewModels;
using Autofac;
using Xamarin.Forms;
using Newtonsoft.Json;
using SQLite;
using Acr.UserDialogs;
using Xamarin.Forms.Extended;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Plugin.Connectivity;

namespace LorroTix.Views
{
	public partial class SaleOrderDetailFormView : ContentPage
	{
		/// <summary>
		/// The lambda runs each time a row is created, so every row gets its own label and stack.
		/// </summary>
		private readonly DataTemplate nameItemTemplate = new DataTemplate(() =>
		{
			var label = new Label
			{
				Margin = new Thickness(10, 0, 0, 0),
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 500
			};
			// The path is resolved by name against each row's item, so renaming that property
			// silently leaves the text empty.
			label.SetBinding(Label.TextProperty, "Name");
			return new StackLayout
			{
				Padding = new Thickness(2, 0, 0, 2),
				Orientation = StackOrientation.Horizontal,
				Children = { label }
			};
		});

		private readonly DataTemplate descriptionItemTemplate = new DataTemplate(() =>
		{
			var label = new Label
			{
				Margin = new Thickness(10, 0, 0, 0),
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 500
			};
			// Same row layout as above; only the bound property differs.
			label.SetBinding(Label.TextProperty, "Description");
			return new StackLayout
			{
				Padding = new Thickness(2, 0, 0, 2),
				Orientation = StackOrientation.Horizontal,
				Children = { label }
			};
		});
	}
}
