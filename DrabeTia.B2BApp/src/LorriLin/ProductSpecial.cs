/*
 * Holds one brand's product profile: identifiers, display name, broker code and two starter
 * securities. Its constructor turns the USA page off and the stock-picking page on in the shared
 * SwitchConfigMap.
 */
using System.Collections.Generic;

using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page;

namespace DrabeTia.B2BApp.LorriLin
{
    internal class ProductSpecial : B2BProduct
    {
        public override string ProductId { get; } = "PrivotecB2BLorriLin";
        public override string ProductName { get; } = "财富聚财PC";
        public override string QSID { get; } = "11";
        public override List<Privotec.Core.Security> DefaultSelfStock { get; } = new List<Privotec.Core.Security> { new Privotec.Core.Security("USHI1A0001"), new Privotec.Core.Security("USZI399001") };

        public ProductSpecial()
        {
            // The base B2BProduct constructor has finished before this body runs. The switches
            // written here therefore replace any defaults the base set during construction.
            SetConfig();
        }

        private void SetConfig()
        {
            SwitchConfigMap[Functions.Enable_UsaPage] = false;
            SwitchConfigMap[Functions.Enable_StockPickingPage] = true;
        }
    }
}
