/*
 * Serves help requests: it returns the app version from the information service, opens the Credits
 * and Release Notes PDFs from the help folder, and opens the support web page in the default
 * browser.
 */
using Infrastructure.Interfaces;
using PredictionAPIHandler.Interfaces;
using PredictionDTO.FEResponse;
using System;
using System.IO;
using System.Threading.Tasks;
using Utilities;

namespace PredictionAPIHandler.Handlers
{
    public class AppInformationHandler : IAppInformationHandler
    {
        private readonly IAppInformationService _appInformationService;

        public AppInformationHandler(IAppInformationService appInformationService)
        {
            _appInformationService = appInformationService;
        }

        public string GetVersion()
        {
            return _appInformationService.GetVersion();
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it or observe its result. The file is
        /// opened on a thread-pool task, and any exception, such as a missing file, is logged
        /// inside the task instead of reaching the caller.
        /// </summary>
        public async void CreditsRequest()
        {
            await Task.Run(() =>
            {
                try
                {
                    var creditsFilePath = Path.Combine(FilePathHelper.GetHelpFilePath(), "Credits.pdf");
                    ProcessHelper.OpenFileWitDefaultViewer(creditsFilePath);
                }
                catch (Exception exception)
                {
                    PredictionLogger.Error(exception, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Same pattern as CreditsRequest, for the release notes PDF in the same help folder.
        /// </summary>
        public async void ReleaseNotesRequest()
        {
            await Task.Run(() =>
            {
                try
                {
                    var creditsFilePath = Path.Combine(FilePathHelper.GetHelpFilePath(), "Release Notes.pdf");
                    ProcessHelper.OpenFileWitDefaultViewer(creditsFilePath);
                }
                catch (Exception exception)
                {
                    PredictionLogger.Error(exception, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Same pattern, but it opens a fixed support web address in the default browser rather
        /// than a file.
        /// </summary>
        public async void ContactDRADETIARequest()
        {
            await Task.Run(() =>
            {
                try
                {
                    var creditsFilePath = "https://www.vendor.example/support";
                    ProcessHelper.OpenUrlWithDefaultBrowser(creditsFilePath);
                }
                catch (Exception exception)
                {
                    PredictionLogger.Error(exception, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }
    }
}
