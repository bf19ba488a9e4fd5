/*
 * Holds this broker's product settings for the shared core: identifiers, a display name, a default
 * watchlist of three securities, and a switch map in which the US-market quote page is turned off
 * when the object is constructed.
 */
using DrabeTia.B2BApp.B2BCore;
using Privotec.Core;
using System.Collections.Generic;

namespace DrabeTia.B2BApp.SolvoTra
{
    internal class ProductSpecial:B2BProduct
    {
        public override string ProductId { get; } = "PrivotecB2BSolvoTra";

        public override string ProductName { get; } = "示例券商";

        public override string QSID { get; } = "12";

        public override List<Security> DefaultSelfStock { get; } = new List<Security>()//自选股
        {
            new Security("USHI1A0001"),
            new Security("USZI399001"),
            new Security("USHA601108")
        };

        public ProductSpecial()
        {
            // Because this runs in the constructor, every instance has the US page switch off from
            // the moment it exists.
            CloseUsaPage();
        }

        private void CloseUsaPage()//关闭美股行情功能
        {
            SwitchConfigMap[Functions.Enable_UsaPage] = false;
        }
    }
}
