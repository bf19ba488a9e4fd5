/*
 * Exposes one SecurityAskBidData as AskBidDatas, storing assignments through RaiseAndSetIfChanged
 * so bound views can see a replaced value.
 */
using DrabeTia.Glue;

namespace DrabeTia.UI.Avalonia.Controls
{
    public class BidAskViewModel : NotifyPropertyBase
    {
        private SecurityAskBidData _askBidDatas;

        public SecurityAskBidData AskBidDatas
        {
            get => _askBidDatas;
            set => this.RaiseAndSetIfChanged(ref _askBidDatas, value);
        }
    }
}
