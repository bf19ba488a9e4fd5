/*
 * One tag of a block strip (ThridBlockWidget): its text, the block it selects and whether it is
 * the checked one.
 */
using Privotec.Core;
using ReactiveUI;

namespace DrabeTia.Widgets;

public class BlockTagModel : ReactiveObject
{
    public BlockTagModel(string name, Block block, bool isChecked = false)
    {
        Name = name;
        Block = block;
        IsChecked = isChecked;
    }

    public string Name { get; set; }

    public Block Block { get; set; }

    private bool isChecked;

    /// <summary>Told to the tag's binding, so a block chosen elsewhere (the elf) moves the highlight.</summary>
    public bool IsChecked { get => isChecked; set => this.RaiseAndSetIfChanged(ref isChecked, value); }
}
