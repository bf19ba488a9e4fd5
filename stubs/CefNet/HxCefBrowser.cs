// Stand-in for the embedded Chromium browser control of the maker's CefNet wrapper: it renders no
// page. It shows the address it was given and the cookies the shared store holds for it, records
// the scripts the host runs in the page, and hands a page's call of a host function to the API
// object's [BrowserApi] dispatch, returning that dispatch's answer. A call typed into its script
// line (e.g. Quote.getServerTime()) runs as the page's would; calls, answers and host scripts are
// listed under the address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Newtonsoft.Json.Linq;

namespace CefNet.Avalonia.PrivotecCef
{
    /// <summary>
    /// Names the host function a page calls, e.g. "Quote.getData".
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class BrowserApiAttribute : Attribute
    {
        public BrowserApiAttribute(string methodName)
        {
            MethodName = methodName;
        }

        public string MethodName { get; }
    }

    /// <summary>
    /// An API object handed to a browser: runs the host function named by a page's call with the
    /// calling browser, the call's arguments and their count, and gives back its answer.
    /// </summary>
    public interface IExecutable
    {
        object Execute(string apiName, object instance, object[] objParams, int count);
    }

    public class CefAppImpl : CefNetApplication
    {
    }

    public class HxCefBrowser : Border
    {
        public delegate void MainWndCefInputHandler(char c);

        public delegate void CefLoginHandler(string account, string passwd, string exprtime, HxCefBrowser browser);

        public delegate void CefSwitchPageHandler(string commandCode);

        /// <summary>
        /// Receives each character typed into the page, for the main window's keyboard.
        /// </summary>
        public MainWndCefInputHandler cefInputMainWndHandler;

        /// <summary>
        /// Raised by the host's login API when a page reports a login.
        /// </summary>
        public CefLoginHandler cefLoginHandler;

        /// <summary>
        /// Raised by the host's API when a page asks to switch to another code.
        /// </summary>
        public CefSwitchPageHandler cefSwitchPageHandler;

        private readonly TextBlock _page = new TextBlock { TextWrapping = TextWrapping.Wrap };

        private readonly List<string> _scripts = new List<string>();

        private readonly List<string> _console = new List<string>();

        private string _url;

        public HxCefBrowser() : this(null)
        {
        }

        public HxCefBrowser(object apiObject)
        {
            ApiObject = apiObject;
            var scriptLine = new TextBox { Watermark = "Quote.getServerTime()" };
            scriptLine.KeyDown += async (_, e) =>
            {
                if (e.Key != Key.Enter || string.IsNullOrWhiteSpace(scriptLine.Text))
                    return;
                var script = scriptLine.Text;
                scriptLine.Text = string.Empty;
                e.Handled = true;
                string answer;
                try
                {
                    answer = Convert.ToString(await RunPageScript(script));
                }
                catch (Exception ex)
                {
                    answer = "Error: " + (ex.InnerException ?? ex).Message;
                }
                _console.Add(script + " => " + answer);
                Reload();
            };
            DockPanel.SetDock(scriptLine, Dock.Bottom);
            Child = new DockPanel { Focusable = true, Background = Brushes.Transparent, Children = { scriptLine, _page } };
            Child.TextInput += (_, e) =>
            {
                foreach (var c in e.Text ?? string.Empty)
                    cefInputMainWndHandler?.Invoke(c);
                // the page keeps what is typed into it, as Chromium does: the window sees none of it
                e.Handled = true;
            };
        }

        public object ApiObject { get; }

        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                Reload();
            }
        }

        public Window ParentWindow => TopLevel.GetTopLevel(this) as Window;

        /// <summary>
        /// The scripts the host ran in the page, oldest first.
        /// </summary>
        public IReadOnlyList<string> Scripts => _scripts;

        public void Reload()
        {
            var cookies = CefCookieManager.GetGlobalManager(null).GetCookies(_url);
            _page.Text = string.Join("\n", new[] { _url, cookies.Count == 0 ? null : "Cookie: " + string.Join("; ", cookies.Select(c => c.Name + "=" + c.Value)) }
                .Concat(_console).Where(line => line != null));
        }

        /// <summary>
        /// The page has no native window to fit, so only the layout is renewed.
        /// </summary>
        public void ResetBounds()
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// Marks a browser hosted in a window that is already open; the stand-in needs no setup for it.
        /// </summary>
        public void SetIsInOpenWindow()
        {
        }

        public void ExecuteJavaScript(string code)
        {
            _scripts.Add(code);
            _console.Add(code);
            global::Avalonia.Threading.Dispatcher.UIThread.Post(Reload);
        }

        public void Close()
        {
            Url = null;
        }

        /// <summary>
        /// The page calls a host function, e.g. <c>Passport.get("userid")</c>: the arguments are
        /// JSON values, handed on as JTokens. An awaited answer is unwrapped.
        /// </summary>
        public async Task<object> RunPageScript(string script)
        {
            int open = script.IndexOf('(');
            var apiName = script.Substring(0, open).Trim();
            if (ApiObject is not IExecutable api)
                throw new InvalidOperationException(apiName + " is not defined");
            var args = JArray.Parse("[" + script.Substring(open + 1, script.LastIndexOf(')') - open - 1) + "]").Cast<object>().ToArray();
            var answer = api.Execute(apiName, this, args, args.Length);
            if (answer is Task task)
            {
                await task;
                answer = task.GetType().GetProperty("Result")?.GetValue(task);
            }
            return answer;
        }
    }
}
