// Stand-in for the host frame's architecture base (ArchitectureLayer.Architecture): every brick,
// module and service owner of the frame is an architecture element that knows its id and the kernel.
namespace ArchitectureLayer.Architecture
{
    public interface IArchitectureElement
    {
        string Id { get; }
        IKernel Kernel { get; }
    }

    /// <summary>Base of the frame's bricks: holds its id and the kernel it runs in; Release() runs Releasing() once.</summary>
    public class ArchitectureElement : IArchitectureElement
    {
        protected IKernel kernel;
        private bool released;

        public ArchitectureElement() { }

        public ArchitectureElement(string id, IKernel kernel)
        {
            Id = id;
            this.kernel = kernel;
        }

        public string Id { get; set; }

        public IKernel Kernel
        {
            get { return kernel; }
            set { kernel = value; }
        }

        public void Release()
        {
            if (released) return;
            released = true;
            Releasing();
        }

        protected virtual void Releasing() { }
    }
}
