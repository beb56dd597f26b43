using System;
using System.Collections.Generic;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using JalmeTix.Imaging;
using MvvmCross.Platform.Plugins;


namespace SOLTENOR.Plugin.LateralFlowInterpreterAgent.CLineInterpOnly
{
    public class InterpreterAgent : SOLTENORPluginClass, ILateralFlowInterpreterAgent
    {
        private InterpreterConfiguration _config;
        private IResultHandler _resultHandler;
        private string[] _stripClassifications;
        private Dictionary<string, OutcomeInfo> _lookUpTable;
        private int _numStrips;
        
        public string InterpreterAgentName { get; set; }
        
        public InterpreterAgent()
        {
            InterpreterAgentName = "CLineInterpOnly";
        }
        
        public bool InterpretResult(ApplicationResultModel resultModel, IResultHandler resHandler)
        {
            var criticals = new List<LateralFlowInterpretation>();
            
            _resultHandler = resHandler;
            _config = _resultHandler.InterpreterConfiguration;
            ILateralFlowTestInterpretedResult result = resultModel;
        
            // Strip count comes from the point model, so _config.Strips and the result's
            // TestStrips must each hold at least this many entries. With zero strips, criticals
            // stays empty and the default outcome is reported, though _config.Strips[0] is still
            // read.
            _numStrips = _resultHandler.PointModel.StripInfoCollection.Count;
            _stripClassifications = new string[_numStrips]; // To hold classifictions for each strip
            var resultCollection = resultModel.Interpretations;
            
            // This 'test agent' is slightly odd. It doesn't apply any rules to TLine results.  Instead, it simply defines that the result should
            // be the same as the Control line, unless the Control Line is invalid.  Accordingly we don't attempt to calculate it.
            // It will, however, pass on classifications or colours as specified in the test configuration:
            var interpretation = new LateralFlowInterpretation
            {
                Classification = _config.Strips[0].Classifications[0],
                Colour = _config.Strips[0].Colours[0],
                Name = _config.InterpretationNames[0]
            };
            
            // First check the Control line on each strip
            for (int i = 0; i < _numStrips; i++)
            {
                // Check for an invalid result mapping, and if the result is below the invalid threshold      
                if ( (_config.Strips[i].InvalidClassification != null) && (resultModel.TestStrips[i].CLine.CScore < _config.Strips[i].InvalidThreshold))   // Check that we've been configured to handle Invalids in this way before applying
                {
                    // Result is invalid - adjust the t Line Interpretation to be the same
                    interpretation.Classification = _config.Strips[i].InvalidClassification;
                    // The control-line check is skipped for a strip with no InvalidClassification;
                    // such a strip always counts as valid.
                    interpretation.Colour = _config.Strips[i].InvalidColour;
                    // This entry always uses strip 0's invalid classification and colour, whatever
                    // strip i is, so the pooled check further down can compare against strip 0
                    // alone.
                    criticals.Add(new LateralFlowInterpretation
                    {
                        Classification = _config.Strips[0].InvalidClassification,
                        Colour = _config.Strips[0].InvalidColour
                    });
                }
                else
                {
                    // We're valid, so just add the default value
                    criticals.Add(interpretation);
                }
            }
            
            // We'll still try working out the pooled results even in this mode, just in case folks want to look at the output of the algorithm 
            if (criticals.FindAll(x => object.Equals(x.Classification, _config.Strips[0].InvalidClassification)).Count > 0)
            {
                // The outcome is invalid when any entry in criticals carries strip 0's invalid
                // classification; otherwise it is strip 0's first default classification and
                // colour.
                resultCollection.Add(new LateralFlowInterpretation
                {
                    Classification = _config.Strips[0].InvalidClassification,
                    Colour = _config.Strips[0].InvalidColour
                });
            }
            else
            {
                // The default outcome takes index 0 of Classifications and Colours, so both lists
                // must be non-empty.
                resultCollection.Add(new LateralFlowInterpretation
                {
                    Classification = _config.Strips[0].Classifications[0],
                    Colour = _config.Strips[0].Colours[0]
                });
            }
            
            // Local time, not UTC.
            result.Timestamp = DateTime.Now;
            result.Interpretations = resultCollection;
            
            // Returns true on every path that finishes.
            return true;
        }
    }

    /// <summary>
    /// Ties this plugin to the ILateralFlowInterpreterAgent contract.
    /// </summary>
    [SOLTENORCodeContractProvider(typeof(ILateralFlowInterpreterAgent))]
    public class LateralFlowInterpreterAgentCLineInterpOnlyPlugin : SOLTENORPluginBase, IMvxPlugin
    {
        public void Load()
        {
        }
    }
    
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();
        private bool _loaded;

        public void EnsureLoaded()
        {
            // Repeat calls do nothing, so the plugin is registered only once per loader instance.
            if (_loaded)
                return;

            Soltenor.RegisterSOLTENORPlugin<LateralFlowInterpreterAgentCLineInterpOnlyPlugin>();
            _loaded = true;
        }
    }
}
