// Plays the host's part: loads the add-in, hands it the list view and tree view, and raises button clicks.
namespace Melmedex.Simulation.UIHandlersManaged.Example
{
    using System;
    using System.Linq;
    using Melmedex.ACT.Automation.Mechanical;
    using Melmedex.ACT.Mechanical;
    using Melmedex.Common.Interop.MelmedexWB;
    using Melmedex.Common.Interop.SimulationUIHandlers;
    using Melmedex.Common.Interop.WBControls;
    using Melmedex.Mechanical.Application;
    using Melmedex.Mechanical.DataModel.Enums;

    static class Program
    {
        static void Main(string[] args)
        {
            // The session holds the DS applet, the add-in script and the UI manager, and each call
            // made on either script lands in wb.ScriptCalls, which is printed at the end.
            WB wb = new WB();
            WBListView lv = new WBListView();
            WBTreeView tree = new WBTreeView();
            // The handler gets the session first and then the list view and the tree, the same
            // order the tests use.
            ISimulationListViewHandler handler = new ListViewHandler();
            handler.Initialize(wb);
            handler.ListView = lv;
            handler.TreeView = tree;

            // The tree items selected: the ids given.
            tree.Select(args.Select(uint.Parse).ToArray());

            // There are two Force objects and one Moment object, so the first object's category,
            // Force, is shared by objects 11 and 13 only.
            DataModelObject[] active =
            {
                new DataModelObject(11, DataModelObjectCategory.Force),
                new DataModelObject(12, DataModelObjectCategory.Force),
                new DataModelObject(13, DataModelObjectCategory.Moment),
            };
            foreach (DataModelObject obj in active)
            {
                // Dispatch id 1 gets a plain API name, so GetAPIName(1) returns "Location".
                obj.SetAPIName(1, "Location");
                // Dispatch id 2 gets a name marked "Unpublished", so GetAPIName(2) throws
                // UnpublishedAPIException with "SourceLocation" stored in its Data under
                // "UnpublishedAPIName".
                obj.SetAPIName(2, "SourceLocation", "Unpublished");
            }
            MechanicalDataModel.Instance.Tree.ActiveObjects = active;

            WBPropertyItem published = new WBPropertyItem { DispatchId = 1, PropName = "Scope" };
            WBPropertyItem unpublished = new WBPropertyItem { DispatchId = 2, PropName = "Source" };
            // SelectingObjects is still false here, so the tests expect this Select to reach the
            // DS script and then the add-in script.
            lv.OnButtonClick.Raise(lv, new WBListViewEventArgs { ButtonName = "Select", PropertyItem = published });
            // This turns on pick mode, so the two Apply clicks below take the pick-mode path.
            wb.DS.SelectingObjects = true;
            // With a published name, the tests expect the assignment to be added to the command
            // history as Python.
            lv.OnButtonClick.Raise(lv, new WBListViewEventArgs { ButtonName = "Apply", PropertyItem = published });
            // With the unpublished name, the tests expect the assignment to be run through
            // MechanicalAPI.ExecuteCommand instead.
            lv.OnButtonClick.Raise(lv, new WBListViewEventArgs { ButtonName = "Apply", PropertyItem = unpublished });

            Console.WriteLine("Script calls:");
            wb.ScriptCalls.ForEach(Console.WriteLine);
            Console.WriteLine("Command history:");
            Commands.History.ForEach(command => Console.WriteLine(command.Type + ": " + command.Content));
            Console.WriteLine("Executed:");
            MechanicalAPI.Instance.Executed.ForEach(Console.WriteLine);
        }
    }
}
