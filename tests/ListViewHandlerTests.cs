/*
 * Exercises ListViewHandler through the stub host and checks three records afterwards: the WB's
 * script calls, the command history and the commands executed. The constructor clears the two
 * static lists, wires the handler to a fresh WB and list view, and selects tree items 5 and 8.
 * Click builds three active objects, gives one property of each the API name "Location" with an
 * optional mark, and raises a button click for dispatch id Location. Assignments builds the Python
 * text the tests expect when objects 11 and 13 are assigned the selected items.
 */
namespace Melmedex.Simulation.UIHandlersManaged.Tests
{
    using System;
    using Melmedex.ACT.Automation.Mechanical;
    using Melmedex.ACT.Mechanical;
    using Melmedex.Common.Interop.MelmedexWB;
    using Melmedex.Common.Interop.SimulationUIHandlers;
    using Melmedex.Common.Interop.WBControls;
    using Melmedex.Mechanical.Application;
    using Melmedex.Mechanical.DataModel.Enums;
    using Xunit;

    // The host's state is static: the tests share one class so that they run one at a time.
    public class ListViewHandlerTests
    {
        /// <summary>
        /// Every click carries dispatch id Location; naming the property under Unknown instead
        /// leaves Location without a name, so GetAPIName throws APINotFoundException.
        /// </summary>
        const int Location = 101, Unknown = 102;
        readonly WB _wb = new WB();
        readonly WBListView _lv = new WBListView();

        public ListViewHandlerTests()
        {
            // xUnit creates a new instance for each test, so this constructor runs before every
            // test. Without these two Clear calls, the static lists would carry entries over from
            // the previous test.
            Commands.History.Clear();
            MechanicalAPI.Instance.Executed.Clear();
            ISimulationListViewHandler handler = new ListViewHandler();
            handler.Initialize(_wb);
            handler.ListView = _lv;
            WBTreeView tree = new WBTreeView();
            // The selected ids 5 and 8 appear, in this order, as the right-hand list in
            // Assignments.
            tree.Select(5, 8);
            handler.TreeView = tree;
        }

        void Click(string button, int dispatchId = Location, string mark = null,
            DataModelObjectCategory first = DataModelObjectCategory.Force)
        {
            // Only object 11 takes the category `first`. With the default Force, objects 11 and 13
            // share it and the Moment object 12 does not, which is why Assignments names only 11
            // and 13.
            DataModelObject[] active =
            {
                new DataModelObject(11, first),
                new DataModelObject(12, DataModelObjectCategory.Moment),
                new DataModelObject(13, DataModelObjectCategory.Force),
            };
            foreach (DataModelObject obj in active)
                obj.SetAPIName(dispatchId, "Location", mark);
            MechanicalDataModel.Instance.Tree.ActiveObjects = active;
            _lv.OnButtonClick.Raise(_lv, new WBListViewEventArgs
            {
                ButtonName = button,
                PropertyItem = new WBPropertyItem { DispatchId = Location, PropName = "Scope" },
            });
        }

        static string Assignments(string name) => string.Join(Environment.NewLine,
            "DataModel.GetObjectById(11)." + name + " = [DataModel.GetObjectById(5), DataModel.GetObjectById(8)]",
            "DataModel.GetObjectById(13)." + name + " = [DataModel.GetObjectById(5), DataModel.GetObjectById(8)]");

        [Fact]
        public void KeyInReachesTheDSScriptThroughTheScopeBrowserThenTheAddinScript()
        {
            // The expected calls hold only Select, so this also checks that a Cancel click reaches
            // neither script.
            Click("Cancel");
            Click("Select");

            Assert.Equal(new[] { "DS.lvWin_OnButtonClick(Select)", "AAPWBAddin.lvWin_OnButtonClick(Select)" },
                _wb.ScriptCalls);
            Assert.Empty(Commands.History);
        }

        [Fact]
        public void ApplyRecordsThePythonAssignmentForEachActiveObjectOfTheFirstCategory()
        {
            // Pick mode is on, so Apply is expected to record the assignment rather than forward
            // the click to the DS script.
            _wb.DS.SelectingObjects = true;
            Click("Apply");

            Command command = Assert.Single(Commands.History);
            Assert.Equal(CommandRegionType.Python, command.Type);
            Assert.Equal(Assignments("Location"), command.Content);
            Assert.Empty(MechanicalAPI.Instance.Executed);
            Assert.Equal(new[] { "AAPWBAddin.lvAfterSelectingObjects(Apply)" }, _wb.ScriptCalls);
        }

        [Theory]
        [InlineData("Unpublished")]
        [InlineData("Obsolete")]
        public void ApplyExecutesTheAssignmentToAHiddenName(string mark)
        {
            _wb.DS.SelectingObjects = true;
            Click("Apply", mark: mark);

            // Both assignment lines arrive as a single executed command, in the same text that the
            // published case puts into the history.
            Assert.Equal(new[] { Assignments("Location") }, MechanicalAPI.Instance.Executed);
            Assert.Empty(Commands.History);
        }

        [Theory]
        [InlineData("Apply", Unknown, DataModelObjectCategory.Force)]
        [InlineData("Apply", Location, DataModelObjectCategory.Undefined)]
        [InlineData("Select", Location, DataModelObjectCategory.Force)]
        public void PickModeWithoutAnAPINameOrApplyChangesNothing(string button, int dispatchId,
            DataModelObjectCategory first)
        {
            _wb.DS.SelectingObjects = true;
            Click(button, dispatchId, first: first);

            Assert.Empty(Commands.History);
            Assert.Empty(MechanicalAPI.Instance.Executed);
            Assert.Equal(new[] { "AAPWBAddin.lvAfterSelectingObjects(" + button + ")" }, _wb.ScriptCalls);
        }
    }
}
