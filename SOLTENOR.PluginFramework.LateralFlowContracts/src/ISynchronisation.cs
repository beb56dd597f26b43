/*
 * Sends results to a remote side. Each call takes a result, a DTO and a converter between the two,
 * and it reports success as a bool or returns the response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ISynchronisation<T,D,C> where T : BaseResult
                                             where D : ILateralFlowTestDTO 
                                             where C : IDTOConverter<T,D>
    {
        Task<bool> Upload(T result, D dto, C converter);
        Task<string> UploadWithResponse(T testResult, D dto, C converter);
        /// <summary>
        /// The whole list uses a single DTO and a single converter.
        /// </summary>
        Task<bool> UploadList(List<T> results, D dto, C converter);
        Task<bool> Update(T result, D dto, C converter);
        Task<bool> Delete(T result, D dto, C converter);
        /// <summary>
        /// This generic overload returns the response as type B instead of as a string.
        /// </summary>
        Task<B> UploadWithResponse<B>(T testResult, D dto, C converter);
    }
}
