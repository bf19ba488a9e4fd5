/*
 * Holds one brand's product profile: identifiers, display name, broker code and three starter
 * securities. Its constructor turns the USA page off and the stock-picking page on in the shared
 * SwitchConfigMap.
 */
using System.Collections.Generic;

using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page;

namespace DrabeTia.B2BApp.EvreRix
{
    internal class ProductSpecial : B2BProduct
    {
        public override string ProductId { get; } = "PrivotecB2BEvreRix";
        public override string ProductName { get; } = "长江证券金融终端";
        public override string QSID { get; } = "15";
        public override List<Privotec.Core.Security> DefaultSelfStock { get; } = new List<Privotec.Core.Security> { new Privotec.Core.Security("USHI1A0001"), new Privotec.Core.Security("USZI399001"), new Privotec.Core.Security("USZA000783") };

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
