namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// Names of the procedures that Data\Schemas\ResetDatabase.sql creates, to run as command text.
    /// </summary>
    internal static class StoredProceduresLibrary
    {
        /// <summary>
        /// Lists the database's tables and views.
        /// </summary>
        internal const string USP_LISTCOMPONENTS = "USP_LISTCOMPONENTS";
    }
}
