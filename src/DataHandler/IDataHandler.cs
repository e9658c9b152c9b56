namespace Siemens.SQLStarter.DataHandler
{
    /// <summary>
    /// The interface IDataHandler
    /// </summary>
    public interface IDataHandler
    {
        /// <summary>
        /// Methode to Deserialize XML File
        /// </summary>
        /// <param name="className">Name for the root node to be created</param>
        /// <param name="configfilePath">complete path for the configuration file</param>
        /// <param name="repeatSectionParam">The index.</param>
        /// <returns>T is an object</returns>
        T Deserialize<T>(string className, string configfilePath, int repeatSectionParam);
    }
}
