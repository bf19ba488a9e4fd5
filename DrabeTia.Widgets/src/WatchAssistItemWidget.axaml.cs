/*
 * A Border for one watch-assist entry that loads its XAML layout when constructed. Six styled
 * properties hold the entry's display values: time stamp, security name, change type name and the
 * count or volume text, plus two brushes for the value and name colours. Because they are styled
 * properties, markup, bindings and styles can set them and react to changes. The text values are
 * plain strings, so any formatting is done by whoever sets them.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace DrabeTia.Widgets
{
    public class WatchAssistItemWidget : Border
    {
        /// <summary>
        /// Kept as text rather than a time type, so it is shown exactly as given.
        /// </summary>
        public static readonly StyledProperty<string> TimeStampProperty = AvaloniaProperty.Register<WatchAssistItemWidget, string>(nameof(TimeStamp));

        public static readonly StyledProperty<string> SecurityNameProperty = AvaloniaProperty.Register<WatchAssistItemWidget, string>(nameof(SecurityName));

        public static readonly StyledProperty<string> UnusualNameProperty = AvaloniaProperty.Register<WatchAssistItemWidget, string>(nameof(UnusualName));

        public static readonly StyledProperty<string> VolumeVolProperty = AvaloniaProperty.Register<WatchAssistItemWidget, string>(nameof(VolumeVol));

        /// <summary>
        /// Typed as Brush rather than IBrush, so only objects derived from Brush can be assigned.
        /// </summary>
        public static readonly StyledProperty<Brush> ValueForegroundProperty = AvaloniaProperty.Register<WatchAssistItemWidget, Brush>(nameof(ValueForeground));

        /// <summary>
        /// A separate brush from ValueForeground, so the name and the value can take different
        /// colours.
        /// </summary>
        public static readonly StyledProperty<Brush> SecurityNameForegroundProperty = AvaloniaProperty.Register<WatchAssistItemWidget, Brush>(nameof(SecurityNameForeground));

        /// <summary>
        /// 时间戳
        /// </summary>
        public string TimeStamp
        {
            get => GetValue(TimeStampProperty);
            set => SetValue(TimeStampProperty, value);
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string SecurityName
        {
            get => GetValue(SecurityNameProperty);
            set => SetValue(SecurityNameProperty, value);
        }

        /// <summary>
        /// 异动类型名称
        /// </summary>
        public string UnusualName
        {
            get => GetValue(UnusualNameProperty);
            set => SetValue(UnusualNameProperty, value);
        }

        /// <summary>
        /// 笔数/成交量（箭头）
        /// </summary>
        public string VolumeVol
        {
            get => GetValue(VolumeVolProperty);
            set => SetValue(VolumeVolProperty, value);
        }

        /// <summary>
        /// 价值颜色
        /// </summary>
        public Brush ValueForeground
        {
            get => GetValue(ValueForegroundProperty);
            set => SetValue(ValueForegroundProperty, value);
        }

        /// <summary>
        /// 证券名称颜色
        /// </summary>
        public Brush SecurityNameForeground
        {
            get => GetValue(SecurityNameForegroundProperty);
            set => SetValue(SecurityNameForegroundProperty, value);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public WatchAssistItemWidget()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
