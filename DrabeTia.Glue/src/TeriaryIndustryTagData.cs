/*
 * One tag of the sector page's sub-industry strip: the sub-industry, how many members it has, and
 * its name and rise as the view model fills them in; the tag binds to these by name.
 */
using System.ComponentModel;
using Avalonia.Media;
using Privotec.Core;

namespace DrabeTia.Glue;

public class TeriaryIndustryTagData : INotifyPropertyChanged
{
    private string _securityName;
    private string _risePercentage;
    private IBrush _risePercentageForeground;

    public event PropertyChangedEventHandler PropertyChanged;

    public Security Security { get; set; }

    public int BlockCount { get; set; }

    public string SecurityName
    {
        get => _securityName;
        set
        {
            _securityName = value;
            Raise(nameof(SecurityName));
            Raise(nameof(SecurityNameAndCount));
        }
    }

    /// <summary>The tag's text: the name followed by the member count, e.g. 白酒(20).</summary>
    public string SecurityNameAndCount => $"{SecurityName}({BlockCount})";

    public string RisePercentage
    {
        get => _risePercentage;
        set { _risePercentage = value; Raise(nameof(RisePercentage)); }
    }

    public IBrush RisePercentageForeground
    {
        get => _risePercentageForeground;
        set { _risePercentageForeground = value; Raise(nameof(RisePercentageForeground)); }
    }

    private void Raise(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
