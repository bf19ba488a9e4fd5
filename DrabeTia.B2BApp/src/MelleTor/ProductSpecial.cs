/*
 * MelleTor product data: ids, display name, a three-entry default watchlist, and page switches
 * that disable the US page and enable stock picking.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.B2BApp.MelleTor
{
    class ProductSpecial:B2BProduct
    {
        public ProductSpecial()
        {
            SetConfig();
        }
        public override string ProductId { get; } = "PrivotecB2BMelleTor";
        public override string ProductName { get; } = "示例券商丁";
        public override string QSID { get; } = "339";
        public override List<Security> DefaultSelfStock { get; } = new List<Security>() { new Security("USHI1A0001"), new Security("USZI399001"), new Security("USHA601878") };
        
        /// <summary>
        /// Runs in the constructor body after the B2BProduct constructor, so these assignments take
        /// precedence over base defaults in SwitchConfigMap.
        /// </summary>
        private void SetConfig()
        {
            SwitchConfigMap[B2BCore.Functions.Enable_UsaPage] = false;
            SwitchConfigMap[B2BCore.Functions.Enable_StockPickingPage] = true;
        }
     
    }
}
