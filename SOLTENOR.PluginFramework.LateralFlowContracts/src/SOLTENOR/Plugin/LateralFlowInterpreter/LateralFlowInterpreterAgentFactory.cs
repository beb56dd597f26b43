/*
 * Chooses one registered ILateralFlowInterpreterAgent for the current test type, which is read
 * from the first registered IResultHandler. If exactly one agent is registered, it is returned
 * whatever its name. Otherwise, an empty InterpreterAgent on the test type selects the agent named
 * standard; failing that, the first exact name match is returned, and then the first registered
 * agent.
 */
using System.Linq;

using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.Plugin.LateralFlowInterpreter
{
    /// <summary>
    /// Generic Lateral Flow Interpreter Factory
    /// </summary>
    public class LateralFlowInterpreterAgentFactory :
        IPluginFactory<ILateralFlowInterpreterAgent>
    {
        public ILateralFlowInterpreterAgent Create()
        {
            var resultHandler = Soltenor.ResolveFirst<IResultHandler>();
            // With no agents registered, the final agents[0] throws ArgumentOutOfRangeException.
            var agents = Soltenor.ResolveAll<ILateralFlowInterpreterAgent>().ToList();

            // if there is only one agent, regardless of whether it has
            // the specified interpreter agent name, return it
            if (agents.Count == 1)
            {
                return agents[0];
            }
            else
            {
                // If no standard agent exists, the loop below compares names against the empty or
                // null value, so only an agent with that exact name can match before the fallback.
                if (string.IsNullOrEmpty(resultHandler.TestType.InterpreterAgent))
                {
                    foreach (ILateralFlowInterpreterAgent agent in agents)
                    {
                        if (agent.InterpreterAgentName == "standard")
                        {
                            return agent;
                        }
                    }
                }

                // Example: with agents standard and fast and InterpreterAgent fast, the branch
                // above is skipped and fast is returned here; an unknown name falls through to
                // agents[0].
                foreach (ILateralFlowInterpreterAgent agent in agents)
                {
                    if (agent.InterpreterAgentName == resultHandler.TestType.InterpreterAgent)
                    {
                        return agent;
                    }
                }
            }

            // fallback to whatever it is
            return agents[0];
        }
    }
}
