/*
 * Code-behind for an agenda page: when its view model reports a change to DisplayedEvents, the
 * events list gets grouped by EventDate.
 */
using System.Linq;
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrinoTra.ViewModels.Search;

namespace PrinoTra.Views.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaPage : ContentPage
    {
        public AgendaPage()
        {
            InitializeComponent();

            // The view model arrives after construction, so the page subscribes to it only when
            // BindingContextChanged fires.
            BindingContextChanged += (o, e) =>
            {
                if (BindingContext is AgendaViewModel viewModel)
                    viewModel.PropertyChanged += AgendaPage_PropertyChanged;
            };
        }

        void AgendaPage_PropertyChanged(
            object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayedEvents")
            {
                // The check adds the descriptor once, so later DisplayedEvents changes don't stack
                // duplicate EventDate groupings.
                if (!events.DataSource.GroupDescriptors.Any())
                {
                    events.DataSource.GroupDescriptors
                          .Add(new GroupDescriptor("EventDate"));
                }
            }
        }
    }
}
