// Stand-in for the host's parameter-model engine, model tree part (ParametersManager.Valorizations.*):
// models (MDL#), configurations and sub-configurations (CFG#), parameters (PRM#), groups (GRP#),
// and the resolution of paths "MDL#m|CFG#c|…|PRM#p|ATB#a|PPT#p" through them.
using System;
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Descriptors;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

using PMAttribute = ParametersManager.Valorizations.Attributes.Attribute;
namespace ParametersManager.Valorizations
{
    /// <summary>Any node of a model tree.</summary>
    public interface IElement
    {
        string Id { get; }
        IElement Parent { get; }
        /// <summary>Path from the model, e.g. "MDL#DeviceParameters|CFG#RAM|PRM#ACC|ATB#Value".</summary>
        string Path { get; }
        /// <summary>Id of the parameters manager holding the model.</summary>
        string PMId { get; }
    }

    public abstract class ModelElement : IElement
    {
        protected ModelElement(string id) { Id = id; }

        public string Id { get; private set; }
        public IElement Parent { get; internal set; }
        public abstract string Prefix { get; }

        public string Path { get { return (Parent == null ? "" : Parent.Path + "|") + Prefix + Id; } }

        public virtual string PMId { get { return Parent?.PMId; } }

        public override string ToString() { return Path; }
    }

    /// <summary>Resolves paths; a CFG# or GRP# segment that is no direct child names the first descendant of that id.</summary>
    public static class PathResolver
    {
        public static IElement Resolve(IModel model, string path)
        {
            string[] segments = path.Split('|');
            IElement current = null;
            foreach (string segment in segments)
            {
                int sharp = segment.IndexOf('#');
                if (sharp < 0) return null;
                string kind = segment.Substring(0, sharp);
                string id = segment.Substring(sharp + 1);
                switch (kind)
                {
                    case "MDL":
                        current = model.Id == id ? model : null;
                        break;
                    case "CFG":
                        if (current is IModel) current = ((IModel)current).GetConfiguration(id);
                        else if (current is IConfiguration) current = ((IConfiguration)current).GetSubConfiguration(id) ?? ((ModelConfiguration)current).FindDescendant(id);
                        else current = null;
                        break;
                    case "GRP":
                        if (current is IModel) current = ((IModel)current).GetGroup(id);
                        else if (current is IGroup) current = ((ModelGroup)current).Find(id);
                        else current = null;
                        break;
                    case "PRM":
                        if (current is IConfiguration) current = ((IConfiguration)current).GetParameter(id);
                        else if (current is IGroup) current = ((IGroup)current).GetParametersByLocalId().Where(p => p.Key == id).Select(p => p.Value).FirstOrDefault();
                        else current = null;
                        break;
                    case "ATB":
                        if (current is IParameter) current = ((IParameter)current).GetAttribute(id);
                        else if (current is IConfiguration) current = ((IConfiguration)current).GetAttribute(id);
                        else if (current is IGroup) current = ((IGroup)current).GetAttribute(id);
                        else current = null;
                        break;
                    case "PPT":
                        current = (current as IExtendedAttribute)?.GetProperty(id);
                        break;
                    default:
                        return null;
                }
                if (current == null) return null;
            }
            return current;
        }
    }
}

namespace ParametersManager.Valorizations.Model
{
    public interface IModel : IElement
    {
        /// <summary>The configuration of that id: a top-level one, else the first descendant.</summary>
        IConfiguration GetConfiguration(string id);
        IList<IConfiguration> GetConfigurations();
        /// <summary>The group of that id: a top-level one, else the first descendant, else one read but detached since.</summary>
        IGroup GetGroup(string id);
        ModelDescriptor Descriptor { get; }
        /// <summary>An element by its path ("MDL#…|…").</summary>
        IElement GetElement(string path);
    }

    public class ParametersModel : ModelElement, IModel
    {
        private readonly List<IConfiguration> configurations = new List<IConfiguration>();
        private readonly List<IGroup> groups = new List<IGroup>();
        private readonly Func<string> pmId;

        /// <param name="pmId">Gives the id of the parameters manager holding the model.</param>
        public ParametersModel(string id, ModelDescriptor descriptor, Func<string> pmId) : base(id) { Descriptor = descriptor; this.pmId = pmId; }

