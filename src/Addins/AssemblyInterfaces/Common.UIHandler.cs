namespace Melmedex.Simulation.UIHandlersManaged
{
    using System;
    using Melmedex.Common.Interop.MelmedexWB;
    using Melmedex.Common.Interop.DSWBApplet;
    using Melmedex.Common.Interop.DSObjects;
    using Melmedex.Common.Interop.WBControls;
    using Melmedex.Common.Interop.SimulationUIHandlers;
    using Melmedex.Common.Interop.DSObjectsAuto;
    using Melmedex.Mechanical.Application;
    using System.Linq;
    using System.Collections.Generic;
    using Melmedex.Common.WB1ManagedUtils;
    using Melmedex.ACT.Mechanical;
    using Melmedex.ACT.Automation.Mechanical;
    using Melmedex.Mechanical.DataModel.Interfaces;
    using Melmedex.Mechanical.DataModel.Enums;

    /// <summary>
    /// Routes property-view button clicks either to the script engine (normal mode) or to Python
    /// commands that assign the current tree selection (pick mode).
    /// </summary>
    public class ListViewHandler : ISimulationListViewHandler
    {
        #region Private variables
        IDSAppObject _ds = null;
        // This is an interface callback - handle to simulation specific UIHandler manager
        ISimulationUIMgr _simulationUiMgr = null;
        // ISimulationListViewHandler implementation - interface to workbench listview control
        IWBListView _lv = null;
        // ISimulationListViewHandler implementation - .NET event hooked to list view button clicks
        EventAttacher _buttonclick = null;
        IWB _wb = null;
        // ISimulationListViewHandler implementation - interface to workbench treeview control
        IWBTreeViewCtrl2 _treeViewCtrl = null;
        JScriptEngine _jscriptEngine = null;
        #endregion

        #region UIMgr Interface Callback

        // ISimulationListViewHandler implementation - called on add-in load to initialize
        public void Initialize(IWB wb)
        {
            // This is the connection to the existing simulation UIHandler manager,
            // which is used to set/get data.
            _simulationUiMgr = wb.Session.
                get_GenericDataMap(@"SimulationUIHandler") as ISimulationUIMgr;
            // Installed into the shared manager so that RecordGraphicalSelection reaches
            // SimulationScopeBrowser.ScopeButtonClick through PropertyBrowserHandler.
            _simulationUiMgr.PropertyBrowserHandler.ScopeBrowser = new SimulationScopeBrowser();

            _ds = wb.AppletList.get_WBApplet(@"DSApplet").Applet.App as IDSAppObject;

            _wb = wb;

            _jscriptEngine = new JScriptEngine(wb.AddinManager.get_Addin(@"AAPWBAddin"));
        }
        #endregion

        #region ISimulationListViewHandler properties
        IWBListView ISimulationListViewHandler.ListView
        {
            get
            {
                return _lv;
            }
            set
            {
                _lv = value;
                // Every assignment builds a new attacher on the new list view, so clicks on that
                // view reach OnButtonClick.
                _buttonclick = new EventAttacher(_lv.OnButtonClick);
                _buttonclick.Attach(OnButtonClick);
            }
        }
        object ISimulationListViewHandler.TreeView
        {
            get
            {
                return _treeViewCtrl;
            }
            set
            {
                _treeViewCtrl = value as IWBTreeViewCtrl2;
            }
        }

        #endregion
        #region Button clicks

        /// <summary>
        /// Event handler for when a button is clicked on the property view ListView.
        /// </summary>
        /// <param name="sender">The sender object from the event. We don't use this one but
        /// this is part of the EventHandler signature.</param>
        /// <param name="args">The event argument. We need to pull this off as the <c>IWBListViewEventArgs</c>
        /// object so we can compare the name to buttons that we may or may not support.</param>
        public void OnButtonClick(object sender, object args)
        {
            _wb.TrackFromScript(@"Melmedex.Simulation.UIHandlersManaged.ListViewHandler::OnButtonClick()");

            // Any exception thrown while handling the click ends the handler here, with nothing
            // reported to the caller.
            try
            {
                // Get the tree root object
                IDSTreeRootAuto tree = _ds.Tree as IDSTreeRootAuto;
                IWBListViewEventArgs lvargs = args as IWBListViewEventArgs;
                // Arguments that are not list-view event arguments are ignored.
                if (lvargs == null)
                    return;

                // Check to see if the tree is already in pick mode (SelectingObjects)
                if (tree.SelectingObjects == false)
                {
                    // Only allow key-ins if they are not in pick mode
                    if (lvargs.ButtonName != "Cancel")
                    {
                        // Store any picked objects and set the mode
                        RecordGraphicalSelection(tree, lvargs);
                        // Runs only after RecordGraphicalSelection, so the scope browser has seen
                        // the click before the script handler does.
                        _jscriptEngine.CallJScript(@"lvWin_OnButtonClick", new[] { lvargs.ButtonName });
                    }
                }
                else // We are in pick mode, and using Mechanical selection
                {
                    // Set graphical selections
                    ApplyTreeObjectSelection(lvargs);
                    // Log the command history
                    _jscriptEngine.CallJScript(@"lvAfterSelectingObjects", new[] { lvargs.ButtonName });
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
        #region ApplyTreeSelection

        private void ApplyTreeObjectSelection(IWBListViewEventArgs lvargs)
        {
            _wb.TrackFromScript(@"Melmedex.Simulation.UIHandlersManaged.ListViewHandler::ApplyTreeObjectSelection()");

            // In pick mode only Apply writes the selection; other buttons reach only
            // lvAfterSelectingObjects in OnButtonClick.
            if (lvargs.ButtonName != "Apply")
            {
                return;
            }

            IList<IDataModelObject> activeObjects =
                MechanicalDataModel.Instance.Tree.ActiveObjects;
            // The first active object's category decides which objects get the command; objects of
            // any other category are skipped in the loop below.
            DataModelObjectCategory cat = activeObjects[0].DataModelObjectCategory;
            if (cat == DataModelObjectCategory.Undefined)
            {
                string message = "API is missing. " + " Cannot determine property api name of property " +
                    lvargs.PropertyItem.DispatchId + " (" + lvargs.PropertyItem.PropName + ").";
                Logger.LogMessage(Logger.LoggerSeverity.Info, Logger.DesignSpaceContext, message);
                return;
            }

            // Use the first object in the active list to determine how the property name is mapped
            string propName = "";
            bool supported = true;
            try
            {
                propName = ((DataModelObject)activeObjects[0]).
                    GetAPIName((int)lvargs.PropertyItem.DispatchId);
            }
            catch (Exception ex)
            {
                string message = string.Format("Property : {0}. {1}",
                    lvargs.PropertyItem.PropName, ex.Message);
                Logger.LogMessage(Logger.LoggerSeverity.Info, Logger.DesignSpaceContext, message);
                supported = false;

                // Unpublished and obsolete properties still yield a usable name from the exception
                // data, but supported stays false, so the command is executed rather than added
                // through Commands.
                if (ex is UnpublishedAPIException)
                {
                    // The property is not publicly available, but we get the hidden name.
                    propName = (string)ex.Data["UnpublishedAPIName"];
                }
                else if (ex is ObsoleteAPIException)
                {
                    // The property is obsolete
                    propName = (string)ex.Data["ObsoleteAPIName"];
                }
                else if (ex is APINotFoundException)
                {
                    // The proper name could not be found
                    return;
                }
            }

            string cmd = "";
            // Built once, because every object receives the same right-hand list.
            string memberlist = SelectedItemsToString("DataModel.GetObjectById({0})");
            // For active objects 12 and 14, property name P and picked ids 5 and 8, this gives two
            // lines: "DataModel.GetObjectById(12).P = [DataModel.GetObjectById(5),
            // DataModel.GetObjectById(8)]" and the same with 14.
            string commandFormat = @"DataModel.GetObjectById({0}).{1} = {2}";
            foreach (IDataModelObject obj in activeObjects)
            {
                DataModelObject dataModelObject = obj as DataModelObject;
                if (dataModelObject.DataModelObjectCategory != cat)
                    continue;

                string objectCommand = string.Format(commandFormat, dataModelObject.ObjectId, propName, memberlist);
                // Lines are joined with newlines, with no separator before the first or after the
                // last.
                cmd += cmd == @"" ? objectCommand : Environment.NewLine + objectCommand;
            }

            // Only log API for command window if we get the function name
            if (supported)
            {
                // Assign to the PropertyName on the current selections in Mechanical
                Command command = new Command();
                command.Type = CommandRegionType.Python;
                command.Content = cmd;
                Commands.Add(command, true);
            }
            else
            {
                // Execute. The command will be recorded.
                MechanicalAPI.Instance.ApplicationAPI.ExecuteCommand("", cmd,
                    null, null);
            }
        }

        /// <summary>
        /// Given a format string, this returns a string of the IDs from the pick list.
        /// </summary>
        /// <param name="format">String containing the python description of each object. For example:
        /// DataModel.GetObjectById({0}) - gets the object for each Id
        /// The returned string would be [DataModel.GetObjectById(5), DataModel.GetObjectById(8)]</param>
        /// <returns>The valid python code to be used directly in the Python tree.</returns>
        private string SelectedItemsToString(string format = "{0}")
        {
            List<int> ids = new List<int>();
            // Get each item
            IWBTreeNode node = _treeViewCtrl.FirstSelectedItem;
            while (node != null)
            {
                // Get the underlying DS Object
                IDSHierarchyObject obj = node.Tag as IDSHierarchyObject;
                uint objectId = 0;
                // getId fills the id by reference; the unsigned value is cast to int, so ids above
                // int.MaxValue become negative.
                obj.getId(ref objectId);
                ids.Add((int)objectId);

                node = node.NextSelected;
            }

            // Create the description
            string pythonlist = "";
            foreach (int id in ids)
            {
                // The first id opens the bracket and later ids are prefixed with ", ".
                pythonlist += pythonlist == @"" ? @"[" + string.Format(format, id) :
                  @", " + string.Format(format, id);
            }
            // Closes the list, or returns "[]" when nothing is selected, so the result is always a
            // valid Python list.
            pythonlist += pythonlist == @"" ? @"[]" : @"]";
            return pythonlist;
        }

        #endregion
        private void RecordGraphicalSelection(IDSTreeRootAuto tree, IWBListViewEventArgs
            lvargs)
        {
            _wb.TrackFromScript(@"Melmedex.Simulation.UIHandlersManaged.ListViewHandler::RecordGraphicalSelection()");

            _simulationUiMgr.PropertyBrowserHandler.ScopeBrowser.ScopeButtonClick(
                _ds, tree.FirstActiveObject, lvargs);
        }
    }
    /// <summary>
    /// This object is an implementation of the ISimulationScopeBrowser.
    /// </summary>
    /// <example>
    /// <code>
    /// ISimulationUIMgr _simulationUiMgr = wb.Session.
    ///        get_GenericDataMap(@"SimulationUIHandler") as ISimulationUIMgr;
    /// _simulationUiMgr.PropertyBrowserHandler.ScopeBrowser =
    ///        new SimulationScopeBrowser();
    /// </code>
    /// </example>
    internal class SimulationScopeBrowser : ISimulationScopeBrowser
    {
        /// <summary>
        /// This function handles the button click by calling the lvWin_OnButtonClick
        /// function of the script engine with the button name.
        /// </summary>
        /// <param name="ds_obj">The DS App Object to access the backend script engine.</param>
        /// <param name="objSelected">The hierarchy tree object reference to store the selection with.</param>
        /// <param name="eventArgs">The event object that has the function name and property reference.</param>
        public void ScopeButtonClick(object ds_obj, object objSelected, object eventArgs)
        {
            IDSAppObject ds = ds_obj as IDSAppObject;
            // Called late-bound by name on the runtime script object, so lvWin_OnButtonClick must
            // exist there; if it does not, InvokeMember throws.
            ds.Script.GetType().InvokeMember(@"lvWin_OnButtonClick",
                System.Reflection.BindingFlags.InvokeMethod, null, ds.Script,
                new object[] { (eventArgs as IWBListViewEventArgs).ButtonName });
        }
    }
}
