/*
 * A store of T items kept in an ObservableCollection, with initialise, save, update, delete,
 * delete-all and lookup by string id.
 */
using System.Collections.ObjectModel;


namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ILocalRepository<T>
    {
        ObservableCollection<T> Results { get; set; }
        void Initialize();
        void Delete(T result);
        void Save(T result);
        void Update(T result);
        T GetId(string Id);
        T GetById(string Id);
        void DeleteAll();
    }
}
