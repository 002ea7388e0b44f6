// Stand-in for the GUI framework's property model (GUILibraryInterfaces.Common.PropertyModel):
// a widget property (PSBackColor, PSVisible, PSWidgetIdentifer) bound to a model attribute by its
// name and type, with the comparison that decides the property. The parts only set the binding.
namespace GUILibraryInterfaces.Common.PropertyModel
{
    public enum OperationValue
    {
        NONE,
        Equal
    }

    /// <summary>Binding of one widget property to a model attribute.</summary>
    public class PSPropertyModel
    {
        public string AttributeName { get; set; } = "";
        public string AttributeType { get; set; } = "";
        public OperationValue Operation { get; set; } = OperationValue.NONE;
    }
}
