/*
 * Swaps the stock Avalonia managed file dialog for MyManagedFileChooser, with its own view model
 * and an overwrite confirmation. Start must run before a picker opens: it watches the desktop
 * window count, and when the newest window carries a stock ManagedFileChooserViewModel it rebinds
 * that window from the picker options. End must run after the picker returns: it reads the chosen
 * paths from the shared static view model, then drops the subscription. Both calls do nothing
 * unless the gate delegate exists and returns true.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Dialogs;
using Avalonia.Dialogs.Internal;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DrabeTia.UI.Avalonia.Helpers.StorageProvider
{
    public class StorageProviderHelper
    {
        /// <summary>
        /// When this is null or returns false, Start leaves the stock dialog alone and End reports
        /// a null path.
        /// </summary>
        public static IsUseAvaloniaManagedSystemDialogs? m_fnIsUseAvaloniaManagedSystemDialogs { get; set; }

        /// <summary>
        /// Kept so End can stop watching for new windows once the dialog session finishes.
        /// </summary>
        private static IDisposable? _observable;

        /// <summary>
        /// Shared between ReBinding, which sets it, and End, which reads its result and clears it.
        /// </summary>
        private static MyManagedFileChooserViewModel? _viewModel;

        public static void Start(object? options)
        {
            if (!(m_fnIsUseAvaloniaManagedSystemDialogs?.Invoke() ?? false)) return;

            if (Application.Current!.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // The subscription fires on every count change, including when windows close. The
                // view-model type check below keeps those extra firings from doing anything.
                _observable = desktop.Windows.ObservableForProperty(Windows => Windows.Count).Subscribe(windows =>
                {
                    if (windows != null)
                    {
                        List<Window>? listWindows = desktop.Windows?.ToList();
                        // The newest window is taken to be the last one in the lifetime's list.
                        Window? window = listWindows?.LastOrDefault();
                        if (window != null)
                        {
                            ManagedFileChooserViewModel? viewModel = window.DataContext as ManagedFileChooserViewModel;
                            // A window that already holds the custom view model is skipped, so
                            // later count changes don't rebind it a second time.
                            if (viewModel != null && viewModel as MyManagedFileChooserViewModel == null)
                            {
                                // The options type picks the constructor: save, then open, then
                                // folder. Any other options object leaves the stock dialog in
                                // place.
                                FilePickerSaveOptions? savePicker = options as FilePickerSaveOptions;
                                if (savePicker != null)
                                {
                                    ReBinding(window, new MyManagedFileChooserViewModel(savePicker, new ManagedFileDialogOptions()));
                                }
                                else
                                {
                                    FilePickerOpenOptions? openPicker = options as FilePickerOpenOptions;
                                    if (openPicker != null)
                                    {
                                        ReBinding(window, new MyManagedFileChooserViewModel(openPicker, new ManagedFileDialogOptions()));
                                    }
                                    else
                                    {
                                        FolderPickerOpenOptions? folderPicker = options as FolderPickerOpenOptions;
                                        if (folderPicker != null)
                                        {
                                            ReBinding(window, new MyManagedFileChooserViewModel(folderPicker, new ManagedFileDialogOptions()));
                                        }
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }

        private static void ReBinding(Window window, MyManagedFileChooserViewModel newVieModel)
        {
            if (window != null && newVieModel != null)
            {
                _viewModel = newVieModel;
                window.WindowStartupLocation = global::Avalonia.Controls.WindowStartupLocation.CenterScreen;
                // Clearing DataContext before replacing Content, and setting the new view model
                // only afterward, binds the new chooser view only to the new view model.
                window.DataContext = null;
                window.Content = new MyManagedFileChooser();
                window.DataContext = newVieModel;
                // Closing the window from the title bar or elsewhere also ends the chooser through
                // Cancel.
                window.Closed += (object? e, EventArgs i) =>
                {
                    newVieModel.Cancel();
                };
                newVieModel.CancelRequested += () => window.Close();
                // The result is stored before the window closes, so End finds it once the picker
                // call returns.
                newVieModel.CompleteRequested += (string[] items) =>
                {
                    newVieModel.result = items;
                    window.Close();
                };
                // Builds a small modal window with the chooser as its owner. Yes stores the file
                // as the result and closes both windows; No closes only the prompt, leaving the
                // chooser open so another name can be picked.
                newVieModel.OverwritePrompt += async (string filename) =>
                {
                    string name = Path.GetFileName(filename);
                    // When the language delegate is missing or returns false, the Chinese message
                    // is used.
                    string strMessage = (QuoteFieldConvers.m_funIsUseEnglish?.Invoke() ?? false) ? name + " already exists.\nDo you want to replace it?" : name + " 已经存在 \n是否覆盖？";
                    var overwritePromptDialog = new Window
                    {
                        Title = "iFinD",
                        SizeToContent = SizeToContent.WidthAndHeight,
                        WindowStartupLocation = global::Avalonia.Controls.WindowStartupLocation.CenterOwner,
                        Padding = new global::Avalonia.Thickness(10),
                        MinWidth = 280,
                        CanResize = false
                    };

                    var panel = new DockPanel()
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                    };

                    var label = new Label()
                    {
                        Content = strMessage,
                        Foreground = global::Avalonia.Media.Brush.Parse("#000000"),
                    };
                    panel.Children.Add(label);
                    // The label docks top and the buttons dock bottom, so the message stays above
                    // the Yes and No row.
                    DockPanel.SetDock(label, Dock.Top);

                    var buttonPanel = new StackPanel()
                    {
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Spacing = 10,
                        Orientation = global::Avalonia.Layout.Orientation.Horizontal
                    };
                    var button = new Button() { Content = "Yes", HorizontalAlignment = HorizontalAlignment.Right };
                    button.Click += (object? sender, RoutedEventArgs args) =>
                    {
                        newVieModel.result = new[] { filename };
                        overwritePromptDialog.Close();
                        window.Close();
                    };
                    buttonPanel.Children.Add(button);
                    button = new Button() { Content = "No", HorizontalAlignment = HorizontalAlignment.Right };
                    button.Click += (object? sender, RoutedEventArgs args) =>
                    {
                        overwritePromptDialog.Close();
                    };
                    buttonPanel.Children.Add(button);
                    panel.Children.Add(buttonPanel);
                    DockPanel.SetDock(buttonPanel, Dock.Bottom);

                    overwritePromptDialog.Content = panel;

                    // Passing the chooser as owner makes the prompt modal to it and lets
                    // CenterOwner center the prompt over it.
                    await overwritePromptDialog.ShowDialog(window);
                };
            }
        }

        public static void End(out string[]? path)
        {
            path = null;
            if (!(m_fnIsUseAvaloniaManagedSystemDialogs?.Invoke() ?? false)) return;
            // The result stays null when the dialog was cancelled or no window was ever rebound.
            path = _viewModel?.result;
            _viewModel = null;
            // Disposing the subscription stops later windows from being rebound.
            _observable?.Dispose();
            _observable = null;
        }
    }
}
