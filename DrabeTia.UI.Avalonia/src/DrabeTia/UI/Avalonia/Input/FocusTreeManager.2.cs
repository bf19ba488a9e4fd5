/*
 * Keeps hotkey registrations in one tree per top-level window, so that a pressed key combination
 * can be matched against the focused control. Window-level hotkeys go into a dictionary for each
 * window. Control-level hotkeys are nested in a HotKeyNode tree under that window, following each
 * control's Parent chain. Controls whose Parent chain does not yet end in a Window are parked in a
 * PenddingNode, which listens for AttachedToVisualTree and then calls TryAddPenddingNode to move
 * them into the window tree; add and remove calls also retry that move first. GetHotKeyContainer
 * walks from the window root toward the focus, prefers the deepest matching control registration
 * and falls back to the window's own list.
 */
using Avalonia.Controls;
using Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeTia.UI.Avalonia.Input
{
    /// <summary>
    /// 使用树形结构管理快捷键控件及窗体，使快捷键上下文获取更加准确
    /// </summary>
    class FocusTreeManager
    {
        /// <summary>
        /// The constructor is private, so every registration goes through Instance and shares one
        /// _windowTree and one pending node.
        /// </summary>
        private FocusTreeManager() { }

        internal static FocusTreeManager Instance { get; } = new FocusTreeManager();

        /// <summary>
        /// Keyed by the window control. Each entry holds that window's own hotkeys and the root of
        /// its control hotkey tree.
        /// </summary>
        private readonly Dictionary<IControl, WindowHotKeyNode> _windowTree = new Dictionary<IControl, WindowHotKeyNode>();

        /// <summary>
        /// Created lazily on the first control registration whose root is not a Window, and kept
        /// afterwards even when it is empty.
        /// </summary>
        private PenddingNode _penddingNode;

        /// <summary>
        /// Window hotkeys are keyed by container.Control itself. Control hotkeys go under the
        /// Window found by walking Parent upward, or are parked until such a Window exists.
        /// Registering the same key combination again for the same control replaces the earlier
        /// container.
        /// </summary>
        internal void AddControl(PrivotecHotKeyManager.HotKeyContainer container)
        {
            if (container.HotKeyType == HotKeyType.Window)
            {
                if (!_windowTree.ContainsKey(container.Control))
                {
                    _windowTree.Add(container.Control, new WindowHotKeyNode());
                }

                _windowTree[container.Control].AddContainer(container);
                // A new window registration may give parked controls a window root, so moving them
                // is retried here.
                TryAddPenddingNode();
            }
            else
            {
                var root = GetControlRoot(container.Control);
                if (root is Window win)
                {
                    if (!_windowTree.ContainsKey(win))
                    {
                        _windowTree.Add(win, new WindowHotKeyNode());
                    }

                    if (_windowTree[win].ControlNode == null)
                    {
                        // The root node is built from a container that holds only the window, so
                        // IsParent treats every control inside that window as a descendant of the
                        // root.
                        _windowTree[win].ControlNode = new HotKeyNode(new PrivotecHotKeyManager.HotKeyContainer() { Control = win }); ;
                    }

                    // HotKeyNode.Add then places the container in the deepest existing node whose
                    // control is its ancestor.
                    _windowTree[win].ControlNode.Add(container);
                }
                else
                {
                    //如果找不到根节点，则先放在临时节点中，等到其放入到可视树中后，自动添加到树形结构中
                    if (_penddingNode == null)
                    {
                        // TryAddPenddingNode is passed as the callback, so a parked control
                        // attaching to the visual tree triggers a rescan of all parked controls.
                        _penddingNode = new PenddingNode(TryAddPenddingNode);
                    }

                    _penddingNode.Add(container);
                }
            }
        }

        /// <summary>
        /// Removes one key combination for a control. Window hotkeys are dropped from the matching
        /// window's list. For control hotkeys each window tree is searched, and FirstOrDefault
        /// stops at the first window where RemoveContainerByKey reports a removal.
        /// </summary>
        internal void RemoveControl(IControl control, Key key, KeyModifiers keyModifiers, HotKeyType type)
        {
            TryAddPenddingNode();

            switch (type)
            {
                case HotKeyType.Window:
                    // Both the window key and the key combination must match, so removing an
                    // unknown combination changes nothing.
                    _windowTree.FirstOrDefault(t => t.Key == control && t.Value.WindowHotKeyList?.ContainsKey(new Tuple<Key, KeyModifiers>(key, keyModifiers)) == true).Value?.WindowHotKeyList.Remove(new Tuple<Key, KeyModifiers>(key, keyModifiers));
                    break;
                case HotKeyType.Control:
                    // The result is discarded; the call is made only for the removal done inside
                    // the predicate.
                    _windowTree.FirstOrDefault(t => t.Value.ControlNode?.RemoveContainerByKey(control, key, keyModifiers) == true);
                    break;
            }
        }

        /// <summary>
        /// Removes a control and everything registered beneath it, and returns the controls whose
        /// registrations were dropped. If the control is a window, its whole tree is collected and
        /// the window itself is listed first.
        /// </summary>
        internal List<IControl> RemoveControl(IControl control)
        {
            TryAddPenddingNode();

            var controls = new List<IControl>();

            // Parked controls are looked up only among the pending node's direct children.
            if (_penddingNode != null && _penddingNode.ChildrenNodes.TryGetValue(control, out var penddingControlNode))
            {
                RemoveNodeTree(penddingControlNode);
                _penddingNode.RemoveNode(control);
            }

            foreach (var windowHotKey in _windowTree)
            {
                if (windowHotKey.Key == control)
                {
                    controls.Add(control);
                    RemoveNodeTree(windowHotKey.Value.ControlNode);
                    // The removal from _windowTree is followed directly by break, so the
                    // enumeration does not go on over the changed dictionary.
                    _windowTree.Remove(control);
                    break;
                }
                else
                {
                    if (RemoveNode(windowHotKey.Value.ControlNode, control))
                    {
                        break;
                    }
                }
            }

            return controls;

            // Recursive search. It returns true when controlNode is the control itself, or when
            // the child matching the control was found here; that child's subtree is then
            // collected and the child is detached from this node.
            bool RemoveNode(HotKeyNode controlNode, IControl control)
            {
                if (controlNode == null) { return false; }
                if (controlNode.Control == control) { return true; }

                var controlPair = controlNode?.ChildrenNodes?.FirstOrDefault(t => RemoveNode(t.Value, control));

                if (controlPair?.Key != null && controlPair?.Value != null && controlPair?.Key == control)
                {
                    RemoveNodeTree(controlPair?.Value);

                    controlNode.ChildrenNodes.Remove(controlPair?.Key);
                    return true;
                }

                return false;
            }

            // Collects the node's control and all its descendants' controls into controls,
            // skipping duplicates. It detaches nothing itself, and a null node adds nothing.
            void RemoveNodeTree(HotKeyNode node)
            {
                if (node?.Control != null && !controls.Contains(node.Control))
                {
                    controls.Add(node.Control);
                }

                node?.ChildrenNodes?.ToList()?.ForEach(n =>
                {
                    RemoveNodeTree(n.Value);
                });
            }
        }

        /// <summary>
        /// Matches a key combination against the current focus, or against the focus scope's window
        /// when nothing is focused. Example: focus is on a TextBox inside panel P in window W, and
        /// Ctrl+S is registered both on P and in W's window list; the tree walk finds P's
        /// container, so W's entry is used only when no registered ancestor of the TextBox has
        /// Ctrl+S. Returns null when the focused control's root has no entry.
        /// </summary>
        internal PrivotecHotKeyManager.HotKeyContainer GetHotKeyContainer(Key key, KeyModifiers keyModifiers)
        {
            var focus = (FocusManager.Instance.Current as IControl) ?? (FocusManager.Instance.Scope as Window);

            //如果当前操作点是一个窗体
            if (focus is Window)
            {
                // When a window itself has focus, only its window-level hotkeys are considered.
                if (_windowTree.TryGetValue(focus, out var windowNode) && windowNode.WindowHotKeyList != null
                    && windowNode.WindowHotKeyList.TryGetValue(new Tuple<Key, KeyModifiers>(key, keyModifiers), out var windowContainer))
                {
                    return windowContainer;
                }
            }
            else if (focus != null)
            {
                //查找控件的根控件节点
                var root = GetControlRoot(focus);
                // A focused control whose root is not a registered window finds nothing.
                if (_windowTree.ContainsKey(root))
                {
                    var node = _windowTree[root];

                    var target = GetTreeTargetNode(node.ControlNode, focus, new Tuple<Key, KeyModifiers>(key, keyModifiers));

                    //如果控件从上往下找，没有找到符合条件的controlContainer则找窗体的windowContainer
                    if (target == null)
                    {
                        if (node?.WindowHotKeyList != null)
                        {
                            if (node.WindowHotKeyList.TryGetValue(new Tuple<Key, KeyModifiers>(key, keyModifiers), out var windowContainer))
                            {
                                target = windowContainer;
                            }
                        }
                    }

                    return target;
                }
            }

            return null;
        }

        /// <summary>
        /// 从控件列表树查找符合条件的控件
        /// </summary>
        private PrivotecHotKeyManager.HotKeyContainer GetTreeTargetNode(HotKeyNode node, IControl focus, Tuple<Key, KeyModifiers> hotkey)
        {
            // Starts from the window root. When this node's control is the focus or one of its
            // ancestors, the node's container for the key is taken, and then the search descends
            // into children that also contain the focus. A deeper match overrides a shallower one,
            // so the container nearest to the focus wins.
            PrivotecHotKeyManager.HotKeyContainer target = null;

            if (node?.IsParent(focus) == true)
            {
                if (node.Containers != null && node.Containers.ContainsKey(hotkey))
                {
                    target = node.Containers[hotkey];
                }
                
                // A child that contains the focus but yields no match is passed over. The first
                // child that yields a match ends the loop.
                foreach (var child in node.ChildrenNodes)
                {
                    var childContainers = child.Value;

                    if (childContainers.IsParent(focus))
                    {
                        var targetContainer = GetTreeTargetNode(childContainers, focus, hotkey);
                        if (targetContainer != null)
                        {
                            target = targetContainer;
                            break;
                        }
                    }
                }
            }

            return target;
        }

        /// <summary>
        /// Returns the container for the control or for its nearest ancestor in the list, walking
        /// Parent until it is null. Example: with no entry for a button but one for its parent
        /// grid, the grid's container is returned.
        /// </summary>
        private PrivotecHotKeyManager.HotKeyContainer GetTargetContainer(List<PrivotecHotKeyManager.HotKeyContainer> containers, IControl control)
        {
            if (control == null)
            {
                return null;
            }
            else
            {
                var target = containers.FirstOrDefault(t => t.Control == control);
                if (target == null)
                {
                    target = GetTargetContainer(containers, control.Parent);
                }
                return target;
            }
        }

        /// <summary>
        /// Follows Parent to the top. For a control shown in a window this is the Window; for a
        /// detached control it is its own topmost ancestor.
        /// </summary>
        private IControl GetControlRoot(IControl control)
        {
            if (control.Parent == null)
            {
                return control;
            }
            else
            {
                return GetControlRoot(control.Parent);
            }
        }

        /// <summary>
        /// Moves each parked subtree whose root is now a Window into the window tree, then removes
        /// it from the pending node.
        /// </summary>
        private void TryAddPenddingNode()
        {
            if (_penddingNode?.ChildrenNodes == null) { return; }

            foreach (var node in _penddingNode.ChildrenNodes)
            {
                var root = GetControlRoot(node.Value.Control);
                if (root is Window)
                {
                    // Re-adding goes through AddControl, so each container is placed under its
                    // window exactly like a fresh registration.
                    AddNodeTree(node.Value);

                    _penddingNode.RemoveNode(node.Key);
                }
            }
        }

        private void AddNodeTree(HotKeyNode node)
        {
            // The node's own containers are added first and its descendants' after them, so
            // ancestors are placed before their descendants.
            node.Containers.ToList().ForEach(t => AddControl(t.Value));
            node.ChildrenNodes.ToList().ForEach(t => AddNodeTree(t.Value));
        }

        /// <summary>
        /// 快捷键树形结构基类节点
        /// </summary>
        class HotKeyNode
        {
            /// <summary>
            /// The control this node stands for. It is null on the pending node, whose children are
            /// unrelated detached subtrees.
            /// </summary>
            public IControl Control { get; protected set; }

            /// <summary>
            /// Keyed by each child's control. Below a control node, each child's control has this
            /// node's control as an ancestor.
            /// </summary>
            public Dictionary<IControl, HotKeyNode> ChildrenNodes { get; protected set; }

            /// <summary>
            /// Hotkeys registered on Control itself, one container for each pair of key and
            /// modifiers.
            /// </summary>
            public Dictionary<Tuple<Key, KeyModifiers>,PrivotecHotKeyManager.HotKeyContainer> Containers { get; protected set; }

            public HotKeyNode()
            {
                ChildrenNodes = new Dictionary<IControl, HotKeyNode>();
                Containers = new Dictionary<Tuple<Key,KeyModifiers>, PrivotecHotKeyManager.HotKeyContainer>();
            }

            public HotKeyNode(PrivotecHotKeyManager.HotKeyContainer container):this()
            {
                Control = container.Control;

                // A container without a key only creates the node, as with the window root node.
                if (container.Key != Key.None)
                {
                    Containers.Add(new Tuple<Key, KeyModifiers>(container.Key, container.KeyModifiers), container);
                }
            }

            /// <summary>
            /// A container for this node's own control updates its hotkeys. Otherwise it goes into
            /// the first child that is its ancestor, or adopts the first child it is an ancestor
            /// of, or becomes a new child. Example: with children {Button B}, adding Grid G that
            /// contains B moves B under G and puts G in B's place.
            /// </summary>
            public virtual void Add(PrivotecHotKeyManager.HotKeyContainer container)
            {
                if (Control != null && Control == container.Control)//相等，则返回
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
                    var newNode = new HotKeyNode(container);

                    foreach (var node in ChildrenNodes)
                    {
                        //树中的节点是当前参数的父节点，则添加到该节点中
                        if (node.Value.IsParent(container.Control))
                        {
                            // Recursing lets the container sink to the deepest ancestor already in
                            // the tree.
                            node.Value.Add(container);
                            return;
                        }else if(newNode.IsParent(node.Value.Control))//当前参数是树中的节点的父节点
                        {
                            //1.将树中的节点的内容加入到当前对象节点中
                            newNode.ChildrenNodes.Add(node.Key, node.Value);

                            //2.将树中的节点删除
                            ChildrenNodes.Remove(node.Key);

                            //3.将当前参数添加到树
                            ChildrenNodes.Add(container.Control, newNode);
                            // Returning here ends the scan, so only this one child is moved under
                            // the new node, and the loop stops right after the dictionary has
                            // changed.
                            return;
                        }
                    }

                    //以上判断都不符合，则添加当前参数
                    ChildrenNodes.Add(container.Control, newNode);
                }
            }

            /// <summary>
            /// 通过快捷键移除对应控件的容器
            /// </summary>
            public bool RemoveContainerByKey(IControl control,Key key, KeyModifiers keyModifiers)
            {
                // Checks this node first and then its children depth first. It removes only the
                // first container whose key and control both match.
                var tuple = new Tuple<Key, KeyModifiers>(key, keyModifiers);
                if (Containers.TryGetValue(tuple, out var container) && container.Control == control)
                {
                    Containers.Remove(tuple);
                    return true;
                }

                foreach (var node in ChildrenNodes)
                {
                    if (node.Value.RemoveContainerByKey(control, key, keyModifiers))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// 通过快捷键查找符合条件的控件
            /// </summary>
            public List<PrivotecHotKeyManager.HotKeyContainer> QueryValidNodes(Key key, KeyModifiers keyModifiers)
            {
                // Gathers matching containers from this node and from every descendant, each
                // parent before its children. Returns null rather than an empty list when nothing
                // matches.
                List<PrivotecHotKeyManager.HotKeyContainer> result = null;
                if (Containers.TryGetValue(new Tuple<Key, KeyModifiers>(key, keyModifiers),out var container))
                {
                    result = new List<PrivotecHotKeyManager.HotKeyContainer> { container };
                }

                ChildrenNodes.ToList().ForEach(t =>
                {
                    var validNodes = t.Value.QueryValidNodes(key, keyModifiers);
                    if (validNodes != null)
                    {

                        if (result == null)
                        {
                            result = new List<PrivotecHotKeyManager.HotKeyContainer>();
                        }
                        result.AddRange(validNodes);
                    }
                });

                return result;
            }

            /// <summary>
            /// 判断是否是父节点信息
            /// </summary>
            public bool IsParent(IControl target)
            {
                // True when target is Control itself or has Control somewhere up its Parent chain,
                // so a node counts as its own parent. A null target, or a node without a Control,
                // gives false.
                if (target == null || Control == null)
                {
                    return false;
                }
                else
                {
                    if (target == Control)
                    {
                        return true;
                    }
                    else
                    {
                        return IsParent(target.Parent);
                    }
                }
            }
        }

        /// <summary>
        /// Holds one window's hotkeys: window hotkeys in WindowHotKeyList and control hotkeys under
        /// ControlNode. Both start as null and are created on first use.
        /// </summary>
        class WindowHotKeyNode
        {
            public HotKeyNode ControlNode { get; set; }

            public Dictionary<Tuple<Key, KeyModifiers>, PrivotecHotKeyManager.HotKeyContainer> WindowHotKeyList { get; set; }

            public void AddContainer(PrivotecHotKeyManager.HotKeyContainer container)
            {
                if (WindowHotKeyList == null)
                {
                    WindowHotKeyList = new Dictionary<Tuple<Key, KeyModifiers>, PrivotecHotKeyManager.HotKeyContainer>();
                }

                // The same key combination registered again replaces the stored container.
                var key = new Tuple<Key, KeyModifiers>(container.Key, container.KeyModifiers);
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
        /// 缓存节点（等确认父节点存在，直接加入到树形结构中-
        /// 该节点主要用于临时缓存尚未添加到可视化树中的控件操作）
        /// </summary>
        class PenddingNode : HotKeyNode
        {
            /// <summary>
            /// Runs whenever a parked top-level control attaches to the visual tree.
            /// FocusTreeManager passes TryAddPenddingNode here.
            /// </summary>
            private readonly Action _attachedAction;
            public PenddingNode(Action action)
            {
                _attachedAction = action;
            }

            /// <summary>
            /// Works like HotKeyNode.Add, but also keeps an AttachedToVisualTree subscription on
            /// each top-level parked control. When a new control adopts an existing child, the
            /// child's own containers are added into the new node again instead of moving the child
            /// node itself.
            /// </summary>
            public override void Add(PrivotecHotKeyManager.HotKeyContainer container)
            {
                var newNode = new HotKeyNode(container);

                foreach (var node in ChildrenNodes)
                {
                    //树中的节点是当前参数的父节点，则添加到该节点中
                    if (node.Value.IsParent(container.Control))
                    {
                        node.Value.Add(container);
                        return;
                    }
                    else if (newNode.IsParent(node.Value.Control))//当前参数是树中的节点的父节点
                    {
                        //1.将树中的节点的内容加入到当前对象节点中
                        node.Value.Containers.ToList().ForEach(t =>
                        {
                            // newNode.Add places each container inside newNode's subtree according
                            // to its Parent chain.
                            newNode.Add(t.Value);
                        });

                        //2.将树中的节点删除
                        node.Key.AttachedToVisualTree -= Control_AttachedToVisualTree;
                        // The subscription moves from the adopted control to the new top control,
                        // so only top-level parked controls are listened to.
                        ChildrenNodes.Remove(node.Key);

                        //3.将当前参数添加到树
                        container.Control.AttachedToVisualTree += Control_AttachedToVisualTree;
                        ChildrenNodes.Add(container.Control, newNode);
                        return;
                    }
                }

                //以上判断都不符合，则添加当前参数
                container.Control.AttachedToVisualTree += Control_AttachedToVisualTree;
                ChildrenNodes.Add(container.Control, newNode);
            }

            /// <summary>
            /// Removes a top-level parked control together with its subscription. Controls nested
            /// below it are not looked up here.
            /// </summary>
            public void RemoveNode(IControl control)
            {
                if (ChildrenNodes.Count > 0)
                {
                    if (ChildrenNodes.ContainsKey(control))
                    {
                        control.AttachedToVisualTree -= Control_AttachedToVisualTree;
                        ChildrenNodes.Remove(control);
                    }
                }
            }

            private void Control_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
            {
                // The handler ignores which control attached, because the callback rescans all
                // parked controls.
                _attachedAction?.Invoke();
            }
        }
    }
}
