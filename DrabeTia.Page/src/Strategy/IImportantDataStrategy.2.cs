/*
 * Declares how a key-data panel picks the fields to query, merges one update into the displayed
 * collection or prepares a whole collection, and starts or stops updates for a security. The three
 * default dictionaries are empty; implementations fill them to override field names, colours or
 * formats.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Privotec.Core;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.PrivotecConvers;

namespace DrabeTia.Page.Strategy;

public interface IImportantDataStrategy
{
    List<QuoteField> GetQueryFields();

    void DecorateData(ObservableCollection<SecurityWatchData>? displayDatas, SecurityWatchData updateData);

    ObservableCollection<SecurityWatchData>? DecorateDatas(ObservableCollection<SecurityWatchData>? actualDatas);

    void StartUpdate(Security security);

    void StopUpdate();

    Dictionary<QuoteField, string> SpecialDispalyNameQuoteField => new()
    {
    };

    Dictionary<QuoteField, FieldValueColor> SpecialForegroundQuoteField => new()
    {
    };

    Dictionary<QuoteField, FieldValueFormat> SpecialTextFormatQuoteField => new()
    {
    };
}