        public override string Prefix { get { return "MDL#"; } }
        public override string PMId { get { return pmId?.Invoke(); } }

        public ModelDescriptor Descriptor { get; private set; }

        public void AddConfiguration(ModelConfiguration configuration) { configuration.Parent = this; configurations.Add(configuration); }
        public void AddGroup(ModelGroup group) { group.Parent = this; groups.Add(group); }

        /// <summary>Every group read, so that GetGroup still finds one detached with RemoveSubGroup.</summary>
        private readonly Dictionary<string, IGroup> declaredGroups = new Dictionary<string, IGroup>();
        public void DeclareGroup(ModelGroup group) { if (!declaredGroups.ContainsKey(group.Id)) declaredGroups.Add(group.Id, group); }

        public IConfiguration GetConfiguration(string id)
        {
            return configurations.FirstOrDefault(c => c.Id == id) ?? configurations.Select(c => ((ModelConfiguration)c).FindDescendant(id)).FirstOrDefault(c => c != null);
        }

        public IList<IConfiguration> GetConfigurations() { return configurations.ToList(); }

        public IGroup GetGroup(string id)
        {
            IGroup declared;
            return groups.FirstOrDefault(g => g.Id == id) ?? groups.Select(g => ((ModelGroup)g).Find(id)).FirstOrDefault(g => g != null)
                ?? (declaredGroups.TryGetValue(id ?? "", out declared) ? declared : null);
        }

        public IElement GetElement(string path) { return PathResolver.Resolve(this, path); }
    }
}

namespace ParametersManager.Valorizations.Configurations
{
    public interface IConfiguration : IElement
    {
        IParameter GetParameter(string id);
        IList<IParameter> GetParameters();
        IConfiguration GetSubConfiguration(string id);
        IList<IConfiguration> GetSubConfigurations();
        IExtendedAttribute GetAttribute(string id);
        IList<IExtendedAttribute> GetAttributes();
    }

    public class ModelConfiguration : ModelElement, IConfiguration
    {
        private readonly List<IParameter> parameters = new List<IParameter>();
        private readonly List<IConfiguration> subConfigurations = new List<IConfiguration>();
        private readonly List<IExtendedAttribute> attributes = new List<IExtendedAttribute>();

        public ModelConfiguration(string id) : base(id) { }

        public override string Prefix { get { return "CFG#"; } }

        public void AddParameter(ModelParameter parameter) { parameter.Parent = this; parameters.Add(parameter); }
        public void AddSubConfiguration(ModelConfiguration configuration) { configuration.Parent = this; subConfigurations.Add(configuration); }
        public void AddAttribute(PMAttribute attribute) { attribute.Parent = this; attributes.Add(attribute); }

        public IParameter GetParameter(string id) { return parameters.FirstOrDefault(p => p.Id == id); }
        public IList<IParameter> GetParameters() { return parameters.ToList(); }
        public IConfiguration GetSubConfiguration(string id) { return subConfigurations.FirstOrDefault(c => c.Id == id); }
        public IList<IConfiguration> GetSubConfigurations() { return subConfigurations.ToList(); }
        public IExtendedAttribute GetAttribute(string id) { return attributes.FirstOrDefault(a => a.Id == id); }
        public IList<IExtendedAttribute> GetAttributes() { return attributes.ToList(); }

        /// <summary>First configuration of that id below this one, depth first.</summary>
        public IConfiguration FindDescendant(string id)
        {
            foreach (ModelConfiguration child in subConfigurations)
            {
                if (child.Id == id) return child;
                IConfiguration found = child.FindDescendant(id);
                if (found != null) return found;
            }
            return null;
        }
    }
}

namespace ParametersManager.Valorizations.Parameters
{
    public interface IParameter : IElement
    {
        IExtendedAttribute GetAttribute(string id);
        IList<IExtendedAttribute> GetAttributes();
        /// <summary>Whether SaveModelDatas writes this parameter's attributes.</summary>
        bool Persisted { get; set; }
        /// <summary>Set when one of the parameter's own attributes changes; the brick clears it.</summary>
        bool IsModifiedFromDefault { get; set; }
    }

