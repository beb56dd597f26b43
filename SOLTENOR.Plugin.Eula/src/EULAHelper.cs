/*
 * Decides whether the EULA screen must be shown, and records acceptance in the key store under one
 * key. ShowEula starts the flow. When online it hands off to Download on a background task, which
 * fetches the latest EULA through DownloadLatestEula and compares its ValidFrom with the stored
 * acceptance. When offline it shows the screen only if nothing was ever accepted. EulaModel holds
 * the last downloaded EULA and is read by other view models through IEula. AcceptEula writes its
 * ValidFrom back, so later comparisons skip a version that was already accepted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.Eula
{
	public class EulaHelper : SOLTENORPluginViewModel, IEula
	{
		#region fields

		IResourceProxy _resources;
		IKeyStore _keystore;
		IAPITools _apiTools;
		IRemoteStorage _remoteStorage;
		ILoggerService _logger;

		// Key to store in the Keystore that will dictate the last accepted eula
		private const string LastAcceptedEulaKey = "lastAcceptedEula";

		#endregion fields

		#region properties

		public BaseEula EulaModel { get; set; }
		/// <summary>
		/// Each service is resolved on first use and cached in its field, so the helper needs no
		/// constructor setup.
		/// </summary>
		private IResourceProxy Resources => this._resources ?? (this._resources = Soltenor.ResolveFirst<IResourceProxy>());
		private IKeyStore KeyStore => this._keystore ?? (this._keystore = Soltenor.ResolveFirst<IKeyStore>());
		private IAPITools APITools => this._apiTools ?? (this._apiTools = Soltenor.ResolveFirst<IAPITools>());
		private IRemoteStorage RemoteStorage => this._remoteStorage ?? (this._remoteStorage = Soltenor.ResolveFirst<IRemoteStorage>());
		private ILoggerService Logger => this._logger ?? (this._logger = Soltenor.Resolve<ILoggerService>());

		#endregion properties

		public void ShowEula(bool _acceptable)
		{
			// Read before branching but used only offline; the online path reads the key again
			// inside Download.
			var result = KeyStore.GetAlternativeBehaviour(LastAcceptedEulaKey);

			// Task.Run returns at once, so ShowEula finishes before the download does, and any
			// screen that Download shows appears later.
			if (APITools.IsConnected)
				Task.Run(() => Download(_acceptable));
			else
			{
				if (string.IsNullOrEmpty(result))
					this.ShowViewModel<EulaViewModel>(new { acceptable = _acceptable });
			}
		}

		public void AcceptEula()
		{
			// The stored value is the ValidFrom of the model in memory; offline, with none
			// downloaded, the time of acceptance.
			KeyStore.SetAlternativeBehaviour(LastAcceptedEulaKey, EulaModel?.ValidFrom ?? DateTime.UtcNow.ToString());
		}

		public void ShowStaticEula()
		{
			this.ShowViewModel<StaticEulaViewModel>();
		}

		/// <summary>
		/// Show the EULA register from internet
		/// </summary>
		/// <returns></returns>
		public async Task Download(bool _acceptable)
		{
			var lastAcceptedEula = KeyStore.GetAlternativeBehaviour(LastAcceptedEulaKey);

			// if the EULA model fails to download, just show it
			bool downloadSucceeded = await DownloadLatestEula();		

			// The screen is shown when the download fails or nothing is stored. Otherwise it is
			// shown when the downloaded ValidFrom is later than the stored value (for example, an
			// acceptance one day before ValidFrom gives CompareTo > 0), or whenever _acceptable is
			// false.
			if (!downloadSucceeded || string.IsNullOrEmpty(lastAcceptedEula))
			{
				this.ShowViewModel<EulaViewModel>(new { acceptable = _acceptable });
			}
			else if (DateTime.Parse(EulaModel.ValidFrom).CompareTo(DateTime.Parse(lastAcceptedEula)) > 0 
			         || !_acceptable)
			{
				this.ShowViewModel<EulaViewModel>(new { acceptable = _acceptable });
			}				
		}

		/// <summary>
		/// Gets the latest EULA from the endpoint specified by the resource file
		/// </summary>
		/// <returns>True if the download succeeds</returns>
		public async Task<bool> DownloadLatestEula()
		{
			var baseUri = Resources.GetResource("API-Base", string.Empty);
			var endpoint = Resources.GetResource("Eula-Endpoint", string.Empty);

			if (endpoint.Equals(String.Empty))
			{
				Logger.Print(this.GetType() + " - Task Skipped. No endpoint defined.");
				return false;
			}

			// Plain concatenation, so API-Base must end where the endpoint begins; a base of
			// "api/" and an endpoint of "eula" give "api/eula".
			var fullUri = baseUri + endpoint;
			var lastAcceptedEula = KeyStore.GetAlternativeBehaviour(LastAcceptedEulaKey);
			KeyValuePair<string, string> kvp = new KeyValuePair<string, string>("last_Accepted", lastAcceptedEula);

			try
			{
				string json;

				// The last_Accepted pair is sent only when an acceptance is stored; otherwise the
				// bare URI is read.
				if (String.IsNullOrEmpty(lastAcceptedEula))
				{
					json = await RemoteStorage.ReadString(fullUri);
				}
				else
				{
					json = await RemoteStorage.ReadString(fullUri, kvp);
				}
				JsonSerializerSettings jsonSettings = new JsonSerializerSettings();

				EulaDTO es = new EulaDTO();
				es = JsonConvert.DeserializeObject<EulaDTO>(json, jsonSettings);
				EulaModel = new EulaDTOConverter().FromDTO(es);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
