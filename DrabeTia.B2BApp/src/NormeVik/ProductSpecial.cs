/*
 * NormeVik product data: ids, display name, and a three-entry watchlist. It turns off only the US
 * page and keeps every other switch at its B2BProduct value.
 */
using System.Collections.Generic;
using Privotec.Core;


namespace DrabeTia.B2BApp.NormeVik
{
    class ProductSpecial:B2BProduct
    {
        public ProductSpecial()
        {
           CloseUsaPage();
        }
        /// <summary>
        /// Runs after the B2BProduct constructor, since it is called from this constructor's body,
        /// so this entry replaces any base value.
        /// </summary>
        private void CloseUsaPage()
        {
            SwitchConfigMap[B2BCore.Functions.Enable_UsaPage] = false;
        }
 
        public override string ProductId { get; } = "PrivotecB2BNormeVik";
        public override string ProductName { get; } = "示例券商戊";
        public override string QSID { get; } = "90";
        public override List<Security> DefaultSelfStock { get; } = new List<Security>() { new Security("USHI1A0001"), new Security("USZI399001"), new Security("USHA601881") };
        
    }
}
