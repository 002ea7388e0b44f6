using System;

namespace RalviTra
{
    /// <summary>
    /// Event argument for the ATV320SolarAntiJamAttributesChangedEvent event.
    /// </summary>
    public class AttributeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the AttributeChangedEventArgs class.
        /// </summary>
        /// <param name="attributeId">Id of the attribute whose value has changed.</param>
        public AttributeChangedEventArgs(string attributeId)
        {
            // The id is stored without a null or empty check, so handlers may receive a null or
            // empty name and must handle it themselves.
            attributeIdField = attributeId;
        }

        #region Read-Only Public Properties
        /// <summary>
        /// The logical name of attribute whose value has changed.
        /// </summary>
        public virtual string AttributeName
        {
            get
            {
                // The name returned is the id given to the constructor, which no code here changes
                // afterwards.
                return attributeIdField;
            }
        }
        #endregion // Read-Only Public Properties

        #region Private Fields
        /// <summary>
        /// Only the constructor assigns this field.
        /// </summary>
        private string attributeIdField;
        #endregion // Private Fields
    } // class AttributeChangedEventArgs
} // namespace RalviTra
