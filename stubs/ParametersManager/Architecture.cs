// Stand-in for the host's parameter-model engine, brick part (ParametersManager.Architecture):
// the parameters-manager brick that validates its configuration, loads models written in the plain
// XML model format below, applies and saves model data, and serves models and paths through its port.
//
// ── Model format (one <Model> per file or buffer) ───────────────────────────────────────────────
// <Model id="Environment">
//   <DataType id="OnOff" base="UInt16Enum" [decimals="1"]>        base: Int16 UInt16 Int32 UInt32 (decimals: displayed = value/10^d),
//     <Item code="0" value="OFF" [label="Off"]/>                    Int16Enum UInt16Enum UInt32Enum (items), Int16Mixed UInt16Mixed
//   </DataType>                                                     (number or item); built-ins: String Boolean Int16 UInt16 Int32 UInt32 ListOfStrings
//   <Configuration id="States">                                     configurations nest (CFG#States|CFG#ApplicativeStates)
//     <Attribute id="IsEditing" type="Boolean" value="False"/>      attribute directly on a configuration
//     <Parameter id="ConnexionStatus" [persisted="false"]>
//       <Attribute id="value" type="OnOff" value="OFF" [range="+[0;10]+{A§B}"] [decimals="1"]>
//         <Property id="ReadOnly" type="Boolean" value="False"/>   properties: PPT#… under the attribute
//       </Attribute>                                                [props="ModifiedFS ReadOnly"]: Boolean properties, False
//       <AttributeRef id="Value0" ref="CFG#Cfg0User|PRM#ACC|ATB#Value"/>   another attribute (path from the model) under a local id
//     </Parameter>
//   </Configuration>
//   <Group id="SafetyParameterGroup">                               groups nest; GRP#… paths, IModel.GetGroup finds any depth
//     <Attribute id="Visibility" type="Boolean" value="True"/>
//     <ParameterRef ref="CFG#RAM|PRM#SFTY" [localId="SFTY"]/>      reference to a configuration's parameter (same object)
//     <Parameter id="DF1:2">…</Parameter>                           a parameter owned by the group
//     <Group id="Sub">…</Group>
//   </Group>
// </Model>
// A value text is read with the type's text form (enum: item value, label or code; ListOfStrings: "a;b").
//
// ── Model data (SaveModelDatas output, data buffers, LoadingData input) ─────────────────────────
// <ModelData model="DeviceParameters"><Value path="CFG#RAM|PRM#ACC|ATB#Value" value="30"/>…</ModelData>
// It holds every attribute and property of the persisted parameters of the configurations, and the
// configurations' own attributes.
//
// ── Brick configuration (LoadConfiguration) ──────────────────────────────────────────────────────
// Validated against every schema of configSchemas; <Model file="…"/> children of the document element
// name model files (ModelFiles) the host then loads with LoadModelsFromFiles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using ArchitectureLayer.Architecture;
using ParametersManager.Descriptors;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using PMAttribute = ParametersManager.Valorizations.Attributes.Attribute;

namespace ParametersManager.Architecture
{
    /// <summary>What other elements use of a parameters manager.</summary>
    public interface IParametersManagerPort
    {
        IModel GetModel(string modelId);
        /// <summary>The element at a path "MDL#…|…", null when absent.</summary>
        IElement GetElement(string path);
        IAttribute GetAttribute(string path);
        ModelDescriptor GetModelDescriptor(string modelId);
    }

    /// <summary>The default port: forwards to the brick that holds the models.</summary>
    public class ParametersManagerPort : IParametersManagerPort
    {
        public ParametersManagerPort(ParametersManagerBrick provider, IArchitectureElement owner)
        {
            Provider = provider;
        }

        public ParametersManagerBrick Provider { get; private set; }

        public virtual IModel GetModel(string modelId) { return Provider.GetModel(modelId); }
        public virtual IElement GetElement(string path) { return Provider.GetElement(path); }
        public virtual IAttribute GetAttribute(string path) { return Provider.GetElement(path) as IAttribute; }
        public virtual ModelDescriptor GetModelDescriptor(string modelId) { return (Provider.GetModel(modelId) as ParametersModel)?.Descriptor; }
    }

