/*
 * Holds one brand's product profile: identifiers, display name, broker code and three starter
 * securities. Its constructor turns off only the USA page switch and leaves every other
 * SwitchConfigMap entry as the base set it.
 */
using System.Collections.Generic;

using DrabeTia.B2BApp.B2BBase;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page;

namespace DrabeTia.B2BApp.FenviVio
{
    internal class ProductSpecial : B2BProduct
    {
        public override string ProductId { get; } = "PrivotecB2BFenviVio";
        public override string ProductName { get; } = "sollavio";
        public override string QSID { get; } = "327";
        public override List<Privotec.Core.Security> DefaultSelfStock { get; } = new List<Privotec.Core.Security> { new Privotec.Core.Security("USHI1A0001"), new Privotec.Core.Security("USZI399001"),new Privotec.Core.Security("USZA002500") };

        public ProductSpecial()
        {
            // This runs after the base constructor, so the value written here replaces the base
            // default.
            CloseUsaPage();
        }

        private void CloseUsaPage()
        {
            SwitchConfigMap[Functions.Enable_UsaPage] = false;
        }
    }
}
