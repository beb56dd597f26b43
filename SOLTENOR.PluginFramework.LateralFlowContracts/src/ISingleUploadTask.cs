/*
 * Uploads one result model and returns a response of a type that the caller chooses.
 */
using System.Threading.Tasks;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface ISingleUploadTask
    {
        Task<T> UploadSingleResult<T>(ApplicationResultModel model);
    }
}
