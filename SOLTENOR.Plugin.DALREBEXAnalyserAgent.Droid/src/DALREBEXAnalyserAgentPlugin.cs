using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.DALREBEXAnalyserAgent.Droid
{
	/// <summary>
	/// Declares this plugin as provider of ILateralFlowAnalysisAgent to the SOLTENOR framework.
	/// </summary>
	[SOLTENORCodeContractProvider(new Type[] { typeof(ILateralFlowAnalysisAgent) })]
	public class DALREBEXAnalyserAgentPlugin 
		: SOLTENORPluginBase, MvvmCross.Platform.Plugins.IMvxPlugin
	{
		
		// Intentionally empty.
		public void Load()
		{

		}
	}

}
