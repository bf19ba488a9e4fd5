/*
 * Fetches finance data for a stock code through Globals.HttpGetStringAsync with encryption turned
 * off, and returns the raw response strings.
 */
using Privotec.Core;
using Privotec.Util;

namespace DrabeTia.Util;

public static class FinanceHelper
{
    public static async Task<string> RequestFinanceCoreInterpretation(string code)
    {
        // This call uses a fixed host, while the other two read their base address from the
        // Hosts:Finance configuration key.
        var url = "http://ai.example/java-extended-api/stockanalysis/get_stock_finance_by_code?stock_code=" + code;
        var result = await Globals.HttpGetStringAsync(url, encrypt: false);
        return result;
    }

    public static async Task<string> RequestFinanceNewestStandard(string code)
    {
        // If Hosts:Finance is missing, the configuration indexer returns null, and the URL begins
        // directly with the path.
        var url = ConfigurationManager.Configuration["Hosts:Finance"] + "/proxy/f10/arsenal/finance/stock/index/list/?code=" + code;
        var request = await Globals.HttpGetStringAsync(url, encrypt: false);
        return request;
    }

    public static async Task<string> RequestFinanceNewestStandardInfo(string code)
    {
        var url = ConfigurationManager.Configuration["Hosts:Finance"] + "/proxy/f10/arsenal/finance/stock/index/explain/?code=" + code;
        var request = await Globals.HttpGetStringAsync(url, encrypt: false);
        return request;
    }
}