    public class ModelParameter : ModelElement, IParameter
    {
        /// <summary>Attributes by local id: own attributes, or references to an attribute elsewhere in the model.</summary>
        private readonly List<KeyValuePair<string, IExtendedAttribute>> attributes = new List<KeyValuePair<string, IExtendedAttribute>>();

        public ModelParameter(string id) : base(id) { Persisted = true; }

        public override string Prefix { get { return "PRM#"; } }
        public bool Persisted { get; set; }
        public bool IsModifiedFromDefault { get; set; }

        public void AddAttribute(PMAttribute attribute)
        {
            attribute.Parent = this;
            attribute.ValueChanged += (sender, changed) => IsModifiedFromDefault = true;
            attributes.Add(new KeyValuePair<string, IExtendedAttribute>(attribute.Id, attribute));
        }

        /// <summary>Makes another element's attribute reachable here under a local id.</summary>
        public void AddAttributeReference(string localId, IExtendedAttribute target) { attributes.Add(new KeyValuePair<string, IExtendedAttribute>(localId, target)); }

        public IExtendedAttribute GetAttribute(string id) { return attributes.Where(a => a.Key == id).Select(a => a.Value).FirstOrDefault(); }

        /// <summary>The parameter's own attributes (references excluded).</summary>
        public IList<IExtendedAttribute> GetAttributes() { return attributes.Where(a => a.Value.Parent == this).Select(a => a.Value).ToList(); }
    }
}

namespace ParametersManager.Valorizations.Groups
{
    /// <summary>A named set of parameters (by local id; each either a reference to a configuration's parameter or the group's own) and sub-groups.</summary>
    public interface IGroup : IElement
    {
        IList<IParameter> GetParameters();
        IDictionary<string, IParameter> GetParametersByLocalId();
        void AddParameter(IParameter parameter, string localId);
        void RemoveParameter(string localId);
        IList<IGroup> GetSubgroups();
        void AddSubGroup(IGroup group);
        void RemoveSubGroup(string id);
        IExtendedAttribute GetAttribute(string id);
        /// <summary>Empties the group (parameters and sub-groups).</summary>
        void Clear();
    }

    public class ModelGroup : ModelElement, IGroup
    {
        private readonly List<KeyValuePair<string, IParameter>> parameters = new List<KeyValuePair<string, IParameter>>();
        private readonly List<IGroup> subGroups = new List<IGroup>();
        private readonly List<IExtendedAttribute> attributes = new List<IExtendedAttribute>();

        public ModelGroup(string id) : base(id) { }

        public void AddAttribute(PMAttribute attribute) { attribute.Parent = this; attributes.Add(attribute); }
        public IExtendedAttribute GetAttribute(string id) { return attributes.FirstOrDefault(a => a.Id == id); }

        public void Clear()
        {
            parameters.Clear();
            subGroups.Clear();
        }

        public override string Prefix { get { return "GRP#"; } }

        public IList<IParameter> GetParameters() { return parameters.Select(p => p.Value).ToList(); }

        public IDictionary<string, IParameter> GetParametersByLocalId()
        {
            var result = new Dictionary<string, IParameter>();
            foreach (var p in parameters) result[p.Key] = p.Value;
            return result;
        }

        public void AddParameter(IParameter parameter, string localId)
        {
            RemoveParameter(localId);
            parameters.Add(new KeyValuePair<string, IParameter>(localId, parameter));
        }

        /// <summary>Adds a parameter owned by the group itself.</summary>
        public void AddOwnParameter(ModelParameter parameter) { parameter.Parent = this; AddParameter(parameter, parameter.Id); }

        public void RemoveParameter(string localId) { parameters.RemoveAll(p => p.Key == localId); }

        public IList<IGroup> GetSubgroups() { return subGroups.ToList(); }

        public void AddSubGroup(IGroup group)
        {
            if (subGroups.Contains(group)) return;
            if (group.Parent == null) ((ModelGroup)group).Parent = this;
            subGroups.Add(group);
        }

        public void RemoveSubGroup(string id) { subGroups.RemoveAll(g => g.Id == id); }

        /// <summary>A direct sub-group of that id, else the first descendant.</summary>
        public IGroup Find(string id)
        {
            return subGroups.FirstOrDefault(g => g.Id == id) ?? subGroups.Select(g => ((ModelGroup)g).Find(id)).FirstOrDefault(g => g != null);
        }
    }
}
