namespace Zenvarel.General.Constants
{
    /// <summary>
    /// Contains app / company wide used constants
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The name of the company
        /// </summary>
        public const string COMPANY_NAME = "Northwind Machinery Ltd";
    }
}
