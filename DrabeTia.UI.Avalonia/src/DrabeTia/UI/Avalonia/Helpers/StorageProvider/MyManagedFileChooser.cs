/*
 * The chooser StorageProviderHelper swaps into Avalonia's managed file dialog: the stock chooser
 * (styled as it) and its view model, which keeps the chosen paths in result for End to read.
 */
using System;
using Avalonia.Dialogs;
using Avalonia.Dialogs.Internal;
using Avalonia.Platform.Storage;

namespace DrabeTia.UI.Avalonia.Helpers.StorageProvider
{
    public delegate bool IsUseAvaloniaManagedSystemDialogs();

    public class MyManagedFileChooser : ManagedFileChooser
    {
        protected override Type StyleKeyOverride => typeof(ManagedFileChooser);
    }

    public class MyManagedFileChooserViewModel : ManagedFileChooserViewModel
    {
        public string[]? result;

        public MyManagedFileChooserViewModel(FilePickerSaveOptions options, ManagedFileDialogOptions dialogOptions) : base(options, dialogOptions) { }

        public MyManagedFileChooserViewModel(FilePickerOpenOptions options, ManagedFileDialogOptions dialogOptions) : base(options, dialogOptions) { }

        public MyManagedFileChooserViewModel(FolderPickerOpenOptions options, ManagedFileDialogOptions dialogOptions) : base(options, dialogOptions) { }
    }
}
