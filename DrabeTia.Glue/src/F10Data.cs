/*
 * Holds company summary data for one security as four lists of title and detail pairs, with a
 * check for whether any list has content.
 */
using System.Collections.Generic;

namespace DrabeTia.Glue
{
    public class F10Data
    {
        public string Title { get; set; }
        public string Detail { get; set; }
    }

    public class SimpleF10Data
    {
        public Privotec.Core.Security Security { get; set; }

        public List<F10Data> Bussiness { get; set; }

        public List<F10Data> Underweight { get; set; }

        public List<F10Data> Unban { get; set; }

        public List<F10Data> Dividends { get; set; }

        public bool IsEmpty
        {
            get
            {
                // Returns true only when all four lists are null or empty. A single entry in any
                // list makes it false, for example one Dividends entry while Bussiness is null.
                if (this.Bussiness == null ||
                    this.Bussiness.Count == 0)
                {
                    if (this.Underweight == null ||
                        this.Underweight.Count == 0)
                    {
                        if (this.Unban == null ||
                            this.Unban.Count == 0)
                        {
                            if (this.Dividends == null ||
                                this.Dividends.Count == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }
    }
}
