/*
 * Converts BaseResult models to DTOs through the supplied converter, wraps them in a
 * BaseResultPackage whose results list holds them, and hands the package to a new RemoteStorage
 * for creating, updating or deleting on the server. Each method builds its own storage and
 * package, so calls share no state and need no particular order. The upload-with-response variants
 * also work out the target URL from resource settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Newtonsoft.Json;

namespace SOLTENOR.Plugin.RemoteStorage
{
    public class Synchronisation<T, D, C> : ISynchronisation<T, D, C>
        where T : BaseResult
        where D : ILateralFlowTestDTO
        where C : IDTOConverter<T, D>

    {
        public Synchronisation()
        {
            
        }
        
        /// <summary>
        /// Sends a one-item package and returns whatever success flag the storage create call
        /// reports.
        /// </summary>
        public async Task<bool> Upload(T testResult, D dto, C converter)
        {
            IRemoteStorage storage = new RemoteStorage();
            BaseResultPackage<D> includeFormat = new BaseResultPackage<D>();
            includeFormat.results = new List<D>();

            D output = converter.ToDTO(testResult);
            includeFormat.results.Add(output);
            bool success = await storage.Create<BaseResultPackage<D>>(includeFormat);
            return success;
        }

        /// <summary>
        /// Returns the server's raw response text instead of a flag.
        /// </summary>
        public async Task<string> UploadWithResponse(T testResult, D dto, C converter)
        {
            IRemoteStorage storage = new RemoteStorage();
            BaseResultPackage<D> includeFormat = new BaseResultPackage<D>();
            includeFormat.results = new List<D>();

            D output = converter.ToDTO(testResult);
            includeFormat.results.Add(output);

            // The URL is the base and the endpoint joined with no separator added, so one of them
            // must supply the slash between them.
            string API_Url = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("API-Base", "ERROR");
            string Result_Endpoint_Url = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("Results-Endpoint", "ERROR");

            string response = await storage.CreateWithResponse<BaseResultPackage<D>>(includeFormat, API_Url + Result_Endpoint_Url);
            return response;
        }

        /// <summary>
        /// Packs every converted result into one package, in input order, so the whole list goes in
        /// a single create call; an empty list sends a package with no results.
        /// </summary>
        public async Task<bool> UploadList(List<T> testResults, D dto, C converter)
        {
            IRemoteStorage storage = new RemoteStorage();
            BaseResultPackage<D> includeFormat = new BaseResultPackage<D>();
            includeFormat.results = new List<D>();
            foreach(T testResult in testResults){
                D output = converter.ToDTO(testResult);
                includeFormat.results.Add(output);
            }
            

            bool success = await storage.Create<BaseResultPackage<D>>(includeFormat);
            return success;
        }

        /// <summary>
        /// Used by SingleUploadTask, which treats a response that deserializes to default(B) as a
        /// failed upload.
        /// </summary>
        public async Task<B> UploadWithResponse<B>(T testResult, D dto, C converter)
        {
            IRemoteStorage storage = new RemoteStorage();
            BaseResultPackage<D> includeFormat = new BaseResultPackage<D>();
            includeFormat.results = new List<D>();

            D output = converter.ToDTO(testResult);
            includeFormat.results.Add(output);

            //check override first!
            string uploadOverride = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("Single-Result-Upload-Override", string.Empty);

            string API_Url = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("API-Base", "https://results-demo.example/");
            string Result_Endpoint_Url = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("Results-Endpoint", "Result/New/");

            string fullUrl = API_Url + Result_Endpoint_Url;
            // Any non-empty override replaces the whole URL, base and endpoint included.
            if (uploadOverride != string.Empty)
            { //single upload task override
                fullUrl = uploadOverride;
            }           

            string response = await storage.CreateWithResponse<BaseResultPackage<D>>(includeFormat, fullUrl);
            // The raw response text is parsed as JSON into B with Json.NET.
            B objResponse = JsonConvert.DeserializeObject<B>(response);
            return objResponse;
        }

        /// <summary>
        /// Builds the same one-item package as Upload and sends it through the storage update call.
        /// </summary>
        public async Task<bool> Update(T testResult, D dto, C converter)
        {
            IRemoteStorage storage = new RemoteStorage();
            BaseResultPackage<D> includeFormat = new BaseResultPackage<D>();
            includeFormat.results = new List<D>();

            D output = converter.ToDTO(testResult);
            includeFormat.results.Add(output);

            bool success = await storage.Update<BaseResultPackage<D>>(includeFormat);
            return success;
        }

        /// <summary>
        /// Builds the same one-item package, sends it through the storage delete call and returns
        /// its success flag.
        /// </summary>
        public async Task<bool> Delete(T testResult, D dto, C converter)
        {
            IRemoteStorage storage = new RemoteStorage();
            BaseResultPackage<D> includeFormat = new BaseResultPackage<D>();
            includeFormat.results = new List<D>();

            D output = converter.ToDTO(testResult);
            includeFormat.results.Add(output);

            bool success = await storage.Delete<BaseResultPackage<D>>(includeFormat);
            return success;
        }
    }
}
