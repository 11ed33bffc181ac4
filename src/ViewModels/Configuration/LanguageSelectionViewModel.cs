using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using PrinoTra.Models;
using PrinoTra.Resx;
using PrinoTra.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ResourceLoader = PrinoTra.Resx.ResourceLoader;

namespace PrinoTra.ViewModels.Configuration
{
    /// <summary>
    /// Preserve keeps all members when the linker strips unused code.
    /// </summary>
    [Preserve(AllMembers = true)]
    [DataContract]
    public class LanguageSelectionViewModel : ViewModelBase
    {
        #region Atributes

        private ISettingsService settingsService;

        private List<Language> languages;
        private Command<Language> itemTappedCommand;

        #endregion

        #region Commands

        public Command<Language> ItemTappedCommand
        {
            get
            {
                // The command is created on first read and reused after that.
                return itemTappedCommand ?? (itemTappedCommand = new Command<Language>(ItemSelected));
            }
        }

        #endregion

        #region Properties

        public List<Language> Languages
        {
            get => languages;
            set => SetProperty(ref languages, value);
        }

        #endregion

        #region Constructor and Init

        public LanguageSelectionViewModel(INavigationService navigationService,
                                          ISettingsService settingsService) : base(navigationService)
        {
            this.settingsService = settingsService;
        }

        #endregion


        #region Methods

        private void ItemSelected(Language selectedLanguage)
        {
            // A null tap, or a tap before Languages is loaded, does nothing.
            if (selectedLanguage == null)
                return;
            
            if (Languages == null)
                return;

            // Save in settings now
            Languages.ForEach(c => c.IsSelectedInList = false);
            // Only the tapped language stays marked as selected.
            selectedLanguage.IsSelectedInList = true;
            var settings = settingsService.GetSettings();
            settings.Locale = selectedLanguage.Value;
            // The culture switches right away, before the save completes.
            ResourceLoader.Instance.SetCultureInfo(Helpers.GetCultureInfo(settings.Locale));

            // Save the new locale and after create a backgorund task to apply it
            // This way prevent go back to main page before finish saving setting, all is done within a smooth animation
            settingsService.SaveSettings().ContinueWith((r) =>
            {
                // Wait a bit to finish the animation
                Task.Delay(200).ContinueWith((r1) =>
                {
                    // Force back to main page, because if back only one time this page dissapear and lost your current position!
                    Device.BeginInvokeOnMainThread(async () => await NavigationService.GoBackToRootAsync());
                });
            });
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Update language labels to user culture
            var langs = settingsService.GetAvailableLanguages();
            // Labels are looked up by each language's value in the current culture.
            langs.ForEach(l => l.Label = ResourceLoader.Instance.GetString(l.Value));

            Languages = langs;

            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
         

        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        #endregion
    }
}
