using PrinoTra.Resx;
using PrinoTra.Services;
using Xamarin.Forms;

namespace PrinoTra.ServiceImpelementations
{
    /// <summary>
    /// Shows messages as an alert on the current page; both lengths stay until dismissed.
    /// </summary>
    public class MessageService : IMessageService
    {
        public void LongAlert(string message) => Show(message);

        public void ShortAlert(string message) => Show(message);

        private static void Show(string message) =>
            Application.Current.MainPage.DisplayAlert(string.Empty, message, ResourceLoader.Instance.GetString("OK"));
    }
}
