/*
 * Product settings for this build: a fixed product id, display name, QSID and a three-entry
 * default watchlist, with the USA page switched off during construction.
 */
using DrabeTia.B2BApp.B2BCore;
using Hevo.Core;
using System.Collections.Generic;

namespace DrabeTia.B2BApp.FenviVio
{
    class ProductSpecial : B2BProduct
    {
        public override string ProductId { get; } = "HevoB2BFenviVio";

        public override string ProductName { get; } = "示例证券信创版";

        public override string QSID { get; } = "327";
        public override List<Security> DefaultSelfStock { get; } = new List<Security>
            {
                new Security("USHI1A0001"),
                new Security("USZI399001"),
                new Security("USZA002500"),
            };

        public ProductSpecial() : base()
        {
            CloseUsaPage();
        }

        private void CloseUsaPage()
        {
            // This runs after the base constructor, so false overrides any value the base stored
            // under Enable_UsaPage.
            SwitchConfigMap[B2BCore.Functions.Enable_UsaPage] = false;
        }
    }
}
