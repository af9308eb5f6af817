namespace ThinkAPSAddin.PayloadTypes
{
    /// <summary>
    /// Addin Response Error Code Type
    /// </summary>
    public enum ErrorCodeType
    {
        /// <summary>
        /// Execute success.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Device incapable
        /// </summary>
        NoCapability = 1,

        /// <summary>
        /// Invalid request option
        /// </summary>
        InvalidOption = 2,

        /// <summary>
        /// System exception.
        /// </summary>
        Unknown = 3
    }
}
