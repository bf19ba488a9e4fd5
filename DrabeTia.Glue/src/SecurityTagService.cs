/*
 * The user's notes on securities (the security tag window, the grids' note markers): per security
 * a name, a marker text and colour, and dated notes. LoadData reads them from the user's folder,
 * SaveData writes them back; every change raises the event its listeners refresh on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Privotec.Core;

namespace DrabeTia.Glue;

public interface ISecurityTagService
{
    event Action<Security, string> MarkChangedEvent;
    event Action<Security, string> MarkColorChangedEvent;
    event Action<Security> TagChangedEvent;

    void LoadData(string userFolder);
    string SaveData(string userFolder);
    TagMode GetLastestTag(Security security);
    List<TagMode> GetTags(Security security);
    string GetMark(Security security);
    string GetColor(Security security);
    void AddOrUpdateTag(Security security, DateTime date, string content);
    void DeleteTag(Security security, DateTime date);
    void AddOrUpdateMark(Security security, string mark);
    void AddOrUpdateColor(Security security, string color);
    void AddOrUpdateName(Security security, string name);
}

public class SecurityTagService : ISecurityTagService
{
    public const string FileName = "SecurityTag.json";

    public static SecurityTagService Instance { get; } = new SecurityTagService();

    /// <summary>One entry per security: its name, marker and colour, and its notes ordered by date.</summary>
    private class Entry
    {
        public string Name { get; set; }
        public string Mark { get; set; }
        public string Color { get; set; }
        public List<TagMode> Tags { get; set; } = new List<TagMode>();
    }

    private readonly object _lock = new object();
    private Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

    public event Action<Security, string> MarkChangedEvent;
    public event Action<Security, string> MarkColorChangedEvent;
    public event Action<Security> TagChangedEvent;

    public void LoadData(string userFolder)
    {
        var file = Path.Combine(userFolder, FileName);
        var entries = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(file)) : null;
        lock (_lock)
        {
            _entries = entries ?? new Dictionary<string, Entry>();
        }
    }

    /// <summary>Writes the notes into the folder (created when missing) and returns the file's path.</summary>
    public string SaveData(string userFolder)
    {
        Directory.CreateDirectory(userFolder);
        var file = Path.Combine(userFolder, FileName);
        lock (_lock)
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(_entries, Formatting.Indented));
        }
        return file;
    }

    public TagMode GetLastestTag(Security security) => GetTags(security).LastOrDefault();

    public List<TagMode> GetTags(Security security)
    {
        lock (_lock)
        {
            return Find(security)?.Tags.OrderBy(t => t.Date).ToList() ?? new List<TagMode>();
        }
    }

    public string GetMark(Security security)
    {
        lock (_lock) { return Find(security)?.Mark; }
    }

    public string GetColor(Security security)
    {
        lock (_lock) { return Find(security)?.Color; }
    }

    public void AddOrUpdateTag(Security security, DateTime date, string content)
    {
        lock (_lock)
        {
            var tags = Get(security).Tags;
            var tag = tags.FirstOrDefault(t => t.Date == date);
            if (tag == null)
            {
                tags.Add(new TagMode { Date = date, Content = content });
            }
            else
            {
                tag.Content = content;
            }
        }
        TagChangedEvent?.Invoke(security);
    }

    public void DeleteTag(Security security, DateTime date)
    {
        lock (_lock)
        {
            Find(security)?.Tags.RemoveAll(t => t.Date == date);
        }
        TagChangedEvent?.Invoke(security);
    }

    public void AddOrUpdateMark(Security security, string mark)
    {
        lock (_lock) { Get(security).Mark = mark; }
        MarkChangedEvent?.Invoke(security, mark);
    }

    public void AddOrUpdateColor(Security security, string color)
    {
        lock (_lock) { Get(security).Color = color; }
        MarkColorChangedEvent?.Invoke(security, color);
    }

    public void AddOrUpdateName(Security security, string name)
    {
        lock (_lock) { Get(security).Name = name; }
    }

    private Entry Find(Security security) => security is null ? null : _entries.GetValueOrDefault(security.ToString());

    private Entry Get(Security security)
    {
        var key = security.ToString();
        if (!_entries.TryGetValue(key, out var entry))
        {
            _entries[key] = entry = new Entry();
        }
        return entry;
    }
}
