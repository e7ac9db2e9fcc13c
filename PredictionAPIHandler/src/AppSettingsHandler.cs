/*
 * Exposes application settings to callers, mostly as a thin layer over the settings service. Most
 * getters return the service's values directly. Most setters take a JSON body, deserialize it with
 * Newtonsoft.Json on a thread-pool task, and log any exception instead of throwing. Reset methods
 * either call the service directly or serialize a default and pass it through the matching setter.
 * Mapping option changes also raise a project-settings event for the active tab. A theme snapshot
 * request sends the undo/redo snapshot, then may re-raise an SPL change for every system group
 * array.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using PredictionAdapter;
using PredictionDTO.FEResponse;
using PredictionDTO.Settings;
using PredictionSystems;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    public class AppSettingsHandler : IAppSettingsHandler
    {
        private readonly IAppSettingsService _appSettingService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IUndoRedoHandler _undoRedoHandler;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly ISplPersistencyHandler _splPersistencyHandler;
        /// <summary>
        /// Both flags are read from the settings service on each access rather than cached here.
        /// </summary>
        public bool IsFileOpenMode => _appSettingService.IsFileOpenMode;

        public bool IsAppReloading => _appSettingService.IsAppReloading;

        /// <summary>
        /// Only stores the injected services; no setting is read until a member is called.
        /// </summary>
        public AppSettingsHandler(IAppSettingsService appSettingService,
            ISolrozoManager solrozoManager,
            IPredictionEvents predictionEvents,
            IUndoRedoHandler undoRedoHandler, IArraySystemsService arraySystemsService,
            ISplPersistencyHandler splPersistencyHandler)
        {
            _appSettingService = appSettingService;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;
            _undoRedoHandler = undoRedoHandler;
            _arraySystemsService = arraySystemsService;
            _splPersistencyHandler = splPersistencyHandler;
        }

        public UnitsDTO GetUnitSettings()
        {
            return _appSettingService.GetUnitSettings();
        }

        /// <summary>
        /// The reset runs on a thread-pool task, and the method returns at the first await. The
        /// caller cannot tell when the reset finished, and a failure only reaches the log.
        /// </summary>
        public async void ResetUnitSettings()
        {
            await Task.Run(() =>
            {
                try
                {
                    _appSettingService.ResetUnitSettings();
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        public async void SetUnitSettings(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // A body of "null" yields a null DTO, which is passed to the service as is;
                    // malformed JSON throws here and is logged below.
                    var unitsDto = JsonConvert.DeserializeObject<UnitsDTO>(body);
                    _appSettingService.SetUnitSettings(unitsDto);
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        public bool UnitConversionRequired()
        {
            return _appSettingService.UnitConversionRequired();
        }

        public MappingOptionsNew GetMappingOptions()
        {
            return _appSettingService.GetMappingOptions();
        }

        public async void SetMappingOptions(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    var mappingOptions = JsonConvert.DeserializeObject<MappingOptionsNew>(body);
                    // The body carries ComplexSumming as display text, and only an exact match of
                    // this string becomes true. Any other wording, including a different letter
                    // case, turns complex summation off. A body of "null" makes mappingOptions
                    // null, which throws here and is logged.
                    var mappingOptionsService = new MappingOptions
                    {
                        Shadowing = mappingOptions.Shadowing,
                        ComplexSumming =
                            mappingOptions.ComplexSumming == "Use complex summation for all frequencies",
                        GridResolution = mappingOptions.GridResolution
                    };
                    _appSettingService.SetMappingOptions(mappingOptionsService);
                    // Raised only after the options are stored, and tagged with the tab that is
                    // active at that moment.
                    var projectSettingsEventArgs = new ProjectSettingsEventArgs
                    {
                        PageType = _solrozoManager.ActiveTabInfo
                    };
                    _predictionEvents.FireProjectSettingsChangedEvent(this, projectSettingsEventArgs);
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }
        /// <summary>
        /// The defaults are shadowing on, complex summation for all frequencies and grid resolution
        /// 0.7. They go through JSON and SetMappingOptions, so the same text-to-bool conversion and
        /// project-settings event apply: the string maps to ComplexSumming = true. The call returns
        /// before the defaults are stored.
        /// </summary>
        public void ResetMappingOptions()
        {
            var mappingOptions = new MappingOptionsNew
            {
                Shadowing = true,
                ComplexSumming = "Use complex summation for all frequencies",
                GridResolution = 0.7
            };
            var mappingOptionsJson = JsonConvert.SerializeObject(mappingOptions);
            SetMappingOptions(mappingOptionsJson);
        }

        public bool GetProductTourSettings()
        {
            return _appSettingService.GetProductTourSettings();
        }

        /// <summary>
        /// A malformed body is caught and logged inside async void, and the exception is not
        /// returned to the caller.
        /// </summary>
        public async void SetProductTourSettings(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The body must be JSON convertible to bool, such as the text false produced
                    // by ResetProductTourSettings.
                    var productTourSetting = JsonConvert.DeserializeObject<bool>(body);
                    _appSettingService.SetProductTourSettings(productTourSetting);
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        public void ResetProductTourSettings()
        {
            // Serializes to the text false, which SetProductTourSettings parses back, so the reset
            // shares the setter's logging path. It returns before the value is stored.
            var productTourSettingJson = JsonConvert.SerializeObject(false);
            SetProductTourSettings(productTourSettingJson);
        }

        public async Task<string> GetTourPointsFile()
        {
            var filePath = string.Empty;
            // The service result is copied out through the captured variable. The empty string is
            // only the value before that assignment, and an exception from the service surfaces
            // when the returned task is awaited.
            await Task.Run(() =>
            {
                filePath = _appSettingService.GetTourPointsFile();
            });

            return filePath;
        }
        /// <summary>
        /// A synchronous pass-through; the key is not checked here.
        /// </summary>
        public void SetPropertySingleSection(string singleSectionKey, bool value)
        {
            _appSettingService.SetPropertySingleSection(singleSectionKey, value);
        }

        public Dictionary<string, bool> GetPropertySingleSection()
        {
            return _appSettingService.GetPropertySingleSection();
        }

        public string GetSelectedUnit()
        {
            return _appSettingService.GetSelectedUnit();
        }

        public bool GetPlaneOrientationSettings()
        {
            return _appSettingService.GetPlaneOrientationSettings();
        }

        public async void SetPlaneOrientationSettings(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The body is a JSON boolean; ResetPlaneOrientationSettings sends true.
                    var reverseDuct = JsonConvert.DeserializeObject<bool>(body);
                    _appSettingService.SetPlaneOrientationSettings(reverseDuct);
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        public void ResetPlaneOrientationSettings()
        {
            // The default is true, passed as JSON text through SetPlaneOrientationSettings.
            var ductingSetting = JsonConvert.SerializeObject(true);
            SetPlaneOrientationSettings(ductingSetting);
        }

        /// <summary>
        /// Two parts of the body are used differently: ThemeOptionSelected is stored through the
        /// settings service, while CurrentTheme is only echoed to the front end. The raw body is
        /// logged first, so it appears in the log even if deserialization then fails.
        /// </summary>
        public async void SetThemeSettings(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    PredictionLogger.Information("SetThemeSettings is called with the data {0}", body);
                    var themeQtDto = JsonConvert.DeserializeObject<ThemeQtDto>(body);
                    _appSettingService.SetDisplayTheme(themeQtDto.ThemeOptionSelected);

                    SendThemeToFE(themeQtDto.CurrentTheme);
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }
        /// <summary>
        /// Called on the worker thread after the selected option is stored. The message carries the
        /// topic prediction.geometry.themechanged with a SUCCESS status.
        /// </summary>
        private void SendThemeToFE(Theme theme)
        {
            // Send theme back to FE to update the view.
            _solrozoManager.SendMessageAsync(
                new ThemeResponseDto(theme, "prediction.geometry.themechanged", "SUCCESS", ""));
        }

        public async void GetThemeSnapshot()
        {
            await Task.Run(() =>
            {
                try
                {
                    // Runs before HandleSpl, so the SPL flag reset and any SPL event follow the
                    // snapshot.
                    _undoRedoHandler.SendCurrentSnapshot();

                    // SPL data needs to be restored after loading different themes
                    HandleSpl();
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        /// <summary>
        /// Persistent SPL flags are reset to default in every case. The SPL changed event is raised
        /// only when ActiveTabInfo is "2" and the acoustic mode is "3D"; for example, tab "2" in a
        /// non-3D mode just resets the flags and returns. The event covers all system group array
        /// ids, with Line as the 2D data kind.
        /// </summary>
        private void HandleSpl()
        {
            _splPersistencyHandler.SetAllSplPersistentFlagsToDefault();

            if (_solrozoManager.ActiveTabInfo != "2" || AcousticStateSettings.ActiveMode != "3D")
            {
                return;
            }

            var systemGroupArrayIds = _arraySystemsService.GetAllSystemGroupArrayIds();

            var splEventArgs = new SPLEventArgs
            {
                SystemGroupArrayIds = systemGroupArrayIds,
                Acoustic2DData = Acoustic2DData.Line
            };

            _predictionEvents.FireSPLChangedEvent(this, splEventArgs);
        }
        /// <summary>
        /// Forwards the registration flag to the manager; nothing is stored here.
        /// </summary>
        public void IsFESignalRRegistered(bool value)
        {
            _solrozoManager.IsFESignalRRegistered(value);
        }

        /// <summary>
        /// Returns at the first await, so the toggle completes after this call has returned.
        /// </summary>
        public async void DevModeToggle()
        {
            await Task.Run(() =>
            {
                _solrozoManager.DevModeToggle();
            });
        }

        public bool GetShowZBottomForArrays()
        {
            return _appSettingService.GetShowZBottomForArrays();
        }

        public async void SetShowZBottomForArrays(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Expects a JSON boolean; ResetUseZBottomSettings skips this parsing and
                    // writes false directly.
                    var showZBottomForArrays = JsonConvert.DeserializeObject<bool>(body);
                    _appSettingService.SetShowZBottomForArrays(showZBottomForArrays);
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        /// <summary>
        /// Writes false straight to the service instead of going through SetShowZBottomForArrays,
        /// so no JSON step or logging wrapper is involved.
        /// </summary>
        public async void ResetUseZBottomSettings()
        {
            await Task.Run(() =>
            {
                _appSettingService.SetShowZBottomForArrays(false);
            });
        }

        public bool GetShowProjectNameInTitle()
        {
            return _appSettingService.GetShowProjectNameInTitle();
        }

        public async void SetShowProjectNameInTitle(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The body is parsed as a JSON boolean before it is stored; a parse failure is
                    // logged and nothing is stored.
                    var showProjectNameInTitle = JsonConvert.DeserializeObject<bool>(body);
                    _appSettingService.SetShowProjectNameInTitle(showProjectNameInTitle);
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        public bool GetBypassDashboardOnStartup()
        {
            return _appSettingService.GetBypassDashboardOnStartup();
        }

        public async void SetBypassDashboardOnStartup(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The body is parsed as a JSON boolean; ResetBypassDashboardOnStartup bypasses
                    // this and stores false directly.
                    var bypassDashboardOnStartup = JsonConvert.DeserializeObject<bool>(body);
                    _appSettingService.SetBypassDashboardOnStartup(bypassDashboardOnStartup);
                }
                catch (Exception e)
                {
                    PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                }
            });
        }

        public async void ResetBypassDashboardOnStartup()
        {
            await Task.Run(() =>
            {
                _appSettingService.SetBypassDashboardOnStartup(false);
            });
        }
    }
}
