/*
 * Extends the capture result with interpretations that exist only as JSON text. InterpretationJson
 * is the stored, Secure-marked column, and Interpretations is an ignored view over it that
 * deserializes on every get and serializes on every set. The class also implements IBaseResult
 * again, explicitly, with each member forwarding to the base class property.
 */
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework.BaseContracts;
using SQLite;
using SOLTENOR.Plugin.Messenger;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    /// <summary>
    /// Base class containing objects collated during the interpretation process
    /// </summary>
    public class LateralFlowTestInterpretedResult : LateralFlowTestResult, ILateralFlowTestInterpretedResult
    {
        #region ILateralFlowTestInterpretedResult implementation

        /// <summary>
        /// The single stored source for Interpretations; assigning it directly replaces every
        /// interpretation.
        /// </summary>
        [Secure(nameof(InterpretationJson))]
        public string InterpretationJson {get;set;}

        [Ignore]
        public ObservableCollection<LateralFlowInterpretation> Interpretations {

            get {

                // With no JSON yet, callers get a new empty collection instead of null; that empty
                // collection is not written back.
                if (InterpretationJson == null)
                    return new ObservableCollection<LateralFlowInterpretation>();

                // Each get returns a new collection, so adding or editing items on it does not
                // change InterpretationJson; assign the whole collection back through the setter
                // to keep the changes.
                var interpretations = JsonConvert.DeserializeObject<ObservableCollection<LateralFlowInterpretation>>(InterpretationJson);

                return interpretations;
            }

            // Setting null stores the JSON text null, which the getter turns back into null rather
            // than into an empty collection.
            set {

                var json = JsonConvert.SerializeObject(value);
                InterpretationJson = json;
            }

        }

        #endregion

        #region IBaseResult implementation

        /// <summary>
        /// Each explicit IBaseResult member forwards to the BaseResult property, so reads and
        /// writes through the interface and through the class reach the same value.
        /// </summary>
        string IBaseResult.Id {
            get => base.Id; set => base.Id = value;
        }
        string IBaseResult.BatchName {
            get => base.BatchName; set => base.BatchName = value;
        }
        string IBaseResult.BatchID {
            get => base.BatchID; set => base.BatchID = value;
        }
        DateTime IBaseResult.Timestamp {
            get => base.Timestamp; set => base.Timestamp = value;
        }
        bool IBaseResult.IsPending {
            get => base.IsPending; set => base.IsPending = value;
        }
        List<string> IBaseResult.Barcode {
            get => base.Barcode; set => base.Barcode = value;
        }
        string IBaseResult.Operator {
            get => base.Operator; set => base.Operator = value;
        }
        string IBaseResult.StringLocation {
            get => base.StringLocation; set => base.StringLocation = value;
        }

        #endregion

    }
}