    public class ParametersManagerBrick : ArchitectureElement
    {
        private readonly List<ParametersModel> models = new List<ParametersModel>();

        /// <summary>The port other elements read (a derived brick may put its own).</summary>
        public IParametersManagerPort parameterManagerPort;

        /// <summary>Schema files (paths relative to the application folder allowed) the configuration is validated against.</summary>
        protected List<string> configSchemas = new List<string>();

        public ParametersManagerBrick()
        {
            parameterManagerPort = new ParametersManagerPort(this, this);
        }

        /// <summary>Model files named by the configuration (&lt;Model file="…"/&gt;).</summary>
        public IList<string> ModelFiles { get; } = new List<string>();

        public void LoadConfiguration(string configurationFilePath)
        {
            var document = new XmlDocument();
            document.Load(ResolvePath(configurationFilePath));
            LoadConfiguration(document);
        }

        public void LoadConfiguration(XmlDocument configDocument) { DoLoadConfiguration(configDocument); }

        protected virtual void DoLoadConfiguration(XmlDocument configDocument)
        {
            if (configSchemas != null && configSchemas.Count > 0)
            {
                var schemas = new XmlSchemaSet();
                foreach (string schema in configSchemas)
                    schemas.Add(null, ResolvePath(schema));
                configDocument.Schemas = schemas;
                configDocument.Validate((sender, e) => { throw new XmlSchemaValidationException(e.Message, e.Exception); });
            }
            ModelFiles.Clear();
            foreach (XmlNode node in configDocument.DocumentElement.ChildNodes)
            {
                var element = node as XmlElement;
                if (element != null && element.LocalName == "Model" && element.HasAttribute("file"))
                    ModelFiles.Add(element.GetAttribute("file"));
            }
        }

        public virtual void LoadModelsFromFiles(IList<string> modelFilePathsList, IList<string> modelDataBuffersList)
        {
            foreach (string file in modelFilePathsList)
            {
                var document = new XmlDocument();
                document.Load(ResolvePath(file));
                AddModel(ModelLoader.Load(document.DocumentElement, this));
            }
            if (modelDataBuffersList != null)
                foreach (string buffer in modelDataBuffersList)
                    ApplyDataBuffer(buffer);
        }

        public virtual void LoadModelFromResource(string modelBuffer, string modelDataBuffer)
        {
            var document = new XmlDocument();
            document.LoadXml(modelBuffer);
            AddModel(ModelLoader.Load(document.DocumentElement, this));
            ApplyDataBuffer(modelDataBuffer);
        }

        /// <summary>Loads the model file of a module: path in the module's data folder (kernel), else relative to the application folder.</summary>
        public virtual void LoadModelFromResource(string moduleId, string modelBufferFilePath, string modelDataBuffer)
        {
            string path = kernel != null ? kernel.GetFullAbsoluteDataPath(moduleId, modelBufferFilePath) : null;
            LoadModelFromResource(File.ReadAllText(path != null && File.Exists(path) ? path : ResolvePath(modelBufferFilePath)), modelDataBuffer);
        }

        private void AddModel(ParametersModel model)
        {
            if (kernel != null && !kernel.ServicesManager.SynchronousServiceRegistered(Services.ParametersManagerServices.ServiceId))
                kernel.ServicesManager.RegisterService(new Services.ParametersManagerServices(null));
            models.RemoveAll(m => m.Id == model.Id);
            models.Add(model);
        }

        private void ApplyDataBuffer(string buffer)
        {
            if (string.IsNullOrEmpty(buffer)) return;
            var document = new XmlDocument();
            document.LoadXml(buffer);
            LoadingData(document.DocumentElement);
        }

        /// <summary>Applies saved model data (&lt;ModelData model="…"&gt;&lt;Value path="…" value="…"/&gt;).</summary>
        protected virtual void LoadingData(XmlElement dataElement)
        {
            IModel model = GetModel(dataElement.GetAttribute("model"));
            if (model == null) return;
            foreach (XmlElement value in dataElement.GetElementsByTagName("Value"))
            {
                var attribute = model.GetElement(model.Path + "|" + value.GetAttribute("path")) as IAttribute;
                attribute?.ChangeFromString(this, value.GetAttribute("value"));
            }
        }

