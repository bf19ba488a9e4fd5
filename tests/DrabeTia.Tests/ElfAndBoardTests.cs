using System.Globalization;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.UI;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.Series;
using DrabeTia.Widgets;
using Privotec.Core;
using Xunit;

using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The keyboard elf (J15) and the mini board (J19) in the main window that a B2C login opens
    // (PageJobsTests' window).
    [Collection("DataCenter")]
    public class ElfAndBoardTests : IClassFixture<MvvmAppTests.Servers>
    {
        private readonly MvvmAppTests.Servers servers;
        public ElfAndBoardTests(MvvmAppTests.Servers servers) => this.servers = servers;

        // J15: an answer that comes after its search was left (Esc) does not fill the elf.
        [AvaloniaFact]
        public async Task AnswerToALeftSearchIsDropped()
        {
            await PageJobsTests.Open(servers);
            var elf = MainController.Instance.MainViewModel.ElfKeyBoardViewModel;
            elf.SearchText = "600036";
            await Until(() => elf.Result.Any(r => r.Code == "600036"));
            elf.SearchText = "600000";
            elf.SearchText = string.Empty;
            await DataCenter.Current.RequestQuerySecuritiesV2("600000");
            await Task.Delay(1000);
            Dispatcher.UIThread.RunJobs();
            Assert.DoesNotContain(elf.Result, r => r.Code == "600000");
        }

        // J19: a mini-board row at the board's least width shows its time whole, and the board's
        // settings show the speed band of the first alert.
        [AvaloniaFact]
        public async Task MiniBoardShowsWholeTimesAndTheBandSetting()
        {
            var row = new Window { Width = 251, Height = 20, Content = new WatchAssistItemWidget { TimeStamp = "14:56:58" } };
            row.Show();
            var time = row.GetLogicalDescendants().OfType<PrivotecText>().First();
            var text = new FormattedText(time.Text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(FontKeys.DefaultFamily), time.FontSize, null);
            Assert.True(text.Width <= time.Bounds.Width - time.Padding.Left, $"{text.Width} in {time.Bounds.Width}");
            row.Close();

            await PageJobsTests.Open(servers);
            WatchAssistsConfig.Instance.LoadDefaultConfig();
            Window board = null, settings = null;
            using (Window.WindowOpenedEvent.AddClassHandler<MiniBoardWindow>((w, _) => board = w))
                MainController.Instance.MainViewModel.MiniBoardOpenCommand.Execute().Subscribe();
            var widget = board.GetLogicalDescendants().OfType<WatchAssistWidget>().Single();
            var menu = (ContextMenu)typeof(WatchAssistWidget).GetField("_contextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(widget);
            using (Window.WindowOpenedEvent.AddClassHandler<WatchAssistSettingWindow>((w, _) => settings = w))
                ((IEnumerable<MenuItem>)menu.ItemsSource).Single(m => (string)m.Header == "设置").RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            Assert.Contains(settings.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == "1.5% 至 10.5%");
            settings.Close();
            board.Hide();
        }

        // A text series with no text yet draws nothing instead of throwing.
        [AvaloniaFact]
        public void TextWithoutTextRenders()
        {
            var window = new Window { Width = 100, Height = 30, Content = new PrivotecText() };
            window.Show();
            Bitmap frame = null;
            for (int i = 0; i < 5 && frame == null; i++)
                frame = window.CaptureRenderedFrame();
            window.Close();
            Assert.NotNull(frame);
        }
    }
}
