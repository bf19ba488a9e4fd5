/*
 * MelleTor product: it sets its identity values and a three-security default watch list, and its
 * constructor turns off the Enable_UsaPage switch.
 */
using DrabeTia.B2BApp.B2BCore;
using System.Collections.Generic;
using Privotec.Core;

namespace DrabeTia.B2BApp.MelleTor
{
    class ProductSpecial : B2BProduct
    {
        public override string ProductId { get; } = "PrivotecB2BMelleTor";
        public override string ProductName { get; } = "示例金融终端";
        public override string QSID { get; } = "339";
        public override List<Security> DefaultSelfStock { get; } = new List<Security>()
        {
            new Security("USHI1A0001"), //上证指数
            new Security("USZI399001"),//深圳成指
            new Security("USHA601878"),
        };

        /// <summary>
        /// The base initializer fills SwitchConfigMap before this body runs, so CloseUsaPage
        /// overwrites an existing entry.
        /// </summary>
        public ProductSpecial() :base()
        {
            CloseUsaPage();
        }

        void CloseUsaPage()
        {
            SwitchConfigMap[Functions.Enable_UsaPage] = false;
        }
    }
}
