/*
 * Serializable record of a UI control name with direct-mode and modified flags.
 */
namespace RalviTra
{
    [System.Serializable()]
    public class ModifiedValueControlInfo
    {
        public bool isDirectMode;
        public bool modifiedValue;
        public string uiControl;
    }
}