        /// <summary>The model's data: values of every attribute (and property) of persisted parameters and of configurations.</summary>
        public virtual string SaveModelDatas(string modelId)
        {
            IModel model = GetModel(modelId);
            if (model == null) return null;
            var builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("ModelData");
                writer.WriteAttributeString("model", modelId);
                foreach (IConfiguration configuration in model.GetConfigurations())
                    SaveConfiguration(writer, model.Path.Length + 1, configuration);
                writer.WriteEndElement();
            }
            return builder.ToString();
        }

        private static void SaveConfiguration(XmlWriter writer, int prefixLength, IConfiguration configuration)
        {
            foreach (IExtendedAttribute attribute in configuration.GetAttributes())
                SaveAttribute(writer, prefixLength, attribute);
            foreach (IParameter parameter in configuration.GetParameters().Where(p => p.Persisted))
                foreach (IExtendedAttribute attribute in parameter.GetAttributes())
                    SaveAttribute(writer, prefixLength, attribute);
            foreach (IConfiguration child in configuration.GetSubConfigurations())
                SaveConfiguration(writer, prefixLength, child);
        }

        private static void SaveAttribute(XmlWriter writer, int prefixLength, IExtendedAttribute attribute)
        {
            foreach (IAttribute a in new IAttribute[] { attribute }.Concat(attribute.GetProperties()))
            {
                writer.WriteStartElement("Value");
                writer.WriteAttributeString("path", a.Path.Substring(prefixLength));
                writer.WriteAttributeString("value", a.AsString());
                writer.WriteEndElement();
            }
        }

        public IModel GetModel(string modelId) { return models.FirstOrDefault(m => m.Id == modelId); }

