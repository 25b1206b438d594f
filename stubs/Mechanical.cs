// Stand-in for the Melmedex Mechanical host (not the real program): only what Common.UIHandler.cs calls.
namespace Melmedex.Mechanical.Application
{
    using System;
    using System.Collections.Generic;

    public class MechanicalAPI
    {
        public static MechanicalAPI Instance { get; } = new MechanicalAPI();
        public readonly List<string> Executed = new List<string>();
        public MechanicalAPI ApplicationAPI => this;

        // Runs a command; here the command's text is kept. The other arguments' meaning isn't known from the caller.
        public void ExecuteCommand(string context, string command, object arg, object callback) => Executed.Add(command);
    }

    public static class Logger
    {
        public enum LoggerSeverity
        {
            Info,
        }

        public const string DesignSpaceContext = "DesignSpace";

        public static void LogMessage(LoggerSeverity severity, string context, string message) =>
            Console.WriteLine(severity + " [" + context + "] " + message);
    }
}

namespace Melmedex.ACT.Mechanical
{
    using System.Collections.Generic;

    public enum CommandRegionType
    {
        Python,
    }

    public class Command
    {
        public CommandRegionType Type { get; set; }
        public string Content { get; set; }
    }

    public static class Commands
    {
        public static readonly List<Command> History = new List<Command>();

        // Appends to the command history; the flag's meaning isn't known from the caller.
        public static void Add(Command command, bool flag) => History.Add(command);
    }
}

namespace Melmedex.ACT.Automation.Mechanical
{
    using System;
    using System.Collections.Generic;
    using Melmedex.Mechanical.DataModel.Enums;
    using Melmedex.Mechanical.DataModel.Interfaces;

    public class MechanicalDataModel
    {
        public static MechanicalDataModel Instance { get; } = new MechanicalDataModel();
        public MechanicalDataModel Tree => this;
        public IList<IDataModelObject> ActiveObjects { get; set; } = new List<IDataModelObject>();
    }

    public class DataModelObject : IDataModelObject
    {
        // Each property's API name by dispatch id, with its mark: null, "Unpublished" or "Obsolete".
        readonly Dictionary<int, (string Name, string Mark)> _apiNames = new Dictionary<int, (string, string)>();

        public DataModelObject(int objectId, DataModelObjectCategory category)
        {
            ObjectId = objectId;
            DataModelObjectCategory = category;
        }

        public int ObjectId { get; }
        public DataModelObjectCategory DataModelObjectCategory { get; }

        public void SetAPIName(int dispatchId, string name, string mark = null) => _apiNames[dispatchId] = (name, mark);

        public string GetAPIName(int dispatchId)
        {
            if (!_apiNames.TryGetValue(dispatchId, out var api))
                throw new APINotFoundException("No API name for property " + dispatchId + ".");
            if (api.Mark == null)
                return api.Name;
            Exception ex = api.Mark == "Unpublished"
                ? new UnpublishedAPIException("API name " + api.Name + " is unpublished.")
                : new ObsoleteAPIException("API name " + api.Name + " is obsolete.");
            ex.Data[api.Mark + "APIName"] = api.Name;
            throw ex;
        }
    }

    public class APINotFoundException : Exception
    {
        public APINotFoundException(string message) : base(message) { }
    }

    public class UnpublishedAPIException : Exception
    {
        public UnpublishedAPIException(string message) : base(message) { }
    }

    public class ObsoleteAPIException : Exception
    {
        public ObsoleteAPIException(string message) : base(message) { }
    }
}

namespace Melmedex.Mechanical.DataModel.Interfaces
{
    using Melmedex.Mechanical.DataModel.Enums;

    public interface IDataModelObject
    {
        DataModelObjectCategory DataModelObjectCategory { get; }
    }
}

namespace Melmedex.Mechanical.DataModel.Enums
{
    public enum DataModelObjectCategory
    {
        Undefined,
        Force,
        Moment,
    }
}
