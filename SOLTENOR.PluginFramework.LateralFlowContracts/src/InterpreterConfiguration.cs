using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{

    /// <summary>
    /// Strip, line and outcome interpretation settings parsed from batch JSON. The lists are
    /// created in the constructors, so they are never null before loading.
    /// </summary>
    public class InterpreterConfiguration
    {
        public InterpreterConfiguration()
        {
            // This is initialising the list for dotnet core target
            Strips = new List<StripInterpretationInfo>();
            Lines = new List<LineInterpretationInfo>();
            Outcomes = new List<OutcomeInfo>();
            InterpretationNames = new List<string>();
        }

        public InterpreterConfiguration(string json)
        {
            // This is initialising the list for dotnet core target
            Strips = new List<StripInterpretationInfo>();
            Lines = new List<LineInterpretationInfo>();
            Outcomes = new List<OutcomeInfo>();
            InterpretationNames = new List<string>();

            LoadConfig(json);
        }

        public List<StripInterpretationInfo> Strips { get; private set; }
        public List<LineInterpretationInfo> Lines { get; private set; }
        public List<OutcomeInfo> Outcomes { get; private set; }
        public List<string> InterpretationNames { get; private set; }


        /// <summary>
        /// Overwrites thresholds only, by index, onto already loaded strips. The given strips must
        /// not outnumber the loaded ones, nor lines per strip. A NaN invalid threshold keeps the
        /// current value, and null Lines skips that strip.
        /// </summary>
        public void SetStrips(List<StripInterpretationInfo> strips)
        {
            for (int i = 0; i < strips.Count; i++)
            {

                var strip = strips[i];

                if (!float.IsNaN(strip.InvalidThreshold))
                {
                    Strips[i].InvalidThreshold = strip.InvalidThreshold;
                }

                if (strip.Lines != null)
                {
                    for (int n = 0; n < strip.Lines.Count; n++)
                    {
                        Strips[i].Lines[n].Thresholds = strip.Lines[n].Thresholds;
                    }
                }

            }
        }


        /// <summary>
        /// Replaces all settings from JSON. "strips" and each strip's "lines" must exist, or the
        /// casts and counts fail.
        /// </summary>
        public void LoadConfig(string json)
        {
            this.Strips.Clear();
            this.Lines.Clear();
            this.Outcomes.Clear();
            this.InterpretationNames.Clear();

            // load json data into jobject
            var jsonData = JObject.Parse(json);

            // extract list of strips
            var strips = (JArray)jsonData["strips"];

            for (int i = 0; i < strips.Count; i++)
            {
                // Lines is cleared per strip and never filled here; line settings live on each
                // strip.
                this.Lines.Clear();

                // extract list of lines in the strip
                var lines = (JArray)strips[i]["lines"];

                //for each line in the strip
                int itemCount = lines.Count;
                var stripInfo = new StripInterpretationInfo();
                stripInfo.Lines = new List<LineInterpretationInfo>(); // clear the line definitions in case

                for (int k = 0; k < itemCount; k++)
                {

                    var info = new LineInterpretationInfo();

                    // extract the classification mode, if not specified leave as default (adaptive)
                    var mode = (string)lines[k]["classification_mode"];
                    // A missing classification_mode leaves the default mode on the line.
                    if (mode != null)
                    {
                        info.ClassificationMode = (string)lines[k]["classification_mode"];
                    }

                    //check the platform we are running on to see if the platform specific keyword is present in the interpretation
                    var devicePlatform = Device.RuntimePlatform;
                    // On iOS and Android, the platform-specific threshold key wins when present
                    // and non-empty, otherwise "thresholds" is used. For example,
                    // thresholds_android [] falls back to thresholds.
                    switch (devicePlatform) 
                    {
                        case Device.iOS:

                            //check if iOS specific keyword is in place,
                            if(lines[k]["thresholds_ios"] != null && lines[k]["thresholds_ios"].ToObject<float[]>().Length > 0)
                            {
                                info.Thresholds = lines[k]["thresholds_ios"].ToObject<float[]>();
                                 stripInfo.Lines.Add(info);
                                break;
                            }
                            //else use the default threshold
                            info.Thresholds = lines[k]["thresholds"].ToObject<float[]>();
                             stripInfo.Lines.Add(info);

                            break;

                        case Device.Android:

                            //check for android specific keyword
                            if(lines[k]["thresholds_android"] != null && lines[k]["thresholds_android"].ToObject<float[]>().Length > 0)
                            {
                                info.Thresholds = lines[k]["thresholds_android"].ToObject<float[]>();
                                stripInfo.Lines  .Add(info);
                                break;
                            }
                            //else use the default threshold
                            info.Thresholds = lines[k]["thresholds"].ToObject<float[]>();
                            stripInfo.Lines.Add(info);

                            break;

                        // On any other platform no lines are added, so strips load with empty
                        // Lines.
                        default:
                            break;
                            
                    }

                }
                // Classifications and colours are optional. A missing "colours" ends the block
                // silently, after Classifications is already set.
                try{
                    stripInfo.Classifications = strips[i]["classifications"].ToObject<string[]>();

                    //check id the colours exit in the strip definition
                    string[] stripColours = strips[i]["colours"].ToObject<string[]>();
                    if(stripColours!= null) { 
                        stripInfo.Colours = stripColours;
                    }

                } catch(Exception)
                {
                    
                }

                // pull the invalid classification
                // we are not checking for null so if this is missing the threshold
                //  will equal  NaN and the iOS and Android Algorithms will involve less checking for
                stripInfo.InvalidClassification = (string)strips[i]["invalid_classification"];
                // invalid_threshold is read only when invalid_classification exists, and it must
                // then be present.
                if (stripInfo.InvalidClassification != null)
                {
                    stripInfo.InvalidThreshold = (float)strips[i]["invalid_threshold"];
                }
                else
                {
                    // By setting to Nan and then checking for that during threshold classification
                    // we can leave this as the only check for invalidity
                    stripInfo.InvalidThreshold = float.NaN;
                }

                stripInfo.InvalidColour = (string)strips[i]["invalid_colour"];

                // Inserting at index 0 reverses the JSON order. JSON strips A, B, C are stored as
                // C, B, A.
                this.Strips.Insert(0, stripInfo);

            }
            // pull the friendly names for the string results from the configuration
            var interpretationNames = (JArray)jsonData["interpretation_names"];
            // Replaces the list instance rather than filling it. Without the key, the list stays
            // empty.
            if (interpretationNames != null)
            {
                this.InterpretationNames = interpretationNames.ToObject<List<string>>();
            }

            // Outcomes are optional. Each one pairs a name with a colour string.
            var outcomes = (JArray)jsonData["outcomes"];
            if (outcomes != null)
            {
                int outcomesCount = outcomes.Count;

                for (int i = 0; i < outcomesCount; i++)
                {
                    var outcomeInfo = new OutcomeInfo();
                    outcomeInfo.Outcome = (string)outcomes[i]["name"];
                    outcomeInfo.OutcomeColor = (string)outcomes[i]["color"];
                    this.Outcomes.Add(outcomeInfo);
                }

            }

        }
    }
}
