/*
 * Carries the Id of one result as a parameter object.
 */
namespace SOLTENOR.Plugin.ResultHistory.Basic
{
    public class ResultDetailParameters
    {
        public string Id { get; set; }
    }
}
