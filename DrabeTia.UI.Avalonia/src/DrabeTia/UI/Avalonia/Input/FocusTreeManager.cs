/*
 * Keeps, for each window, a lookup of its own shortcuts plus a tree of control shortcuts nested
 * the way the controls nest, so that a key press resolves to the innermost registered control that
 * contains the focused element, and only then to the window. AddControl puts each registration
 * either in a window's list or in that window's control tree. Controls that have no window above
 * them yet are parked in a pending node. The pending node listens for those controls being
 * attached to the visual tree and calls back into the manager, which re-runs AddControl for every
 * parked control that now has a window root. Window registration and both removal methods also
 * give parked controls that chance first.
 */
using Avalonia.Controls;
using Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.UI.Avalonia.Input
{
    /// <summary>
    /// 焦点树管理类（使用键盘事件不是通过hotkey走的）
    /// </summary>
    internal class FocusTreeManager
    {
        /// <summary>
        /// 窗体hotkey树
        /// </summary>
        private readonly Dictionary<Control, WindowHotKeyNode> _windowTree = new Dictionary<Control, WindowHotKeyNode>();
        /// <summary>
        /// Created on the first control registration whose topmost ancestor is not a window, and
        /// null until then, which TryAddPenddingNode checks for.
        /// </summary>
        private PenddingNode _penddingNode;

        /// <summary>
        /// 焦点树管理类实例
        /// </summary>
        internal static FocusTreeManager Instance { get; } = new();
        /// <summary>
        /// Private, so all registrations share the one tree held by Instance.
        /// </summary>
        private FocusTreeManager()
        {
        }

        /// <summary>
        /// 添加一个元素
        /// </summary>
        /// <param name="container"></param>
        internal void AddControl(PrivotecHotKeyManager.HotKeyContainer container)
        {
            // A window registration is keyed by its own control; a later registration with the
            // same key and modifiers on that window replaces the earlier one.
            if (container.HotKeyType == HotKeyType.Window)
            {
                //挂到窗体树
                if (!_windowTree.ContainsKey(container.Control))
                {
                    _windowTree.Add(container.Control, new WindowHotKeyNode());
                }
                var v = _windowTree[container.Control];
                v.AddContainer(container);

                // A newly registered window may be the ancestor that parked controls were waiting
                // for, so they are retried here.
                TryAddPenddingNode();
            }
            else
            {
                //获取顶层的Window
                Control root = GetControlRoot(container.Control);

                // GetControlRoot follows Parent links to the topmost ancestor; only when that is a
                // Window can the control join a tree, otherwise it is parked.
                if (root is Window window)
                {
                    if (!_windowTree.ContainsKey(window))
                    {
                        _windowTree.Add(window, new WindowHotKeyNode());
                    }

                    //把containner作为根节点，window的元素作为分支节点
                    if (_windowTree[window].ControlNode == null)
                        _windowTree[window].ControlNode =
                            new HotKeyNode(new PrivotecHotKeyManager.HotKeyContainer() { Control = window });
                    // The root node is made on first use and holds the window itself as its
                    // control, so it contains every control below it; its Add walks down to the
                    // child that already contains this control or makes a new child.
                    _windowTree[window].ControlNode.Add(container);
                }
                else
                {
                    //临时存放挂起节点列表
                    if (_penddingNode == null)
                        _penddingNode = new PenddingNode(TryAddPenddingNode);
                    // Parked until the control gets a window ancestor; the callback passed here is
                    // what the pending node runs on attachment.
                    _penddingNode.Add(container);
                }
            }
        }

        /// <summary>
        /// 通过键删除一个元素
        /// </summary>
        internal void RemoveControl(Control control, Key key, KeyModifiers keyModifiers, HotKeyType type)
        {
            // Parked controls are moved first, so a shortcut registered before its control was
            // shown can still be found and removed.
            TryAddPenddingNode();

            switch (type)
            {
                case HotKeyType.Window:
                    // Only the passed control's own window list is searched, and it loses the key
                    // and modifiers pair.
                    var win = _windowTree.FirstOrDefault(t =>
                        t.Key == control && t.Value.WindowHotKeyList?.ContainsKey(new Tuple<Key, KeyModifiers>(key, keyModifiers)) == true);
                    win.Value?.WindowHotKeyList.Remove(new Tuple<Key, KeyModifiers>(key, keyModifiers));
                    break;
                // FirstOrDefault is used for its side effect: it stops at the first window whose
                // control tree removed a container matching both control and key, so at most one
                // container is removed.
                case HotKeyType.Control:
                    //根据Control搜索
                    _windowTree?.FirstOrDefault(t =>
                        t.Value.ControlNode?.RemoveContainerByKey(control, key, keyModifiers) == true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 通过控件删除一个元素
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        internal List<Control> RemoveControl(Control control)
        {
            // Parked controls are moved first, as in the key-based removal.
            TryAddPenddingNode();

            // Collects the matched window or control plus every control below it in the removed
            // subtree, each once; it stays empty if nothing matched.
            List<Control> controls = new List<Control>();
            // A control still parked (no window above it yet) leaves the pending node with its
            // subtree, so a later attachment does not register its shortcuts again.
            if (_penddingNode != null && _penddingNode.ChildrenNodes.TryGetValue(control, out var penddingNode))
            {
                ClearNode(penddingNode);
                _penddingNode.RemoveNode(control);
            }
            foreach (KeyValuePair<Control, WindowHotKeyNode> node in _windowTree)
            {
                if (node.Key == control)
                {
                    controls.Add(control);
                    ClearNode(node.Value.ControlNode);
                    _windowTree.Remove(control);
                    // The loop ends right after the dictionary changes, so enumeration never
                    // resumes over a modified collection.
                    break;
                }

                // The local function reports true once it has handled a match in this window's
                // tree, which also ends the search over later windows.
                if (RemoveControl(node.Value.ControlNode, control))
                    break;
            }
            return controls;

            //遍历节点清理
            bool RemoveControl(HotKeyNode controlNode, Control control)
            {
                // A missing tree reports false so the search goes on; a root holding the sought
                // control itself reports true without removing anything, which ends the outer loop.
                if (controlNode == null)
                    return false;
                if (controlNode.Control == control)
                    return true;
                // Children are searched depth-first; the first child whose subtree reports true is
                // returned, and a default pair with a null Key means none did.
                var childNode = controlNode?.ChildrenNodes?.FirstOrDefault(t => RemoveControl(t.Value, control));
                if (childNode?.Key != null && childNode?.Value != null)
                {
                    // Only the direct parent of the match removes it: for window, then A, then B
                    // with B sought, the call on A finds B, clears and removes it, and the call on
                    // the window sees A, which is not the control, and just passes true up.
                    if (childNode?.Key == control)
                    {
                        ClearNode(childNode?.Value);
                        controlNode.ChildrenNodes.Remove(childNode?.Key);
                    }
                    return true;
                }

                return false;
            }

            //清空节点下的子树
            void ClearNode(HotKeyNode node)
            {
                // Adds the node's control if not already listed, then recurses into a snapshot of
                // its children, so the whole subtree is reported.
                if (node?.Control != null && !controls.Contains(node.Control)) controls.Add(node.Control);
                node?.ChildrenNodes?.ToList()?.ForEach(n => { ClearNode(n.Value); });
            }
        }

        /// <summary>
        /// 获取热键容器
        /// </summary>
        /// <param name="senderControl">发送键盘的控件</param>
        /// <param name="key">按键</param>
        /// <param name="keyModifiers">热键单点和组合</param>
        /// <returns>热键容器</returns>
        internal PrivotecHotKeyManager.HotKeyContainer GetHotKeyContainer(Control senderControl, Key key, KeyModifiers keyModifiers)
        {
            //目标容器
            PrivotecHotKeyManager.HotKeyContainer target = null;
            //顶层容器
            PrivotecHotKeyManager.HotKeyContainer topTarget = null;

            //最底层的元素闪退，优先使用AvaloniaUI自带方法查询
            object focusElement = TopLevel.GetTopLevel(senderControl)?.FocusManager?.GetFocusedElement() ?? senderControl;
            // The focused element from the top level's focus manager is preferred; the sender is
            // used when no top level or focused element is found.
            Control focus = focusElement as Control;

            // When the window itself holds focus, no control below it is focused, so only the
            // window's own list is consulted.
            if (focus is Window window)
            {   //热键容器是window，直接从window的hotkey查询树
                if (_windowTree.TryGetValue(window, out WindowHotKeyNode node) && node.WindowHotKeyList != null)
                {
                    if (node.WindowHotKeyList.TryGetValue(new Tuple<Key, KeyModifiers>(key, keyModifiers), out PrivotecHotKeyManager.HotKeyContainer v))
                        return v;
                }
            }
            else
            {   //通过Control查询
                //顶层Window
                Control root = GetControlRoot(focus);
                // A focused control whose window never had a registration gets null.
                if (_windowTree.ContainsKey(root))
                {
                    WindowHotKeyNode rootNode = _windowTree[root];
                    target = GetTreeTargetNode(rootNode.ControlNode, focus,
                        new Tuple<Key, KeyModifiers>(key, keyModifiers));

                    // The control tree wins: the window list is consulted only when no control on
                    // the path from the window down to the focused element registered this key;
                    // for example, Ctrl+S on both a window and a panel around the focused text box
                    // resolves to the panel's container.
                    if (target == null && rootNode?.WindowHotKeyList != null
                        && rootNode.WindowHotKeyList.TryGetValue(new Tuple<Key, KeyModifiers>(key, keyModifiers), out topTarget))
                    {
                        target = topTarget;
                    }
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// 通过控件获取控件所在的树节点
        /// </summary>
        /// <param name="node"></param>
        /// <param name="focus"></param>
        /// <param name="hotkey"></param>
        /// <returns></returns>
        private PrivotecHotKeyManager.HotKeyContainer GetTreeTargetNode(HotKeyNode node, Control focus, Tuple<Key, KeyModifiers> hotkey)
        {
            PrivotecHotKeyManager.HotKeyContainer target = null;
            // IsParent is true when this node's control is the focused control or one of its
            // ancestors, so nodes off the focus path contribute nothing.
            if (node?.IsParent(focus) ?? false)
            {
                if (node.Containers != null && node.Containers.ContainsKey(hotkey))
                {
                    target = node.Containers[hotkey];
                }

                // A match from a deeper child replaces this node's own, so the innermost
                // registration wins; the first child that returns a container ends the loop.
                foreach (KeyValuePair<Control, HotKeyNode> child in node.ChildrenNodes)
                {
                    if (child.Value.IsParent(focus))
                    {
                        PrivotecHotKeyManager.HotKeyContainer c = GetTreeTargetNode(child.Value, focus, hotkey);
                        if (c != null)
                        {
                            target = c;
                            break;
                        }
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// 获取热键容器
        /// </summary>
        /// <param name="containers"></param>
        /// <param name="control"></param>
        /// <returns></returns>
        private PrivotecHotKeyManager.HotKeyContainer GetTargetContainer(List<PrivotecHotKeyManager.HotKeyContainer> containers, Control control)
        {
            if (control == null) return null;

            // Returns the container of the control itself, or else of its nearest ancestor that
            // has one, walking Parent links until null.
            var target = containers.FirstOrDefault(t => t.Control == control);
            target ??= GetTargetContainer(containers, control.Parent as Control);
            return target;
        }

        /// <summary>
        /// 通过当前控件获取到父窗体
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private Control GetControlRoot(Control control)
        {
            // The topmost element reached is returned whatever its type; callers test for Window
            // themselves.
            if (control.Parent == null)
            {
                return control;
            }

            return GetControlRoot(control.Parent as Control);
        }

        /// <summary>
        /// 遍历所有挂起元素，看是否已挂到窗体上，再次挂到树上
        /// </summary>
        private void TryAddPenddingNode()
        {
            // Nothing to do before the first parked registration.
            if (_penddingNode?.ChildrenNodes == null) return;

            foreach (var kv in _penddingNode.ChildrenNodes)
            {
                // Only top-level parked nodes are checked; one that now has a window root has each
                // container held on that node and its descendants re-registered through AddControl, which now takes
                // the window branch, and is then dropped along with its event subscription.
                if (GetControlRoot(kv.Value.Control) is Window window)
                {
                    //挂到窗口上
                    AddNodeContainers(kv.Value);
                    _penddingNode.RemoveNode(kv.Key);
                }
            }
        }

        private void AddNodeContainers(HotKeyNode node)
        {
            node.Containers.ToList().ForEach(t => AddControl(t.Value));
            node.ChildrenNodes.ToList().ForEach(n => AddNodeContainers(n.Value));
        }

        /// <summary>
        /// 窗体热键树节点
        /// </summary>
        private class WindowHotKeyNode
        {
            /// <summary>
            /// 控件热键节点的根节点
            /// </summary>
            public HotKeyNode ControlNode { get; set; }
            /// <summary>
            /// 窗体热键
            /// </summary>
            public Dictionary<Tuple<Key, KeyModifiers>, PrivotecHotKeyManager.HotKeyContainer> WindowHotKeyList { get; set; }

            /// <summary>
            /// 窗体热键节点的添加
            /// </summary>
            /// <param name="container"></param>
            public void AddContainer(PrivotecHotKeyManager.HotKeyContainer container)
            {
                // The list is created on the first window shortcut, so it stays null for a window
                // that has only control shortcuts, and readers check for null.
                if (WindowHotKeyList == null) WindowHotKeyList = new Dictionary<Tuple<Key, KeyModifiers>, PrivotecHotKeyManager.HotKeyContainer>();
                Tuple<Key, KeyModifiers> key = new Tuple<Key, KeyModifiers>(container.Key, container.KeyModifiers);
                if (WindowHotKeyList.ContainsKey(key))
                {
                    WindowHotKeyList[key] = container;
                }
                else
                {
                    WindowHotKeyList.Add(key, container);
                }
            }
        }

        /// <summary>
        /// 通过控件节点
        /// </summary>
        private class HotKeyNode
        {
            /// <summary>
            /// 节点所在的控件
            /// </summary>
            public Control Control { get; protected set; }
            /// <summary>
            /// 子节点
            /// </summary>
            public Dictionary<Control, HotKeyNode> ChildrenNodes { get; protected set; }
            /// <summary>
            /// 容器
            /// </summary>
            public Dictionary<Tuple<Key, KeyModifiers>, PrivotecHotKeyManager.HotKeyContainer> Containers { get; protected set; }


            /// <summary>
            /// Leaves Control null, as the pending root uses it; both collections always exist
            /// after construction.
            /// </summary>
            public HotKeyNode()
            {
                ChildrenNodes = new Dictionary<Control, HotKeyNode>();
                Containers = new Dictionary<Tuple<Key, KeyModifiers>, PrivotecHotKeyManager.HotKeyContainer>();
            }

            public HotKeyNode(PrivotecHotKeyManager.HotKeyContainer container) : this()
            {
                Control = container.Control;
                // A container with Key.None only anchors the node to its control and adds no
                // shortcut.
                if (container.Key != Key.None)
                    Containers.Add(new Tuple<Key, KeyModifiers>(container.Key, container.KeyModifiers), container);
            }

            /// <summary>
            /// 添加一个元素到节点中
            /// </summary>
            public virtual void Add(PrivotecHotKeyManager.HotKeyContainer container)
            {
                //挂到当前节点
                if (Control != null && Control == container.Control)
                {
                    var key = new Tuple<Key, KeyModifiers>(container.Key, container.KeyModifiers);
                    if (Containers.ContainsKey(key))
                    {
                        Containers[key] = container;
                    }
                    else
                    {
                        Containers.Add(key, container);
                    }
                }
                else
                {
                    // The new node is built before the scan so it can test whether an existing
                    // child sits under the new control.
                    var newNode = new HotKeyNode(container);
                    foreach (var c in ChildrenNodes)
                    {
                        // If an existing child's control is the new control or one of its
                        // ancestors, the registration goes further down that branch.
                        if (c.Value.IsParent(container.Control))
                        {
                            c.Value.Add(container);
                            return;
                        }

                        // If the new control instead contains an existing child, that child's
                        // node is moved under the new node, which takes the child's
                        // place; for example, adding a grid above an already registered button
                        // moves the button's shortcuts into a child of the grid's node.
                        if (newNode.IsParent(c.Value.Control))
                        {
                            newNode.ChildrenNodes.Add(c.Key, c.Value);
                            ChildrenNodes.Remove(c.Key);
                            ChildrenNodes.Add(container.Control, newNode);
                            // Returning straight after changing ChildrenNodes keeps the foreach
                            // from advancing over a modified dictionary.
                            return;
                        }
                    }
                    // A control unrelated to every child becomes a new sibling.
                    ChildrenNodes.Add(container.Control, newNode);
                }
            }

            /// <summary>
            /// 删除节点元素
            /// </summary>
            public bool RemoveContainerByKey(Control control, Key key, KeyModifiers keyModifiers)
            {
                var keys = new Tuple<Key, KeyModifiers>(key, keyModifiers);
                // A key match on another control does not count; the search then goes depth-first
                // through the children and stops at the first removal.
                if (Containers.TryGetValue(keys, out var v) && v.Control == control)
                {
                    Containers.Remove(keys);
                    return true;
                }
                else
                {
                    foreach (var c in ChildrenNodes)
                    {
                        if (c.Value.RemoveContainerByKey(control, key, keyModifiers))
                            return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// 查询全部包含该键的节点
            /// </summary>
            /// <param name="key"></param>
            /// <param name="keyModifiers"></param>
            /// <returns></returns>
            public List<PrivotecHotKeyManager.HotKeyContainer> QueryValidNodes(Key key, KeyModifiers keyModifiers)
            {
                // Gathers every container in this subtree registered for the pair, this node's
                // first and then each child's in turn, and returns null rather than an empty list
                // when there are none.
                List<PrivotecHotKeyManager.HotKeyContainer> containers = null;
                if (Containers.TryGetValue(new Tuple<Key, KeyModifiers>(key, keyModifiers), out var container))
                {
                    containers = new List<PrivotecHotKeyManager.HotKeyContainer>() { container };
                }
                ChildrenNodes.ToList().ForEach(t =>
                {
                    var c = t.Value.QueryValidNodes(key, keyModifiers);
                    if (c?.Count > 0)
                    {
                        if (containers == null)
                            containers = new List<PrivotecHotKeyManager.HotKeyContainer>();
                        containers.AddRange(c);
                    }
                });

                return containers;
            }

            /// <summary>
            /// True when this node's control is the target or any ancestor of it, found by walking
            /// the target's Parent links; a null control, as on the pending root, never matches.
            /// </summary>
            public bool IsParent(Control target)
            {
                if (target == null || Control == null) return false;

                if (target == Control)
                    return true;

                return IsParent(target.Parent as Control);
            }
        }

        /// <summary>
        /// 挂起节点（针对还没有挂载到Window上的控件，这些控件有的可能是动态创建的）
        /// </summary>
        private class PenddingNode : HotKeyNode
        {
            /// <summary>
            /// The manager's retry routine, run whenever any top-level parked control is attached
            /// to the visual tree.
            /// </summary>
            private readonly Action? _attachedAction;

            public PenddingNode(Action action) : base()
            {
                _attachedAction = action;
            }

            //挂到树上
            public override void Add(PrivotecHotKeyManager.HotKeyContainer container)
            {
                //挂到当前节点
                var newNode = new HotKeyNode(container);
                // Iterates a snapshot and mirrors the base Add, except that only top-level parked
                // controls hold an AttachedToVisualTree subscription.
                foreach (var c in ChildrenNodes.ToList())
                {
                    if (c.Value.IsParent(container.Control))
                    {
                        c.Value.Add(container);
                        return;
                    }

                    if (newNode.IsParent(c.Value.Control))
                    {
                        newNode.ChildrenNodes.Add(c.Key, c.Value);
                        // The subscription moves from the replaced child to the new top control,
                        // so each top-level parked control keeps exactly one handler.
                        c.Key.AttachedToVisualTree -= Control_AttachedToVisualTree;
                        ChildrenNodes.Remove(c.Key);

                        container.Control.AttachedToVisualTree += Control_AttachedToVisualTree;
                        ChildrenNodes.Add(container.Control, newNode);
                        return;
                    }
                }
                container.Control.AttachedToVisualTree += Control_AttachedToVisualTree;
                ChildrenNodes.Add(container.Control, newNode);
            }

            public void RemoveNode(Control control)
            {
                // Unsubscribes before removing, so a control that has left the pending node no
                // longer triggers retries when it is attached.
                if (ChildrenNodes.Count > 0 && ChildrenNodes.ContainsKey(control))
                {
                    control.AttachedToVisualTree -= Control_AttachedToVisualTree;
                    ChildrenNodes.Remove(control);
                }
            }

            private void Control_AttachedToVisualTree(object? sender, global::Avalonia.VisualTreeAttachmentEventArgs e)
            {
                // Any attachment reruns the retry over all parked controls, not only the sender's
                // branch.
                _attachedAction?.Invoke();
            }
        }
    }

    /// <summary>
    /// 热键事件
    /// </summary>
    public class HotKeyEventArgs : global::Avalonia.Interactivity.RoutedEventArgs
    {
        /// <summary>
        /// 热键
        /// </summary>
        public Key Key { get; set; }
        /// <summary>
        /// 热键组合键
        /// </summary>
        public KeyModifiers KeyModifiers { get; set; }
        /// <summary>
        /// 热键类型
        /// </summary>
        public HotKeyType HotKeyType { get; set; }
    }
}
