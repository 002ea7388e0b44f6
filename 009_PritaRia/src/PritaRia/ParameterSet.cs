namespace PritaRia
{
    /// <summary>
    /// The parameter sets of the parameter switching function. The value is the set number
    /// (as the drive's active-set attribute and the "_SetN" switching parameter ids give it);
    /// the name is the letter that Utilities.BuildSxyzParameterId puts after the "S".
    /// </summary>
    public enum ParameterSet
    {
        /// <summary>
        /// No set is active
        /// </summary>
        None = 0,

        /// <summary>
        /// Set 1
        /// </summary>
        A = 1,

        /// <summary>
        /// Set 2
        /// </summary>
        B = 2,

        /// <summary>
        /// Set 3
        /// </summary>
        C = 3
    }
}
