/*
 * The user's watch-list groups: the favourites group (自选股, fed from the self-stock service through
 * UpdateFavoriteStocks) at the head, then the user's own groups, kept per user in SelfBlocks.json
 * under the user folder. Every edit goes to the live BlockStockItem objects the pages show, then
 * raises BlocksChanged; an edit of the favourites raises FavoritesChanged, which the watch-list
 * page replays into the self-stock service (and so to the cloud). Changed groups are written at
 * once, or every few seconds while the page synchronizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Timer = System.Timers.Timer;
using DrabeTia.Glue;
using DrabeTia.Util;
using Newtonsoft.Json;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.Sdk
{
    public delegate void BlocksChangedEventHandler(object sender, BlocksChangedEventArgs args);

    public delegate void FavoritesChangedEventHandler(object sender, FavoritesChangedEventArgs args);

    public class BlocksChangedEventArgs : EventArgs
    {
        public BlocksChangedEventArgs(List<BlockStockItem> blocks) => Blocks = blocks;

        /// <summary>All groups, favourites first.</summary>
        public List<BlockStockItem> Blocks { get; }
    }

    public class FavoritesChangedEventArgs : EventArgs
    {
        public FavoritesChangedEventArgs(List<Security> securities) => Securites = securities;

        public List<Security> Securites { get; }
    }

    /// <summary>The favourites (my_favourite) as a group.</summary>
    public class FavoriteStockItem : BlockStockItem
    {
        public FavoriteStockItem() : base(Blocks.my_favourite)
        {
        }
    }

    public class BlockManager
    {
        /// <summary>How many own groups a user may create.</summary>
        public const int MaxBlockCount = 20;

        private const string FileName = "SelfBlocks.json";

        public static BlockManager Instance { get; } = new BlockManager();

        private readonly string _folder;
        private readonly FavoriteStockItem _favorites = new FavoriteStockItem();
        private readonly List<BlockStockItem> _items = new List<BlockStockItem>();
        private bool _listChanged;
        private Timer _timer;

        /// <param name="folder">Where the groups are kept; null for the current user's folder.</param>
        public BlockManager(string folder = null)
        {
            _folder = folder;
            _items.Add(_favorites);
        }

        public event BlocksChangedEventHandler BlocksChanged;

        public event FavoritesChangedEventHandler FavoritesChanged;

        private string FilePath => Path.Combine(_folder ?? AppPath.UserUserFolder, FileName);

        /// <summary>Reads the user's groups, keeping the favourites at the head.</summary>
        public void Load()
        {
            lock (_items)
            {
                _items.RemoveRange(1, _items.Count - 1);
                try
                {
                    if (File.Exists(FilePath))
                    {
                        var config = JsonConvert.DeserializeObject<BlockConfig>(File.ReadAllText(FilePath));
                        _items.AddRange(config?.Items?.Where(t => t?.Block != null && t.Block != Blocks.my_favourite)
                                        ?? Enumerable.Empty<BlockStockItem>());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning("自选板块读取失败：" + ex.Message);
                }
                _items.ForEach(t => t.ResetChangeMark());
                _listChanged = false;
            }
            RaiseBlocksChanged();
        }

        /// <summary>Takes the favourites as the self-stock service holds them; raises no event.</summary>
        public void UpdateFavoriteStocks(IEnumerable<Security> securities)
        {
            lock (_items)
            {
                _favorites.Securities.Clear();
                _favorites.AddSecurityRange(securities ?? Enumerable.Empty<Security>(), false);
            }
        }

        public List<BlockStockItem> AllBlocks()
        {
            lock (_items)
            {
                return _items.ToList();
            }
        }

        /// <summary>Copies of all groups, for editing in the group manager and handing back to MergeBlocks.</summary>
        public List<BlockStockItem> GetDuplicateList()
        {
            lock (_items)
            {
                return _items.Select(t => t.Clone<BlockStockItem>()).ToList();
            }
        }

        public BlockStockItem SelectBlock(Block block)
        {
            lock (_items)
            {
                return _items.FirstOrDefault(t => t.Block == block);
            }
        }

        /// <summary>A name no group (favourites included) bears yet.</summary>
        public bool IsValidName(string name)
        {
            lock (_items)
            {
                return !string.IsNullOrEmpty(name) && !_items.Any(t => t.Name == name);
            }
        }

        /// <summary>
        /// A free id and name for a new own group among the given groups (the manager's own when
        /// null); null when MaxBlockCount own groups exist.
        /// </summary>
        public Block GetNextBlock(IEnumerable<BlockStockItem> blocks = null)
        {
            var list = blocks?.ToList() ?? AllBlocks();
            var own = list.Where(t => t.Block != null && t.Block.id >= Block.SelfBlockIdBase).ToList();
            if (own.Count >= MaxBlockCount)
            {
                return null;
            }

            int id = own.Count == 0 ? Block.SelfBlockIdBase : own.Max(t => t.Block.id) + 1;
            int n = 1;
            while (list.Any(t => t.Name == "自定义板块" + n))
            {
                n++;
            }
            return new Block(id, "自定义板块" + n);
        }

        public void AddBlock(Block block)
        {
            lock (_items)
            {
                if (_items.Any(t => t.Block == block))
                {
                    return;
                }
                _items.Add(new BlockStockItem(block, true));
                _listChanged = true;
            }
            Changed(null);
        }

        public void RenameBlock(Block block, string name)
        {
            Edit(block, item => item.Name = name);
        }

        /// <summary>Removes an own group (never the favourites), emptying it first when asked.</summary>
        public void RemoveBlock(Block block, bool removeSecuritys = false, bool notify = true)
        {
            lock (_items)
            {
                var item = _items.FirstOrDefault(t => t.Block == block);
                if (item == null || item == _favorites)
                {
                    return;
                }
                if (removeSecuritys)
                {
                    item.RemoveAllSecurity();
                }
                _items.Remove(item);
                _listChanged = true;
            }
            if (notify)
            {
                Changed(null);
            }
            else
            {
                SaveUnlessSynchronizing();
            }
        }

        /// <summary>
        /// Takes back the edited copies from GetDuplicateList: their order, names, securities, new
        /// groups, and the removal of own groups left out. The favourites stay at the head.
        /// </summary>
        public void MergeBlocks(IEnumerable<BlockStockItem> edited)
        {
            bool favoritesChanged;
            lock (_items)
            {
                var old = _items.ToList();
                var merged = new List<BlockStockItem> { _favorites };
                foreach (var copy in edited.Where(t => t?.Block != null))
                {
                    var item = old.FirstOrDefault(t => t.Block == copy.Block);
                    if (item == _favorites || merged.Contains(item))
                    {
                        continue;
                    }
                    item ??= new BlockStockItem(copy.Block, true);
                    if (item.Name != copy.Name)
                    {
                        item.Name = copy.Name;
                    }
                    if (item.IsSelfBlock && !item.Securities.SequenceEqual(copy.Securities))
                    {
                        item.Securities.Clear();
                        item.AddSecurityRange(copy.Securities);
                    }
                    merged.Add(item);
                }
                var favoriteCopy = edited.FirstOrDefault(t => t?.Block == Blocks.my_favourite);
                favoritesChanged = favoriteCopy != null && !_favorites.Securities.SequenceEqual(favoriteCopy.Securities);
                if (favoritesChanged)
                {
                    _favorites.Securities.Clear();
                    _favorites.AddSecurityRange(favoriteCopy.Securities);
                }

                _listChanged |= !merged.SequenceEqual(old);
                _items.Clear();
                _items.AddRange(merged);
            }
            Changed(favoritesChanged ? _favorites : null);
        }

        public void AddSecurityToBlock(Block block, List<Security> securities, bool addToTop = false)
        {
            Edit(block, item =>
            {
                var add = securities.Where(s => !Security.IsNullOrBad(s) && !item.Securities.Contains(s)).Distinct();
                // Added one by one at the top, so they go in reversed to keep their order.
                foreach (var s in addToTop ? add.Reverse() : add)
                {
                    item.AddSecurity(s, addToTop);
                }
            });
        }

        public void RemoveSecurityFromBlock(Block block, List<Security> securities)
        {
            Edit(block, item => securities.ForEach(item.RemoveSecurity));
        }

        public void MoveSecurityToTop(Block block, Security security)
        {
            Edit(block, item => item.ToTopSecurity(security));
        }

        public void MoveSecurityToBottom(Block block, Security security)
        {
            Edit(block, item =>
            {
                if (item.Securities.Contains(security))
                {
                    item.RemoveSecurity(security);
                    item.AddSecurity(security);
                }
            });
        }

        public void MoveSecurityBefore(Block block, Security target, Security moved)
        {
            Edit(block, item => item.MoveSecurity(target, moved, true));
        }

        public void MoveSecurityAfter(Block block, Security target, Security moved)
        {
            Edit(block, item => item.MoveSecurity(target, moved, false));
        }

        /// <summary>While the watch-list page is shown, changed groups are written every few seconds.</summary>
        public void StartSynchronize()
        {
            lock (_items)
            {
                if (_timer != null)
                {
                    return;
                }
                _timer = new Timer(3000);
                _timer.Elapsed += (_, _) => Save();
                _timer.Start();
            }
        }

        public void StopSynchronize()
        {
            lock (_items)
            {
                _timer?.Dispose();
                _timer = null;
            }
            Save();
        }

        private void Edit(Block block, Action<BlockStockItem> edit)
        {
            BlockStockItem item;
            lock (_items)
            {
                item = _items.FirstOrDefault(t => t.Block == block);
                if (item == null)
                {
                    return;
                }
                edit(item);
            }
            Changed(item == _favorites ? _favorites : null);
        }

        private void Changed(FavoriteStockItem favorites)
        {
            SaveUnlessSynchronizing();
            if (favorites != null)
            {
                FavoritesChanged?.Invoke(this, new FavoritesChangedEventArgs(favorites.Securities.ToList()));
            }
            RaiseBlocksChanged();
        }

        private void RaiseBlocksChanged() => BlocksChanged?.Invoke(this, new BlocksChangedEventArgs(AllBlocks()));

        /// <summary>While the page synchronizes, the timer writes the changes.</summary>
        private void SaveUnlessSynchronizing()
        {
            if (_timer == null)
            {
                Save();
            }
        }

        /// <summary>Writes the own groups when they changed since the last write.</summary>
        private void Save()
        {
            lock (_items)
            {
                var own = _items.Where(t => t != _favorites).ToList();
                if (!_listChanged && !own.Any(t => t.IsChanged))
                {
                    return;
                }
                try
                {
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(
                        new BlockConfig { Version = DateTime.Now.Ticks, IsListChanged = _listChanged, Items = own }, Formatting.Indented));
                    own.ForEach(t => t.ResetChangeMark());
                    _listChanged = false;
                }
                catch (Exception ex)
                {
                    Logger.Warning("自选板块保存失败：" + ex.Message);
                }
            }
        }
    }
}
