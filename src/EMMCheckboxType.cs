namespace teldeRa
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// EMMCheckboxType
    /// </summary>
    [ComVisible(true)]
    [Guid("B53FB17E-0142-4B79-B47E-9F5AE15BAE3A")]
    public enum EMMCheckboxType
    {
        /// <summary>
        /// Delete
        /// </summary>
        Delete = 0,

        /// <summary>
        /// Private
        /// </summary>
        Private = 1,

        /// <summary>
        /// Print
        /// </summary>
        Print = 2,

        /// <summary>
        /// Rename
        /// </summary>
        Rename = 3,

        /// <summary>
        /// Approve
        /// </summary>
        Approve = 4,

        /// <summary>
        /// Docket
        /// </summary>
        Docket = 5,

        /// <summary>
        /// Custom
        /// </summary>
        Custom = 6,

        /// <summary>
        /// CreateTask
        /// </summary>
        CreateTask = 7
    }
}
