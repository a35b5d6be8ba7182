namespace Ixnerix.Solvorix.Core
{
    /// <summary>
    /// Facts about this assembly that the error report prints.
    /// </summary>
    public static class SolvorixAssemblyInformation
    {
        public static string AssemblyVersion
        {
            get { return typeof(SolvorixAssemblyInformation).Assembly.GetName().Version.ToString(); }
        }

        public static bool VerboseTracingEnabled
        {
            get { return false; }
        }
    }
}