        /// <summary>The element at a path "MDL#model|CFG#…|PRM#…|ATB#…|PPT#…" (or "…|GRP#…"), null when absent.</summary>
        public IElement GetElement(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("MDL#")) return null;
            int end = path.IndexOf('|');
            IModel model = GetModel(end < 0 ? path.Substring(4) : path.Substring(4, end - 4));
            return model?.GetElement(path);
        }

        protected override void Releasing()
        {
            models.Clear();
            base.Releasing();
        }

        /// <summary>A path as given (backslashes allowed), else relative to the application folder.</summary>
        public static string ResolvePath(string path)
        {
            string normalized = path.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(normalized)) return normalized;
            string underBase = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, normalized);
            return File.Exists(underBase) ? underBase : normalized;
        }
    }

    /// <summary>Reads the XML model format documented at the top of this file.</summary>
    public static class ModelLoader
    {
        public static ParametersModel Load(XmlElement modelElement, ParametersManagerBrick owner)
        {
            var descriptor = new ModelDescriptor();
            var model = new ParametersModel(modelElement.GetAttribute("id"), descriptor, () => owner?.Id);
            var references = new List<Action>();
            foreach (XmlElement child in modelElement.ChildNodes.OfType<XmlElement>())
            {
                switch (child.LocalName)
                {
                    case "DataType": descriptor.AddDataType(ReadDataType(child)); break;
                    case "Configuration": model.AddConfiguration(ReadConfiguration(child, model, references)); break;
                    case "Group": model.AddGroup(ReadGroup(child, model, references)); break;
                }
            }
            foreach (Action resolve in references) resolve();
            return model;
        }

        private static DataType ReadDataType(XmlElement element)
        {
            string id = element.GetAttribute("id");
            DataType type;
            switch (element.GetAttribute("base"))
            {
                case "Int16": type = new Int16Type(id); break;
                case "UInt16": type = new UInt16Type(id); break;
                case "Int32": type = new Int32Type(id); break;
                case "UInt32": type = new UInt32Type(id); break;
                case "Int16Enum": type = new Int16EnumType(id); break;
                case "UInt16Enum": type = new UInt16EnumType(id); break;
                case "UInt32Enum": type = new UInt32EnumType(id); break;
                case "Int16Mixed": type = new Int16MixedType(id); break;
                case "UInt16Mixed": type = new UInt16MixedType(id); break;
                case "String": type = new StringType(id); break;
                case "Boolean": type = new BooleanType(id); break;
                default: throw new XmlException("DataType " + id + ": unknown base '" + element.GetAttribute("base") + "'");
            }
            var numeric = (type as NumericType) ?? (type as ItemsType)?.Storage;
            if (numeric != null && element.HasAttribute("decimals"))
                numeric.Decimals = int.Parse(element.GetAttribute("decimals"), CultureInfo.InvariantCulture);
            var items = type as ItemsType;
            if (items != null)
                foreach (XmlElement item in element.GetElementsByTagName("Item"))
                    items.Items.Add(new EnumItem(long.Parse(item.GetAttribute("code"), CultureInfo.InvariantCulture), item.GetAttribute("value"), item.GetAttribute("label")));
            return type;
        }

        private static ModelConfiguration ReadConfiguration(XmlElement element, ParametersModel model, List<Action> references)
        {
            var configuration = new ModelConfiguration(element.GetAttribute("id"));
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                switch (child.LocalName)
                {
                    case "Attribute": configuration.AddAttribute(ReadAttribute(child, model)); break;
                    case "Parameter": configuration.AddParameter(ReadParameter(child, model, references)); break;
                    case "Configuration": configuration.AddSubConfiguration(ReadConfiguration(child, model, references)); break;
                }
            }
            return configuration;
        }

        private static ModelParameter ReadParameter(XmlElement element, ParametersModel model, List<Action> references)
        {
            var parameter = new ModelParameter(element.GetAttribute("id"));
            if (element.HasAttribute("persisted")) parameter.Persisted = bool.Parse(element.GetAttribute("persisted"));
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                if (child.LocalName == "Attribute") parameter.AddAttribute(ReadAttribute(child, model));
                else if (child.LocalName == "AttributeRef")
                {
                    string localId = child.GetAttribute("id");
                    string path = model.Path + "|" + child.GetAttribute("ref");
                    references.Add(() =>
                    {
                        var target = model.GetElement(path) as IExtendedAttribute;
                        if (target == null) throw new XmlException("AttributeRef " + localId + ": no attribute at " + path);
                        parameter.AddAttributeReference(localId, target);
                    });
                }
            }
            return parameter;
        }

        private static PMAttribute ReadAttribute(XmlElement element, ParametersModel model)
        {
            string typeId = element.HasAttribute("type") ? element.GetAttribute("type") : "String";
            DataType type = model.Descriptor.GetDataType(typeId);
            if (type == null) throw new XmlException("Attribute " + element.GetAttribute("id") + ": unknown type '" + typeId + "'");
            if (element.HasAttribute("decimals") && type is NumericType)
            {
                // a per-attribute number of decimals: a private copy of the base type
                var own = (NumericType)type.Copy();
                own.Decimals = int.Parse(element.GetAttribute("decimals"), CultureInfo.InvariantCulture);
                type = own;
            }
            var attribute = (PMAttribute)type.InstantiateAttribute(element.GetAttribute("id"), false, element.GetAttribute("value"));
            if (element.HasAttribute("range")) attribute.UpdateRange(element.GetAttribute("range"));
            foreach (string id in element.GetAttribute("props").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                attribute.AddProperty((PMAttribute)model.Descriptor.GetDataType("Boolean").InstantiateAttribute(id, false, "False"));
            foreach (XmlElement property in element.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Property"))
                attribute.AddProperty(ReadAttribute(property, model));
            return attribute;
        }

        private static ModelGroup ReadGroup(XmlElement element, ParametersModel model, List<Action> references)
        {
            var group = new ModelGroup(element.GetAttribute("id"));
            model.DeclareGroup(group);
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                switch (child.LocalName)
                {
                    case "Attribute": group.AddAttribute(ReadAttribute(child, model)); break;
                    case "Parameter": group.AddOwnParameter(ReadParameter(child, model, references)); break;
                    case "Group": group.AddSubGroup(ReadGroup(child, model, references)); break;
                    case "ParameterRef":
                        string path = model.Path + "|" + child.GetAttribute("ref");
                        string localId = child.GetAttribute("localId");
                        references.Add(() =>
                        {
                            var target = model.GetElement(path) as IParameter;
                            if (target == null) throw new XmlException("ParameterRef: no parameter at " + path);
                            group.AddParameter(target, string.IsNullOrEmpty(localId) ? target.Id : localId);
                        });
                        break;
                }
            }
            return group;
        }
    }
}
