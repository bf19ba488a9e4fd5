/*
 * Fixed TalnoZo product data: identifiers, display name, a three-entry default watchlist, and
 * page switches that hide the US page and enable the stock-picking page.
 */
using System.Collections.Generic;
using Privotec.Core;


namespace DrabeTia.B2BApp.TalnoZo
{
    class ProductSpecial:B2BProduct
    {
        public ProductSpecial()
        {
            SetConfig();
        }
        public override string ProductId { get; } = "PrivotecB2BTalnoZo";
        public override string ProductName { get; } = "示例券商甲";
        public override string QSID { get; } = "89";
        public override List<Security> DefaultSelfStock { get; } = new List<Security>() { new Security("USHI1A0001"), new Security("USZI399001"), new Security("USHA601375") };
        
        
        /// <summary>
        /// Called from the constructor body, which runs after the B2BProduct constructor, so these
        /// entries override anything placed in SwitchConfigMap there.
        /// </summary>
        private void SetConfig()
        {
            SwitchConfigMap[B2BCore.Functions.Enable_UsaPage] = false;
            SwitchConfigMap[B2BCore.Functions.Enable_StockPickingPage] = true;
        }
        
        
    }
}
