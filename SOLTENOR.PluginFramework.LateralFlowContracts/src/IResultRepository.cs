/*
 * Asynchronous storage for results of a BaseResult type. It covers save, update, delete and lookup
 * by id, and raw SQL queries. It also returns counts, pending, uploaded and all-result lists, and
 * removes old or all results.
 */
using SOLTENOR.PluginFramework.BaseContracts;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface IResultRepository<T> where T : BaseResult
    {
        Task DeleteAsync(T result);
        Task SaveAsync(T result);
        Task UpdateAsync(T result);
        Task<T> GetByIdAsync(string Id);
        /// <summary>
        /// The SQL text and its arguments are passed separately; this call returns a list of T,
        /// while ExecuteScalarAsync returns an integer.
        /// </summary>
        Task<List<T>> ExecuteQueryAsync(string sqlQuery, params object[] args);
        Task<int> ExecuteScalarAsync(string sqlQuery, params object[] args);
        Task DeleteOldResultsAsync();
        Task<int> ResultCountAsync();
        Task<int> PendingResultsCountAsync();
        Task<bool> MaximumResultsReachedAsync();
        Task<bool> ShouldShowPendingResultsAlertAsync();
        Task<List<T>> GetPendingResultsAsync();
        Task<List<T>> GetUploadedResultsAsync();
        Task<List<T>> GetAllResultsAsync();
        /// <summary>
        /// Returns an integer, unlike DeleteAsync, which returns no value.
        /// </summary>
        Task<int> DeleteAllResultsAsync();
    }
}
