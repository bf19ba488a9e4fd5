/*
 * What the login fetches from the quote servers before the main window opens (all from the block
 * tree and link tables of the quote servers):
 * - InitMarketIni: the markets' rule blocks, handed to SecurityToBlock;
 * - BlockTreeClass: each block's name and number of securities;
 * - StockLinkClass: the link tables (e.g. a sector index's code to its block id in hex, an
 *   underlying's code to its options), by table name;
 * - NewStockLinkClass: the same tables again once the others are in, merged and written to
 *   StockLinkPath as an ini file ([table] then code=value lines).
 * A failed request leaves what was loaded before.
 */
using System.Text;
using Newtonsoft.Json.Linq;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.Sdk
{
    internal static class BlockTreeRequest
    {
        public static async Task<JObject> Send(string op)
        {
            var reply = await DataCenter.Current.SendAsync<DataResponseV2>(false, op, new JObject());
            return reply.IsBad ? null : reply.Data as JObject;
        }
    }

    public class InitMarketIni
    {
        public static InitMarketIni Instance { get; } = new InitMarketIni();

        public async Task Initialize()
        {
            if ((await BlockTreeRequest.Send("blocks"))?["rows"] is JArray rows)
                SecurityToBlock.Instance.Load(rows);
        }
    }

    public class BlockTreeClass
    {
        public static BlockTreeClass Instance { get; } = new BlockTreeClass();

        private Dictionary<int, (string Name, int Count)> _blocks = new();

        public async Task GetBlockTree()
        {
            if ((await BlockTreeRequest.Send("blocks"))?["rows"] is JArray rows)
                _blocks = rows.OfType<JObject>().ToDictionary(r => (int)r["id"], r => ((string)r["name"], (int?)r["count"] ?? 0));
        }

        /// <summary>The number of securities of the block, 0 for a block the tree does not hold.</summary>
        public int GetSecuritiesByBlock(Block block)
            => block is not null && _blocks.TryGetValue(block.id, out var b) ? b.Count : 0;
    }

    public class StockLinkClass
    {
        public static StockLinkClass Instance { get; } = new StockLinkClass();

        private readonly Dictionary<string, Dictionary<string, string>> _tables = new(StringComparer.OrdinalIgnoreCase);

        public async Task GetStockLink()
        {
            if ((await BlockTreeRequest.Send("stocklink"))?["tables"] is JObject tables)
                Merge(tables);
        }

        internal void Merge(JObject tables)
        {
            lock (_tables)
                foreach (var table in tables.Properties().Where(p => p.Value is JObject))
                {
                    if (!_tables.TryGetValue(table.Name, out var rows))
                        _tables[table.Name] = rows = new Dictionary<string, string>();
                    foreach (var row in ((JObject)table.Value).Properties())
                        rows[row.Name] = (string)row.Value ?? string.Empty;
                }
        }

        internal Dictionary<string, Dictionary<string, string>> Tables
        {
            get { lock (_tables) return _tables.ToDictionary(t => t.Key, t => new Dictionary<string, string>(t.Value)); }
        }

        /// <summary>The rows (code, linked value) of the table; empty for an unknown table.</summary>
        public List<KeyValuePair<string, string>> GetStockLink(string table)
        {
            lock (_tables)
                return _tables.TryGetValue(table ?? string.Empty, out var rows) ? rows.ToList() : new List<KeyValuePair<string, string>>();
        }

        /// <summary>The value the table links to the code, empty when there is none.</summary>
        public string GetBlockBySecurity(string table, string code)
        {
            lock (_tables)
                return _tables.TryGetValue(table ?? string.Empty, out var rows) && rows.TryGetValue(code ?? string.Empty, out var value) ? value : string.Empty;
        }
    }

    public class NewStockLinkClass
    {
        public static NewStockLinkClass Instance { get; } = new NewStockLinkClass();

        public string StockLinkPath { get; set; }

        public async Task RequestNewStockLink()
        {
            if ((await BlockTreeRequest.Send("stocklink"))?["tables"] is not JObject tables)
                return;
            StockLinkClass.Instance.Merge(tables);
            if (string.IsNullOrEmpty(StockLinkPath))
                return;
            var ini = new StringBuilder();
            foreach (var table in StockLinkClass.Instance.Tables)
            {
                ini.Append('[').Append(table.Key).Append("]\n");
                foreach (var row in table.Value)
                    ini.Append(row.Key).Append('=').Append(row.Value).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StockLinkPath)));
            File.WriteAllText(StockLinkPath, ini.ToString());
        }
    }
}
