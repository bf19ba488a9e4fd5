/*
 * Event arguments for a list request, carrying a window (Begin, Count) and a sort field and order
 * that default to rise_percentage, descending.
 */
using System;
using Privotec.Core;

namespace DrabeTia.Glue
{

    public class RequestListEventArgs : EventArgs
    {
		public QuoteField SortQuoteField {
			get;set;
		} = Privotec.Core.QuoteFields.rise_percentage;
		public SortOrder SortOrder {
			get;set;
		} = SortOrder.Desc;
		public RequestListEventArgs(double Begin,double Count) {
			this.Count			=	Count;
			this.Begin			=	Begin;
		}
		/// <summary>
		/// Leaves Begin and Count at zero.
		/// </summary>
		public RequestListEventArgs() {
		}
        public Double Count { get; set; }
        public Double Begin { get; set; }
	}
}
