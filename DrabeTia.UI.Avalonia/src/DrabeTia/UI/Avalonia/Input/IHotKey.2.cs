/*
 * Lets any control opt into hotkeys through default interface methods. InitHotKey routes the
 * control's key-down events into PrivotecHotKeyManager.Execute. When the control leaves the logical
 * tree, its hotkeys are dropped and both hooks are removed. HotKeyRegisterPara pairs a key with
 * modifiers for the batch registration overloads.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;

namespace DrabeTia.UI.Avalonia.Input
{
  public interface IHotKey : IControl
  {

    public void InitHotKey()
    {

      // Removing each hook before adding it keeps a single handler, however many times InitHotKey
      // runs.
      this.RemoveHandler(InputElement.KeyDownEvent, IHotKey_KeyDown);
      this.AddHandler(InputElement.KeyDownEvent, IHotKey_KeyDown, RoutingStrategies.Direct | RoutingStrategies.Bubble);
      this.DetachedFromLogicalTree -= IHotKey_DetachedFromLogicalTree;
      this.DetachedFromLogicalTree += IHotKey_DetachedFromLogicalTree;
    }

    private void IHotKey_DetachedFromLogicalTree(object sender, LogicalTreeAttachmentEventArgs e)
    {
      PrivotecHotKeyManager.Instance.UnRegisterAllHotKey(this);
      this.RemoveHandler(InputElement.KeyDownEvent, IHotKey_KeyDown);
      this.DetachedFromLogicalTree -= IHotKey_DetachedFromLogicalTree;
    }

    private void IHotKey_KeyDown(object sender, KeyEventArgs e)
    {
      PrivotecHotKeyManager.Instance.Execute(e.Key, e.KeyModifiers);
      // Every key press that reaches this control is marked handled, whether or not a hotkey
      // matched it.
      e.Handled = true;
    }
  }

  public class HotKeyRegisterPara
  {
    public Key Key { get; protected set; }
    public KeyModifiers KeyModifiers { get; protected set; }

    public HotKeyRegisterPara(Key key)
    {
      Key = key;
    }

    public HotKeyRegisterPara(Key key, KeyModifiers keyModifiers) : this(key)
    {
      KeyModifiers = keyModifiers;
    }
  }
}
