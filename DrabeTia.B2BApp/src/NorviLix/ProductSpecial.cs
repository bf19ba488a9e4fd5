/*
 * NorviLix product data: ids, display name, and a watchlist whose third entry uses the two-argument
 * Security constructor. It also switches off only the US page, leaving every other switch as
 * B2BProduct set it.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.B2BApp.NorviLix
{
    class ProductSpecial:B2BProduct
    {
        public ProductSpecial()
        {
            CloseUsaPage();
        }
        /// <summary>
        /// Runs from the constructor body, after B2BProduct's constructor, so this entry overrides
        /// whatever the base stored.
        /// </summary>
        private void CloseUsaPage()
        {
            SwitchConfigMap[B2BCore.Functions.Enable_UsaPage] = false;
        }
 
        public override string ProductId { get; } = "PrivotecB2BNorviLix";
        public override string ProductName { get; } = "示例券商丙";
        public override string QSID { get; } = "131";
        public override List<Security> DefaultSelfStock { get; } = new List<Security>() { new Security("USHI1A0001"), new Security("USZI399001"), new Security("UHKM", "HK3908") };
        
    }
}
