using System;
using PrinoTra.Models;
using PrinoTra.ViewModels.Configuration;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrinoTra.Business;


namespace PrinoTra.Views.Configuration
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage
	{
		public SettingPage()
		{
			try
			{
				__InitComponentRuntime();

				// Only the dark theme is matched; every other value, including unspecified, falls
				// back to the light background.
				switch (Platform.AppTheme)
				{
					case OSAppTheme.Dark:
						this.BackgroundColor = ApplicationColors.UserConfig.ScreenBackgroundDark;
						break;
					default:
						this.BackgroundColor = ApplicationColors.UserConfig.ScreenBackgroundLigth;
						break;
				}
				BackgroundColor = settingPage.BackgroundColor;

			}
			catch (Exception exception)
			{
				// Any failure while building the page is reported rather than rethrown, so the
				// page still opens, possibly partly initialised.
				Crashes.TrackError(exception);
			}
		}
	}
}
