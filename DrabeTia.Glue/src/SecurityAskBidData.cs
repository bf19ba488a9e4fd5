/*
 * Holds the ask and bid sides of an order book as two bindable collections of QuoteAskBidData.
 */
using System.Collections.ObjectModel;

namespace DrabeTia.Glue
{
    public class SecurityAskBidData
    {
        public ObservableCollection<QuoteAskBidData> AskDatas { get; set; }
        public ObservableCollection<QuoteAskBidData> BidDatas { get; set; }
    }
}
