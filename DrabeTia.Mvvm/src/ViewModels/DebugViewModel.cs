/*
 * Collects each message raised by Logger into one growing text property, stamped with the local
 * time, so a bound view can show the running log.
 */
using Avalonia;
using Avalonia.Layout;
using Avalonia.Media;
using System;
using ReactiveUI;

using DrabeTia.Glue;
using Privotec.Core.Protocols;

namespace DrabeTia.Mvvm.ViewModels
{
    public class DebugViewModel : ViewModelBase
    {
        private string _logContent;
        public DebugViewModel()
        {
            Logger.LogOutput += new LogOutputEventHandler(Current_NewLog);
        }
        private void Current_NewLog(string content, LogLevel log_level)
        {
            // Each entry begins with a newline, so the text starts with an empty line; assigning
            // through LogContent notifies the view of the change.
            LogContent += string.Format("\n{0} - {1}", DateTime.Now, content);
        }

        public string LogContent
        {
            get => _logContent;

            set => this.RaiseAndSetIfChanged(ref _logContent, value);
        }
    }
}
