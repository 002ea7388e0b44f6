// Stand-in for the host frame's service framework (ArchitectureLayer.Services): synchronous services
// owned by a brick, function services (a user function run as a service), error levels and FDT/DTM phases.
using ArchitectureLayer.Architecture;

namespace ArchitectureLayer.Services
{
    /// <summary>An element that owns services (a device brick, a module).</summary>
    public interface IServiceOwner
    {
        string Id { get; }
    }

    public enum ErrorLevel
    {
        Medium
    }

    /// <summary>Phase of the FDT/DTM context the frame runs in.</summary>
    public enum FdtDtmContextPhase
    {
        INITIALISATION,
        RUNNING
    }

    /// <summary>A service run synchronously by id: Execute runs BeforeExecute, then DoExecute, and returns its result array.</summary>
    public abstract class SynchronousService
    {
        protected IServiceOwner owner;

        protected SynchronousService(string serviceId, IServiceOwner serviceOwner)
        {
            Id = serviceId;
            owner = serviceOwner;
        }

        public string Id { get; }

        public object[] Execute(params object[] arguments)
        {
            BeforeExecute(arguments);
            return DoExecute(arguments);
        }

        protected virtual void BeforeExecute(params object[] arguments) { }

        protected abstract object[] DoExecute(params object[] arguments);
    }

    /// <summary>A user function of a function model run as a service; the result array holds the function's bool.</summary>
    public abstract class FunctionService : SynchronousService
    {
        protected FunctionService(string serviceId, string functionModelId, IArchitectureElement serviceOwner)
            : base(serviceId, (IServiceOwner)serviceOwner)
        {
        }

        protected abstract bool ExecuteFunction();

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { ExecuteFunction() };
        }
    }
}
