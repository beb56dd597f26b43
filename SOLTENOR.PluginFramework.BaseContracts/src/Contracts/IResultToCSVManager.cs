namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IResultToCSVManager
    {
        string ShareResultCSVFilePath { get; }

        /// <summary>
        /// Adds a result (a result model or one of its upload DTOs) to the results CSV file.
        /// </summary>
        void ResultToCSVFile(object result);

        void DeleteResultCSVFile();

        /// <summary>
        /// Writes the result alone to the file at ShareResultCSVFilePath.
        /// </summary>
        void WriteShareResultCSVFile(BaseResult result);
    }
}
