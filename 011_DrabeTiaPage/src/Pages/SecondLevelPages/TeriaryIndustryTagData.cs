/*
 * One tag of the sector page's strip of sub-industries: the sub-industry, how many securities it
 * holds, and its name and rise as the tag shows them, kept up to date by replies and pushes.
 */
using Avalonia.Media;
using Privotec.Core;
using ReactiveUI;

namespace DrabeTia.Page.Pages.SecondLevelPages
{
    public class TeriaryIndustryTagData : ReactiveObject
    {
        private string _securityName = "--";
        private string _risePercentage = "--";
        private IBrush _risePercentageForeground;

        public Security Security { get; set; }

        public int BlockCount { get; set; }

        public string SecurityName
        {
            get => _securityName;
            set
            {
                this.RaiseAndSetIfChanged(ref _securityName, value);
                this.RaisePropertyChanged(nameof(SecurityNameAndCount));
            }
        }

        public string SecurityNameAndCount => $"{SecurityName}({BlockCount})";

        public string RisePercentage
        {
            get => _risePercentage;
            set => this.RaiseAndSetIfChanged(ref _risePercentage, value);
        }

        public IBrush RisePercentageForeground
        {
            get => _risePercentageForeground;
            set => this.RaiseAndSetIfChanged(ref _risePercentageForeground, value);
        }
    }
}
