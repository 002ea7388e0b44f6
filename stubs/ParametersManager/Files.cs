// Stand-in for the host's parameter-model engine, device-file part (ParametersManager.Valorizations.Files):
// a device file is an ordered content of model attributes; a file encoder turns it into bytes and back.
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Valorizations.Files
{
    /// <summary>One entry of a file: the attribute it carries (null for a gap).</summary>
    public class FileContentElement
    {
        private readonly IAttribute attribute;

        public FileContentElement(IAttribute attribute) { this.attribute = attribute; }

        public IAttribute GetAttribute() { return attribute; }
    }

    public interface IFileContent
    {
        string Id { get; }
        IList<FileContentElement> GetContent();
    }

    /// <summary>A file content built from attributes, in order.</summary>
    public class FileContent : IFileContent
    {
        private readonly List<FileContentElement> elements;

        public FileContent(string id, IEnumerable<IAttribute> attributes)
        {
            Id = id;
            elements = attributes.Select(a => new FileContentElement(a)).ToList();
        }

        public string Id { get; private set; }

        public IList<FileContentElement> GetContent() { return elements.ToList(); }
    }

    /// <summary>Base of the file encoders the host registers as elements.</summary>
    public abstract class FileEncoder : ArchitectureElement
    {
        public abstract byte[] EncodeContent(IFileContent fileToEncode);

        public abstract bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData);

        public abstract void WriteInFile(IFileContent fileToEncode, byte[] fileData);
    }
}
