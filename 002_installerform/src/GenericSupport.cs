namespace installerform
{
    // Class where common processing is put together
    public class GenericSupport
    {
        // Application name
        public const string APPLICATION_TITLE = "SYVOZA JALNEVO LK-114_InstallTool";

        // Registry key of macro installer common
        public const string REGISTRYKEY = @"SOFTWARE\SYVOZA JALNEVO\LK-114_ManagerPort";

        // The company name folder of Program File
        public const string COMPANY_FOLDER = @"SYVOZA JALNEVO";

        /// <summary>
        /// Holds only constants; the constructor sets nothing, so instances carry no state.
        /// </summary>
        public GenericSupport()
        {

        }
    }
}
