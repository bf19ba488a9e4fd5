/*
 * Keeps each kind of quote grid's column widths for the user who is logged in: the grid saves its
 * columns when a width changes and reads them back when it loads its columns. They are kept in
 * SecurityGridHeader.json in the user's folder, by grid type.
 */
using System.Collections.Generic;
using System.IO;
using DrabeTia.Util;
using Newtonsoft.Json;

namespace Privotec.Sdk
{
    public class SecurityGridConfig
    {
        public uint fieldId { get; set; }
        public string name { get; set; }
        public int width { get; set; }
    }

    public class SecurityGridHeaderService
    {
        public static SecurityGridHeaderService Instance { get; } = new SecurityGridHeaderService();

        private static string FilePath => Path.Combine(AppPath.UserUserFolder, "SecurityGridHeader.json");

        private Dictionary<GRID_TYPE, List<SecurityGridConfig>> Load()
            => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<GRID_TYPE, List<SecurityGridConfig>>>(File.ReadAllText(FilePath)) ?? new() : new();

        /// <summary>The saved columns of the grid type, or null when none are saved.</summary>
        public List<SecurityGridConfig> Get(GRID_TYPE type)
        {
            lock (this)
                return Load().TryGetValue(type, out var configs) ? configs : null;
        }

        public void Save(GRID_TYPE type, List<SecurityGridConfig> configs)
        {
            lock (this)
            {
                var all = Load();
                all[type] = configs;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
            }
        }
    }
}
