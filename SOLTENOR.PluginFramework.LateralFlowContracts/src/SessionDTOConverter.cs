/*
 * Reads the token string out of a SessionDTO; FromDTO returns dto.token unchanged, including null,
 * and throws when dto itself is null.
 */
namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class SessionDTOConverter : IDTOConverter<string, SessionDTO>
    {
        public string FromDTO(SessionDTO dto)
        {
            return dto.token;
        }

        public SessionDTO ToDTO(string model)
        {
            throw new System.NotImplementedException();
        }
    }
}
