// Stand-in for the Melmedex Workbench host (not the real program): only what Common.UIHandler.cs calls.
namespace Melmedex.Common.Interop.MelmedexWB
{
    using System;
    using System.Collections.Generic;
    using Melmedex.Common.Interop.DSWBApplet;
    using Melmedex.Common.Interop.SimulationUIHandlers;
    using Melmedex.Common.WB1ManagedUtils;

    public interface IWB
    {
        WB Session { get; }
        WB AppletList { get; }
        WB AddinManager { get; }
        void TrackFromScript(string text);
    }

    public interface IApplet
    {
        IDSWBApplet Applet { get; }
    }

    // The host session: holds by name the UI manager, the DS applet and the AAPWBAddin script.
    public class WB : IWB
    {
        readonly Dictionary<string, object> _held;
        public readonly List<string> ScriptCalls = new List<string>();
        public readonly DSApplet DS;

        public WB()
        {
            DS = new DSApplet(new Script("DS", ScriptCalls));
            _held = new Dictionary<string, object>
            {
                { "SimulationUIHandler", new SimulationUIMgr() },
                { "DSApplet", DS },
                { "AAPWBAddin", new Script("AAPWBAddin", ScriptCalls) },
            };
        }

        public WB Session => this;
        public WB AppletList => this;
        public WB AddinManager => this;
        public object get_GenericDataMap(string name) => _held.GetValueOrDefault(name);
        public IApplet get_WBApplet(string name) => _held.GetValueOrDefault(name) as IApplet;
        public object get_Addin(string name) => _held.GetValueOrDefault(name);
        public void TrackFromScript(string text) => Console.WriteLine(text);
    }
}

namespace Melmedex.Common.Interop.DSWBApplet
{
    using Melmedex.Common.Interop.DSObjects;
    using Melmedex.Common.Interop.DSObjectsAuto;
    using Melmedex.Common.Interop.MelmedexWB;

    public interface IDSWBApplet
    {
        object App { get; }
    }

    // The DS applet, its app object and its tree root in one.
    public class DSApplet : IApplet, IDSWBApplet, IDSAppObject, IDSTreeRootAuto
    {
        public DSApplet(object script)
        {
            Script = script;
        }

        public IDSWBApplet Applet => this;
        public object App => this;
        public object Tree => this;
        public object Script { get; }
        public bool SelectingObjects { get; set; }
        public object FirstActiveObject { get; set; }
    }
}

namespace Melmedex.Common.Interop.DSObjects
{
    public interface IDSAppObject
    {
        object Tree { get; }
        object Script { get; }
    }

    public interface IDSHierarchyObject
    {
        void getId(ref uint id);
    }
}

namespace Melmedex.Common.Interop.DSObjectsAuto
{
    public interface IDSTreeRootAuto
    {
        bool SelectingObjects { get; }
        object FirstActiveObject { get; }
    }
}

namespace Melmedex.Common.Interop.WBControls
{
    using System;
    using Melmedex.Common.Interop.DSObjects;

    public class WBEventSource
    {
        public event Action<object, object> Raised;
        public void Raise(object sender, object args) => Raised?.Invoke(sender, args);
    }

    public interface IWBListView
    {
        WBEventSource OnButtonClick { get; }
    }

    public class WBListView : IWBListView
    {
        public WBEventSource OnButtonClick { get; } = new WBEventSource();
    }

    public class WBPropertyItem
    {
        public int DispatchId { get; set; }
        public string PropName { get; set; }
    }

    public interface IWBListViewEventArgs
    {
        string ButtonName { get; }
        WBPropertyItem PropertyItem { get; }
    }

    public class WBListViewEventArgs : IWBListViewEventArgs
    {
        public string ButtonName { get; set; }
        public WBPropertyItem PropertyItem { get; set; }
    }

    public interface IWBTreeNode
    {
        object Tag { get; }
        IWBTreeNode NextSelected { get; }
    }

    public interface IWBTreeViewCtrl2
    {
        IWBTreeNode FirstSelectedItem { get; }
    }

    // A selected tree item, tagged with its own DS object.
    public class WBTreeNode : IWBTreeNode, IDSHierarchyObject
    {
        readonly uint _id;

        public WBTreeNode(uint id, IWBTreeNode next)
        {
            _id = id;
            NextSelected = next;
        }

        public object Tag => this;
        public IWBTreeNode NextSelected { get; }
        public void getId(ref uint id) => id = _id;
    }

    public class WBTreeView : IWBTreeViewCtrl2
    {
        public IWBTreeNode FirstSelectedItem { get; private set; }

        // Selects the items with these ids, in this order.
        public void Select(params uint[] ids)
        {
            FirstSelectedItem = null;
            for (int i = ids.Length - 1; i >= 0; i--)
                FirstSelectedItem = new WBTreeNode(ids[i], FirstSelectedItem);
        }
    }
}

namespace Melmedex.Common.Interop.SimulationUIHandlers
{
    using Melmedex.Common.Interop.MelmedexWB;
    using Melmedex.Common.Interop.WBControls;

    public interface ISimulationListViewHandler
    {
        void Initialize(IWB wb);
        IWBListView ListView { get; set; }
        object TreeView { get; set; }
    }

    public interface ISimulationScopeBrowser
    {
        void ScopeButtonClick(object ds_obj, object objSelected, object eventArgs);
    }

    public interface IPropertyBrowserHandler
    {
        ISimulationScopeBrowser ScopeBrowser { get; set; }
    }

    public interface ISimulationUIMgr
    {
        IPropertyBrowserHandler PropertyBrowserHandler { get; }
    }

    // The UI manager; its property browser holds no scope browser until an add-in registers one.
    public class SimulationUIMgr : ISimulationUIMgr, IPropertyBrowserHandler
    {
        public IPropertyBrowserHandler PropertyBrowserHandler => this;
        public ISimulationScopeBrowser ScopeBrowser { get; set; }
    }
}

namespace Melmedex.Common.WB1ManagedUtils
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Melmedex.Common.Interop.WBControls;

    // Stands in for a JScript object of the host: records each call as "owner.function(argument)".
    public class Script
    {
        readonly string _owner;
        readonly List<string> _calls;

        public Script(string owner, List<string> calls)
        {
            _owner = owner;
            _calls = calls;
        }

        public void lvWin_OnButtonClick(string buttonName) => _calls.Add(_owner + ".lvWin_OnButtonClick(" + buttonName + ")");
        public void lvAfterSelectingObjects(string buttonName) => _calls.Add(_owner + ".lvAfterSelectingObjects(" + buttonName + ")");
    }

    public class JScriptEngine
    {
        readonly object _addin;

        public JScriptEngine(object addin)
        {
            _addin = addin;
        }

        public object CallJScript(string name, object[] args) =>
            _addin.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, _addin, args);
    }

    public class EventAttacher
    {
        readonly WBEventSource _source;

        public EventAttacher(WBEventSource source)
        {
            _source = source;
        }

        public void Attach(Action<object, object> handler) => _source.Raised += handler;
    }
}
