/*
 * Opens the online store for trial users. Once the control has loaded, the product data is fetched
 * from the service container. A click starts the store URL through the shell, and any failure is
 * shown in an error dialog that names the URL.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.ViewModels;
using Zalvodor.Views;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for TrialwareBuyNowButton.xaml
	/// </summary>
	public partial class TrialwareBuyNowButton
	{
		public TrialwareBuyNowButton()
		{
			InitializeComponent();
			Loaded += (sender, args) => { TrialwareBuyNowButton_OnLoaded(); };
		}

		ProductData _productData;

		private void TrialwareBuyNowButton_OnLoaded()
		{
			// The registered IProductData must be the concrete ProductData type, or this cast
			// throws.
			_productData = (ProductData)Container.Get<IProductData>();
		}

		private void BuyNowClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Starting a URL opens it in the default browser. Any exception, such as having no
				// browser registered, falls through to the dialog below.
				Process.Start(_productData.OnlineStoreUrl);
			}
			catch (Exception)
			{
				MessageDialog.ShowDialog(Properties.Resources.Command_BuyNow_AccessibilityText,
					string.Format(Properties.Resources.OnlineStoreConnectionErrorMessage, _productData.OnlineStoreUrl),
					null, MessageDialogImage.Error, MessageDialogButtons.Ok, null, null);
			}

		}
	}
}
