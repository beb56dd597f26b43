using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Local table of T; the table is named typeof(T).Name.
    /// </summary>
    public interface IGenericLocalStorage<T>
    {
        Task SaveAsync(T item);

        Task DeleteAllRecordsAsync();

        Task<TResult> ExecuteScalarAsync<TResult>(string query, params object[] args);
    }
}
