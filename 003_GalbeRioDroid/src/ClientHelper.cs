/*
 * Decides whether a newer app version exists by fetching the latest version string from
 * ApplicationVersionService, stripping double quotes, parsing it as a Version and comparing it
 * with MainActivity.CurrentActivity.CurrentAppVersion. Any failure while fetching or parsing ends
 * in false, so callers see "no update" rather than an exception.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.Provider;
using Plugin.CurrentActivity;
using GalbeRio.Client;

namespace GalbeRio.Droid
{
    public class ClientHelper
    {
        ApplicationVersionService _client;

        public ClientHelper()
        {
            _client = new ApplicationVersionService();
        }

        public async Task<bool> HasVersionUpdate()
        {

            try
            {
                // A failed fetch returns an empty string, which the Version constructor rejects;
                // that exception lands in the catch below and gives false.
                Version serverVersion = new Version((await GetLatestApplicationVersion()).Replace("\"", ""));
                return serverVersion.CompareTo(MainActivity.CurrentActivity.CurrentAppVersion) > 0;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Get Latest server version from application version api
        /// </summary>
        /// <returns>Latest application version</returns>
        private async Task<string> GetLatestApplicationVersion()
        {
            try
            {
                return await _client.GetLatestApplicationVersion();
            } catch(System.Exception e)
            {
                return "";
            }
           
        }
    }
}
