/*
 * One tag of a block strip (ThridBlockWidget): its text, the block it selects and whether it is
 * the checked one.
 */
using Privotec.Core;

namespace DrabeTia.Widgets;

public class BlockTagModel
{
    public BlockTagModel(string name, Block block, bool isChecked = false)
    {
        Name = name;
        Block = block;
        IsChecked = isChecked;
    }

    public string Name { get; set; }

    public Block Block { get; set; }

    public bool IsChecked { get; set; }
}
