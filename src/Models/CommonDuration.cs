/*
 * Describes a search duration in minutes, where null Minutes means any duration; bound views see
 * selection changes, and Name stays empty until FillName runs.
 */
using Prism.Mvvm;
using PrinoTra.Resx;

namespace PrinoTra.Models
{
    public class CommonDuration : BindableBase
    {
        private bool isSelectedInList;

        public bool IsSelectedInList
        {
            get { return isSelectedInList; }
            set { SetProperty(ref isSelectedInList, value); }
        }

        public int? Minutes { get; set; }

        public string Name { get; set; }

        public void FillName()
        {
            // For example, Minutes 30 gives "30 " plus the MINUTE resource text; Name is not
            // rebuilt if Minutes later changes.
            if (Minutes != null) Name = $"{Minutes} {AppResources.MINUTE}";
            else Name = ResourceLoader.Instance.GetString("ANY_DURATION");
        }
    }
}
