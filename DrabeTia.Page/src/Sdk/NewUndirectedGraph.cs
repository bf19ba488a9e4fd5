/*
 * The undirected graph between convertible bonds and their underlying stocks, built from the quote
 * servers' stock link table KzzTable (bond's full code = underlying's full code): Query gives a
 * security's neighbours (a bond's stock, a stock's bonds), BondsQuery a bond's underlying stock.
 */
using Privotec.Core;
using Privotec.Sdk;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.Page.ViewModels.SecurityGridViewModels
{
    public class NewUndirectedGraph
    {
        public const string KzzTable = "Stock_KZZ_ZG";

        public static NewUndirectedGraph Instance { get; } = new NewUndirectedGraph();

        private Dictionary<Security, HashSet<Security>> Edges()
        {
            var edges = new Dictionary<Security, HashSet<Security>>();
            void Add(Security a, Security b)
            {
                if (!edges.TryGetValue(a, out var set)) edges[a] = set = new HashSet<Security>();
                set.Add(b);
            }
            foreach (var row in StockLinkClass.Instance.GetStockLink(KzzTable))
            {
                Security bond = new Security(row.Key), stock = new Security(row.Value);
                if (bond.IsBad() || stock.IsBad()) continue;
                Add(bond, stock);
                Add(stock, bond);
            }
            return edges;
        }

        public List<Security> Query(Security security)
            => Edges().TryGetValue(security, out var set) ? set.ToList() : new List<Security>();

        public List<Security> Query(IEnumerable<Security> securities)
        {
            var edges = Edges();
            return securities.SelectMany(s => edges.TryGetValue(s, out var set) ? set : Enumerable.Empty<Security>()).Distinct().ToList();
        }

        public Security BondsQuery(Security bond) => Query(bond).FirstOrDefault() ?? Security.BadSecurity;
    }
}
