/*
 * TorneRia product data: ids, a display name, a three-entry watchlist and its own QuitMessage. It
 * turns off only the US page in SwitchConfigMap.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.B2BApp.TorneRia
{
    class ProductSpecial:B2BProduct
    {
        public ProductSpecial()
        {
           CloseUsaPage();
        }
        private void CloseUsaPage()
        {
            SwitchConfigMap[B2BCore.Functions.Enable_UsaPage] = false;
        }
 
        public override string ProductId { get; } = "PrivotecB2BTorneRia";
        public override string ProductName { get; } = "示例券商己(Linux)";
        public override string QSID { get; } = "80";
        /// <summary>
        /// Overrides the base quit prompt with text naming this edition; it is the only edition
        /// here that does so.
        /// </summary>
        public override string QuitMessage { get; } = "是否退出示例券商己(Linux)?";
        public override List<Security> DefaultSelfStock { get; } = new List<Security>() { new Security("USHI1A0001"), new Security("USZI399001"), new Security("USHA601377") };
        
    }
}
