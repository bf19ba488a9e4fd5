/*
 * JalviRen product data: ids, display name, a two-entry default watchlist, and switches turning the
 * US page off and the stock-picking page on.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.B2BApp.JalviRen
{
    class ProductSpecial:B2BProduct
    {
        public ProductSpecial()
        {
            SetConfig();
        }
        public override string ProductId { get; } = "PrivotecB2BJalviRen";
        public override string ProductName { get; } = "示例券商乙";
        public override string QSID { get; } = "40";
        public override List<Security> DefaultSelfStock { get; } = new List<Security>() { new Security("USHI1A0001"), new Security("USZI399001") };
        
        
        /// <summary>
        /// Runs in the constructor body after the B2BProduct constructor, so these two entries win
        /// over any defaults already in SwitchConfigMap.
        /// </summary>
        private void SetConfig()
        {
            SwitchConfigMap[B2BCore.Functions.Enable_UsaPage] = false;
            SwitchConfigMap[B2BCore.Functions.Enable_StockPickingPage] = true;
        }
        
        
    }
}
