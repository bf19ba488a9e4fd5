using Privotec.Core;
using Xunit;

namespace DrabeTia.Tests;

public class SdkModelTests
{
    [Fact]
    public void SecurityStringFormIsMarketIdThenCode()
    {
        var security = new Security("USHA601375");
        Assert.Equal(Markets.ShanghaiStockA, security.Market);
        Assert.Equal("601375", security.Code.ToString());
        Assert.Equal("USHA601375", security.ToString());
        Assert.Equal(security, new Security("USHA", "601375"));
        Assert.Equal(security, new Security(security.Market, security.Code));
        Assert.Equal(Markets.UKQBYG, new Security("UKQBYGABC").Market);

        Assert.True(Security.IsNullOrBad(new Security("USHA")));
        Assert.True(Security.IsNullOrBad(null));
        Assert.True(Security.BadSecurity.IsBad());
        Assert.Equal(string.Empty, Security.BadSecurity.ToString());
    }

    [Fact]
    public void MarketPredicatesFollowTheMarketIds()
    {
        Assert.True(Market.Parse("USZA").IsOneOfShanghaiShenzhenStockA());
        Assert.True(Markets.ShanghaiRisk.IsOneOfShanghaiShenzhenStockA());
        Assert.Equal(Markets.ShanghaiStockA, Markets.ShanghaiRisk.ParentMarket);
        Assert.False(Markets.ShanghaiStockB.IsOneOfShanghaiShenzhenStockA());
        Assert.True(Markets.ShanghaiStockB.IsOneOfHuShenAB());
        Assert.True(Market.Parse("UHKM").IsOneOfHongkong());
        Assert.True(Markets.UZKM.IsOneOfHongkong());
        Assert.True(Markets.ShenzhenFund.IsOneOfFund());
        Assert.False(Markets.ShenzhenFund.IsOneofBonds());
        Assert.True(Markets.ShangHaiFutures.IsCalRisePercentByPreSettle());
        Assert.Equal(Markets.ShanghaiIndex, Market.ParseFromOldID(Markets.ShanghaiIndex.Info.OldID));
        Assert.True(Market.IsNullOrBad(Market.Parse("")));
        Assert.False(Market.Parse("UXYZ").IsOneOfHongkong());
    }

    [Fact]
    public void FieldValuesAndDecimals()
    {
        Assert.True(FieldValue.bad_value.IsBad());
        Assert.False(FieldValue.bad_value.TryValueAsDouble(out _));
        Assert.True(new FieldValue("12.5").TryValueAsDouble(out var v) && v == 12.5);
        Assert.Equal("平安银行", new FieldValue("平安银行").ValueAsString());
        var byId = new QuoteField(QuoteFields.latest.FieldID);
        Assert.Equal(QuoteFields.latest.DisplayName, byId.DisplayName);
        Assert.Equal(QuoteFields.latest, byId);
        Assert.NotEqual<Field>(IwencaiField.from_ui_text("涨停原因"), byId);
        Assert.Equal(IwencaiField.from_ui_text("涨停原因"), IwencaiField.from_ui_text("涨停原因"));

        Assert.Equal(2u, collection_profile.GetCodeDecimal(new Security("USHA601375")));
        Assert.Equal(3u, collection_profile.GetCodeDecimal(new Security("USZJ159915")));
        Assert.True(Periods.week.Id() > Periods.day.Id() && Periods.five_min.IsMinute && !Periods.day.IsCustom);
    }
}
