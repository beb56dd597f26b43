/*
 * Asynchronous remote create, read, update and delete. The generic methods need reference types;
 * ReadString, CreateNew and CreateWithResponse take an explicit url, and the others do not. Every
 * call accepts extra key-value parameters; Create, Update and Delete report success as a bool,
 * while CreateNew and CreateWithResponse return a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IRemoteStorage
    {
        Task<T> Read<T>(string id, params KeyValuePair<string, string>[] parameters)
            where T : class;

        Task<string> ReadString(string url, params KeyValuePair<string, string>[] parameters);

        Task<string> CreateNew(string url, params KeyValuePair<string, string>[] parameters);

        Task<bool> Create<T>(T item, params KeyValuePair<string, string>[] parameters)
            where T : class;

        Task<string> CreateWithResponse<T>(T item, string url, params KeyValuePair<string, string>[] parameters)
            where T : class;

        Task<bool> Update<T>(T item, params KeyValuePair<string, string>[] parameters)
            where T : class;

        Task<bool> Delete<T>(T item, params KeyValuePair<string, string>[] parameters)
            where T : class;
    }
}
