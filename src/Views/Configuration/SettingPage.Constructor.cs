/*
 * Builds the page from its markup and copies settingPage's background colour, logging any
 * exception to standard error instead of throwing.
 */
using System;
using PrinoTra.Models;
using PrinoTra.ViewModels.Configuration;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PrinoTra.Views.Configuration
{
    public partial class SettingPage
	{
		public SettingPage()
		{
			try
			{
				InitializeComponent();

				BackgroundColor = settingPage.BackgroundColor;

			}
			catch (Exception exception)
			{
				// Construction still completes after a failure, so the page may be returned partly
				// built.
				Console.Error.WriteLine(exception);
			}
		}
	}
}
