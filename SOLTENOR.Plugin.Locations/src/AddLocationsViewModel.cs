/*
 * Backs a form for entering a location's name, description and reference, then posting it to a
 * configured server endpoint and storing the location the server returns. The save command checks
 * the three bound fields, builds a BaseLocation and calls SaveLocation. SaveLocation reads the
 * base URL and endpoint from the resource proxy, posts through remote storage and writes the first
 * returned location to the local repository. A failed save offers a retry that reruns the whole
 * command, while a successful save or a cancel closes the view model. ShowAddLocation is the entry
 * point that navigates to a new instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.Locations
{
    public class AddLocationsViewModel : MvxViewModel, IAddLocations
    {
        private readonly ILanguageProvider _langProvider;
        private readonly IResourceProxy _resourceProxy;

        /// <summary>
        /// Both services are resolved once here, and every placeholder and alert text lookup goes
        /// through _langProvider after that.
        /// </summary>
        public AddLocationsViewModel()
        {
            _langProvider = Soltenor.ResolveFirst<ILanguageProvider>();
            _resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
        }

        /// <summary>
        /// Each read builds a new command that wraps SaveCommandAction.
        /// </summary>
        public MvxAsyncCommand SaveCommand
        {
            get
            {
                return new MvxAsyncCommand(SaveCommandAction);
            }
        }

        

        private async Task SaveCommandAction()
        {
            // Rejects the entry when any field is null, empty or only whitespace, or when the name
            // is longer than 50 characters. For example, a 51-character name fails and a
            // 50-character name passes. Description and reference have no length limit here.
            if (string.IsNullOrWhiteSpace(LocationName)
                || LocationName.Length>50
                || string.IsNullOrWhiteSpace(LocationDescription)
                || string.IsNullOrWhiteSpace(LocationReference))
            {
                var title = _langProvider.GetText("ERROR_LOCATION_ENTRY_TITLE");
                var message = _langProvider.GetText("ERROR_LOCATION_ENTRY_MESSAGE");
                var confirm = _langProvider.GetText("ERROR_LOCATION_ENTRY_CONFIRM");

                await Application.Current.MainPage.DisplayAlert(title, message, confirm);
                return;
            }

            // The reference text is stored as SerialNumber, and no other BaseLocation fields are
            // set before upload.
            var location = new BaseLocation()
            {
                Name = LocationName,
                SerialNumber = LocationReference,
                Description = LocationDescription
            };

            if (!await SaveLocation(location))
            {
                var title = _langProvider.GetText("ERROR_LOCATION_UPLOAD_FAILED_ALERT_TITLE");
                var message = _langProvider.GetText("ERROR_LOCATION_UPLOAD_FAILED_ALERT_MESSAGE");
                var cancel = _langProvider.GetText("ERROR_LOCATION_UPLOAD_FAILED_ALERT_CANCEL");
                var retry = _langProvider.GetText("ERROR_LOCATION_UPLOAD_FAILED_ALERT_RETRY");
                // With two buttons, DisplayAlert returns true for the accept button, which is the
                // retry text here, and false for cancel.
                var retryChosen = await Application.Current.MainPage.DisplayAlert(title, message, retry, cancel);

                if (retryChosen)
                {
                    // The retry reruns the full command, so the fields are checked again and the
                    // user can go through failures until they cancel. The view stays open after a
                    // cancel.
                    await SaveCommandAction();
                }
            }
            else
            {
                // Closing only on success keeps the entered values in place for another attempt.
                Close(this);
            }
            
        }

        /// <summary>
        /// Placeholder text is fetched from the language provider on every read rather than stored.
        /// </summary>
        public string LocationNamePlaceholder
        {
            get { return _langProvider.GetText("LOCATION_NAME_PLACEHOLDER"); }
        }

        public string LocationDescriptionPlaceholder
        {
            get { return _langProvider.GetText("LOCATION_DESCRIPTION_PLACEHOLDER"); }
        }

        public string LocationReferencePlaceholder {
            get { return _langProvider.GetText("LOCATION_REFERENCE_PLACEHOLDER"); }
        }

        private string _locationName;
        private string _locationdescription;
        private string _locationreference;

        /// <summary>
        /// Each setter raises PropertyChanged every time, even when the value has not changed.
        /// </summary>
        public string LocationName
        {
            get {
                return _locationName;
            }
            set
            {
                _locationName = value;
                RaisePropertyChanged(() => LocationName);
            }
        }

        public string LocationDescription
        {
            get { return _locationdescription; }
            set
            {
                _locationdescription = value;
                RaisePropertyChanged(() => LocationDescription);
            }
        }

        public string LocationReference
        {
            get { return _locationreference; }
            set
            {
                _locationreference = value;
                RaisePropertyChanged(() => LocationReference);
            }
        }

        public Command CancelCommand
        {
            get
            {
                return new Command(CancelCommandAction);
            }
        }

        private void CancelCommandAction()
        {
            Close(this);
        }

        /// <summary>
        /// Never throws to its caller. A missing endpoint is logged and returns false, and any
        /// exception from the upload, parsing or local save is logged and also returns false.
        /// </summary>
        public async Task<Boolean> SaveLocation(BaseLocation loc)
        {
            // The URL is the plain joining of base and endpoint, so any separating slash has to be
            // part of one of the two resources.
            var service = _resourceProxy.GetResource<string>("API-Base", string.Empty);
            var endpoint = _resourceProxy.GetResource<string>("Location-Endpoint", string.Empty);
            if (endpoint.Equals(string.Empty))
            {
                Soltenor.Resolve<ILoggerService>().Print("AddLocation - Task Skipped. No endpoint defined.");
                return false;
            }
            var url = service + endpoint;
            try
            {
                // Save the JSON from the server directly into the local database
                var response = await (Soltenor.ResolveFirst<IRemoteStorage>().CreateWithResponse<BaseLocation>(loc, url));
                // Wrapping the reply under "locations" lets the list model parse it: an array
                // reply [{...}] becomes {"locations":[{...}]}. A reply that is not a JSON array
                // fails to deserialize into the list and ends in the catch.
                response = "{\"locations\":" + response + "}";
                var locationModel = JsonConvert.DeserializeObject<LocationJsonModel>(response);
                var repo = Soltenor.ResolveFirst<IGenericLocalStorage<BaseLocation>>();
                // Only the first returned location is saved. An empty array saves nothing and
                // still returns true.
                var location = locationModel.Locations.FirstOrDefault();

                if (location != null)
                {
                    await repo.SaveAsync(location);
                }
                return true;

            }
            catch (Exception ex)
            {
                Soltenor.Resolve<ILoggerService>().Print($"AddLocation - Task Error : {ex}");

                return false;
            }
        }

        /// <summary>
        /// Navigation goes through MvvmCross, which shows a fresh AddLocationsViewModel rather than
        /// this instance.
        /// </summary>
        public void ShowAddLocation()
        {
            this.ShowViewModel<AddLocationsViewModel>();
        }
    }
}
