using DrabeTia.Glue;
using Privotec.Core;
using Privotec.Core.Auth.V1;
using Privotec.Sdk;
using StandIn.Servers.Quote;
using Xunit;

namespace DrabeTia.Tests
{
    // The user groups of the watch-list page through BlockManager, as the page, its group
    // manager dialog and the add-to menus call it.
    public class BlockManagerTests
    {
        static Security S(string code) => new Security(code);

        static List<string> Codes(BlockStockItem item) => item.Securities.Select(s => s.ToString()).ToList();

        static string Folder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "blocks-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void GroupsAreCreatedRenamedFilledReorderedAndKeptPerUser()
        {
            var folder = Folder();
            var manager = new BlockManager(folder);
            int blocksChanged = 0, favoritesChanged = 0;
            manager.BlocksChanged += (_, e) => { blocksChanged++; Assert.Same(manager.SelectBlock(Blocks.my_favourite), e.Blocks[0]); };
            manager.FavoritesChanged += (_, _) => favoritesChanged++;
            manager.Load();

            var next = manager.GetNextBlock();
            Assert.Equal(Block.SelfBlockIdBase, next.id);
            Assert.False(manager.IsValidName("自选股"));
            manager.AddBlock(new Block(next.id, "成长"));
            Assert.False(manager.IsValidName("成长"));
            Assert.True(manager.IsValidName("价值"));
            var second = manager.GetNextBlock();
            Assert.Equal(next.id + 1, second.id);
            manager.AddBlock(new Block(second.id, "价值"));

            var growth = manager.SelectBlock(next);
            manager.AddSecurityToBlock(next, new List<Security> { S("USHA600000"), S("USHA600001") });
            manager.AddSecurityToBlock(next, new List<Security> { S("USZA000001"), S("USHA600000") }, true);   // present one skipped
            Assert.Equal(new[] { "USZA000001", "USHA600000", "USHA600001" }, Codes(growth));
            manager.MoveSecurityToBottom(next, S("USZA000001"));
            manager.MoveSecurityBefore(next, S("USHA600000"), S("USHA600001"));
            Assert.Equal(new[] { "USHA600001", "USHA600000", "USZA000001" }, Codes(growth));
            manager.MoveSecurityAfter(next, S("USZA000001"), S("USHA600001"));
            manager.MoveSecurityToTop(next, S("USZA000001"));
            manager.RemoveSecurityFromBlock(next, new List<Security> { S("USHA600000") });
            Assert.Equal(new[] { "USZA000001", "USHA600001" }, Codes(growth));
            manager.RenameBlock(next, "成长股");
            manager.RemoveBlock(second, removeSecuritys: true);
            manager.RemoveBlock(Blocks.my_favourite, true, true);   // the favourites never go
            Assert.Equal(0, favoritesChanged);
            Assert.Equal(12, blocksChanged);   // Load and each edit, not the refused removal

            var reloaded = new BlockManager(folder);
            reloaded.Load();
            Assert.Equal(new[] { "自选股", "成长股" }, reloaded.AllBlocks().Select(t => t.Name));
            Assert.Equal(new[] { "USZA000001", "USHA600001" }, Codes(reloaded.SelectBlock(next)));
            Assert.Equal("自定义板块1", reloaded.GetNextBlock().name);
        }

        [Fact]
        public void FavouritesEditedInTheManagerGoBackToTheSelfStockService()
        {
            var manager = new BlockManager(Folder());
            var replayed = new List<List<Security>>();
            manager.FavoritesChanged += (_, e) => replayed.Add(e.Securites);
            manager.UpdateFavoriteStocks(new[] { S("USHA600000") });   // from the service: no echo
            manager.Load();
            Assert.Empty(replayed);

            manager.AddSecurityToBlock(Blocks.my_favourite, new List<Security> { S("USZA000001") }, true);
            Assert.Equal(new[] { "USZA000001", "USHA600000" }, replayed.Single().Select(s => s.ToString()));
        }

        [Fact]
        public void TheGroupDialogsEditedCopiesAreMergedBack()
        {
            var manager = new BlockManager(Folder());
            manager.UpdateFavoriteStocks(new[] { S("USHA600000"), S("USHA600001") });
            manager.Load();
            var a = manager.GetNextBlock();
            manager.AddBlock(new Block(a.id, "A"));
            var b = manager.GetNextBlock();
            manager.AddBlock(new Block(b.id, "B"));
            manager.AddSecurityToBlock(b, new List<Security> { S("USZA000001") });
            var liveB = manager.SelectBlock(b);
            List<Security> favourites = null;
            manager.FavoritesChanged += (_, e) => favourites = e.Securites;

            // As BlockOperater edits: rename B, move it to the top, delete A, a new group, and a
            // security taken out of the favourites.
            var copies = manager.GetDuplicateList();
            Assert.NotSame(liveB, copies[2]);
            copies[2].Name = "B2";
            copies.Remove(copies[1]);
            copies.Add(new BlockStockItem(new Block(manager.GetNextBlock(copies).id, "C"), false));
            copies[0].RemoveSecurity(S("USHA600000"));
            manager.MergeBlocks(copies);

            Assert.Equal(new[] { "自选股", "B2", "C" }, manager.AllBlocks().Select(t => t.Name));
            Assert.Same(liveB, manager.SelectBlock(b));
            Assert.Equal(new[] { "USZA000001" }, Codes(liveB));
            Assert.Equal(new[] { "USHA600001" }, favourites.Select(s => s.ToString()));

            for (int i = manager.AllBlocks().Count - 1; i < BlockManager.MaxBlockCount; i++)
                manager.AddBlock(manager.GetNextBlock());
            Assert.Null(manager.GetNextBlock());
        }

        // A group's rise on its tab: the group registers its codes with the index service (the web
        // stand-in), then reads the sums of their previous closes (6) and latest prices (10).
        [Fact]
        public async Task GroupRiseIsReadFromItsIndex()
        {
            TestSupport.StartWebProxy();
            var before = DataCenter.Current.UserToken;
            DataCenter.Current.UserToken = new AuthTokenV1 { Info = new AuthSessionV1 { Account = "rise", UserID = "rise" } };
            try
            {
                var group = new BlockStockItem(new Block(Block.SelfBlockIdBase, "成长"));
                group.AddSecurityRange(new[] { S("USHA600519"), S("USZA000001") });
                await group.SwitchRiseRate(true);
                var data = new QuoteServerV2().Data.ById;
                double prev = data["USHA600519"].PrevClose + data["USZA000001"].PrevClose;
                double latest = data["USHA600519"].Latest + data["USZA000001"].Latest;
                await TestSupport.Until(() => !double.IsNaN(group.AverageRise));
                Assert.Equal((latest - prev) / prev, group.AverageRise, 9);
                await group.SwitchRiseRate(false);
            }
            finally
            {
                DataCenter.Current.UserToken = before;
            }
        }
    }
}
