/*
 * Manages venue project files: it lists recent projects, opens a .vsyn file into the in-memory
 * stores, upgrades data saved by older file versions, and writes the current state back out as an
 * encrypted container. Opening takes two steps. OpenProjectTransaction reads the file and runs the
 * version-gated upgrade steps on the loaded model, then InitiateAcoustics pushes that model into
 * the loudspeaker, SPL, mechanics and array-loader stores. ClearTransaction resets those stores
 * and the off-axis map that the two steps share, so it has to run between opens. SaveProject
 * collects the data back from the stores, serialises and encrypts it, writes it under a lock, and
 * records the file with a scaled thumbnail in the user projects list.
 */
using GCFSPL.Interfaces;
using Infrastructure;
using Infrastructure.Interfaces;
using ImageMagick;
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.Interfaces;
using PredictionDTO.Mechanics;
using PredictionDTO.Projects;
using PredictionDTO.QRCode;
using PredictionDTO.Settings;
using PredictionDTO.SpecialObject;
using PredictionDTO.Ucf;
using PredictionDTO.Venue;
using PredictionPDFExport.Models;
using PredictionQRCode;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSystems.Models;
using PredictionVersionManager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisDataAccess.Interfaces.AppData;
using VenueSynthesisDataAccess.Interfaces.Venue;
using VenueSynthesisService.Interfaces;
using ArrayInputs = PredictionDTO.Mechanics.ArrayInputs;
using ProgressEventArgs = Infrastructure.ProgressEventArgs;

namespace VenueSynthesisService.General
{
    public class ProjectsService : IProjectsService
    {
        readonly IUserProjectsAccess _userprojects;
        private readonly IVenueService _venueService;
        private readonly IProjectSettingsDataAccess _projectSettingsData;
        private readonly IArrayLoaderDataAccess _arrayLoaderDataAccess;
        private readonly IDelaySpreadDataAccess _delaySpreadDataAccess;
        private readonly IDirectSPLDataAccess _directSPLDataAccess;
        private readonly IMeldavelMappingDataAccess _meldavelMappingDataAccess;
        private readonly IProbesDataAccess _probesDataAccess;
        private readonly IAutoSplayDataAccess _autoSplayDataAccess;
        private readonly IMechanicsService _mechanicsService;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
        private readonly ISplodDataAccess _splodDataAccess;
        private readonly IVSVenueDataAccess _vsDataAccess;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private readonly IUndoRedoService _undoRedoService;
        private readonly ITagsService _tagService;
        private readonly ISPLService _splService;
        private readonly INewArrayLoaderService _newArrayLoaderService;
        private readonly IOperationsService _operationsService;
        private readonly IAcousticOperationsService _acousticOperationsService;
        private readonly IGCFSnapshots _gcfSnapshots;
        private readonly IAcoustics2DDataService _spl2DLocalRepo;
        private readonly ISPLRouter _splRouter;
        private readonly ISplPersistencyHandler _splPersistencyHandler;
        private readonly IHeadroomService _headroomService;
        private readonly IAcoustics2DCommonSettingsDataAccess _acoustic2dCommonSettings;
        private readonly INewArrayLoaderCommonService _newArrayLoaderCommonService;
        private readonly IExportService _exportService;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IAssetIdService _assetIdService;
        private readonly ICoverageService _coverageService;
        private readonly IQRCodeService _qrCodeService;

        private const string SEATING = "Seating";
        /// <summary>
        /// Written into the Creator field of the file-picker metadata in every saved container.
        /// </summary>
        private const string CREATOR = "Venue Synthesis";
        /// <summary>
        /// Stored as the container's FileType next to ContainerVersion 1 when SaveProject writes a
        /// file.
        /// </summary>
        private const string FILETYPE = "TalvitraProContainerFileFormat";
        /// <summary>
        /// Day-month-year with a 24-hour clock. SaveProject uses it to format the created and
        /// modified timestamps in the container's file-picker metadata.
        /// </summary>
        private const string FILESAVEDATEFORMAT = "dd-MM-yyyy HH:mm:ss";
        /// <summary>
        /// Guards the write phase of SaveProject. It is taken with Monitor.TryEnter and a
        /// one-second timeout, so a save that overlaps another one fails instead of waiting without
        /// limit.
        /// </summary>
        private object _lockFileSave = new object();

        /// <summary>
        /// Maps a generated loudspeaker id to its off-axis V angle.
        /// UpdateOffAxisVAngleForOldProjects fills it during OpenProjectTransaction for files older
        /// than 4.6.0.0. HandleBackwardComaptibilityWithAceArraysDto reads it later during
        /// InitiateAcoustics, so both calls must use the same instance. ClearTransaction empties
        /// it, because the Add call used to fill it throws on an id that is already present.
        /// </summary>
        private Dictionary<string, double> _offAxisVAngleByArrayIds = new Dictionary<string, double>();

        #region Constructor

        /// <summary>
        /// Only stores the injected collaborators. No data is loaded here; project data reaches the
        /// stores through OpenProjectTransaction and InitiateAcoustics.
        /// </summary>
        public ProjectsService(IUserProjectsAccess userProjects, IArrayLoaderDataAccess arrayLoaderDataAccess,
                                IDirectSPLDataAccess directSPLSettings,
                                IDelaySpreadDataAccess delaySpreadSettings,
                                IMeldavelMappingDataAccess meldavelMappingDataAccess,
                                IProbesDataAccess probesData, IAutoSplayDataAccess autoSplayData,
                                IMechanicsService mechanicsService, IArraySystemsService arraySystemsService,
                                IMechanicalConfigurationService mechanicalConfigurationService,
                                ISPLvsDistanceService splvsDistanceService, ISplodDataAccess splodDataAccess, IUndoRedoService undoRedoService,
                                INewArrayLoaderService newArrayLoaderService, IVenueService venueService, IVSVenueDataAccess vsDataccess,
                                ISPLService splService, IOperationsService operationsService,
                                IAcousticOperationsService acousticOperationsService,
                                IGCFSnapshots gcfSnapshots,
                                ILoudspeakersDataAccess acousticsDataAccess,
                                IAcoustics2DDataService spl2DLocalRepo,
                                ISPLRouter splRouter,
                                ISplPersistencyHandler splPersistencyHandler,
                                IHeadroomService headroomService,
                                IAcoustics2DCommonSettingsDataAccess acoustic2dCommonSettings,
                                INewArrayLoaderCommonService newArrayLoaderCommonService,
                                IExportService exportService,
                                ITagsService tagService,
                                IProjectSettingsDataAccess projectSettingsData,
                                IPredictionAccousticsAPIs predictionAccousticsAPIs,
                                IPredictionEvents predictionEvents,
                                IAssetIdService assetIdService,
                                ICoverageService coverageService,
                                IQRCodeService qrCodeService)
        {
            _vsDataAccess = vsDataccess;
            _loudspeakersDataAccess = acousticsDataAccess;
            _userprojects = userProjects;
            _arrayLoaderDataAccess = arrayLoaderDataAccess;
            _directSPLDataAccess = directSPLSettings;
            _delaySpreadDataAccess = delaySpreadSettings;
            _meldavelMappingDataAccess = meldavelMappingDataAccess;
            _probesDataAccess = probesData;
            _autoSplayDataAccess = autoSplayData;
            _mechanicsService = mechanicsService;
            _arraySystemsService = arraySystemsService;
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _splodDataAccess = splodDataAccess;
            _venueService = venueService;
            _undoRedoService = undoRedoService;
            _newArrayLoaderService = newArrayLoaderService;
            _splService = splService;
            _operationsService = operationsService;
            _acousticOperationsService = acousticOperationsService;
            _gcfSnapshots = gcfSnapshots;
            _spl2DLocalRepo = spl2DLocalRepo;
            _splRouter = splRouter;
            _splPersistencyHandler = splPersistencyHandler;
            _headroomService = headroomService;
            _acoustic2dCommonSettings = acoustic2dCommonSettings;
            _newArrayLoaderCommonService = newArrayLoaderCommonService;
            _exportService = exportService;
            _tagService = tagService;
            _projectSettingsData = projectSettingsData;
            _predictionAcousticsAPIs = predictionAccousticsAPIs;
            _predictionEvents = predictionEvents;
            _assetIdService = assetIdService;
            _coverageService = coverageService;
            _qrCodeService = qrCodeService;
        }
        #endregion

        #region Public APIs
        /// <summary>
        /// A null count returns every project, while the default count of 0 goes through Take(0)
        /// and returns an empty list. For example, count 5 returns the first five projects after
        /// sorting. When isDashBoard is false, sortBy and orderBy stay null, so the list is sorted
        /// by accessed date in descending order. If anything throws, RecentProjects is null but a
        /// DTO is still returned.
        /// </summary>
        public ProjectsCollectionDTO GetProjects(int? count = 0, bool isDashBoard = true)
        {
            List<IProjects> projects = null;
            string sortBy = null;
            string orderBy = null;

            try
            {
                // Building the list also removes from the user projects store any entry whose file
                // no longer exists on disk.
                var allProjects = GetAllProjects();

                if (isDashBoard)
                {
                    // The dashboard uses the sort field and direction stored in the user projects
                    // settings; other callers get the default ordering.
                    sortBy = _userprojects.GetProjectsSortBy();
                    orderBy = _userprojects.GetProjectsOrderBy();
                }

                var sortedProjects = SortProjects(allProjects, sortBy, orderBy);

                if (count != null)
                {
                    // count is int? here; Convert.ToInt32 unboxes it into the Take argument. A
                    // negative count gives an empty list, just like 0.
                    projects = sortedProjects.Take(Convert.ToInt32(count)).ToList();
                }
                else
                {
                    projects = sortedProjects;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; the caller sees a DTO with null
                // RecentProjects.
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            var projectsDto = new ProjectsCollectionDTO
            {
                RecentProjects = projects,
                SortBy = sortBy,
                OrderBy = orderBy
            };

            return projectsDto;
        }

        /// <summary>
        /// Only the exact lowercase string "asc" gives ascending order. Null, "ASC" or any other
        /// value falls through to descending.
        /// </summary>
        private List<IProjects> SortProjects(List<IProjects> allProjects, string sortBy, string orderBy)
        {
            List<IProjects> sortedProjects;
            if (orderBy == "asc")
            {
                sortedProjects = GetProjectsByAscendingOrder(allProjects, sortBy);
            }
            else
            {
                sortedProjects = GetProjectsByDescendingOrder(allProjects, sortBy);
            }

            return sortedProjects;
        }

        /// <summary>
        /// Sorts on the "venueName" or "size" keys. Any other sortBy, including null, sorts by
        /// AccessedDate. LINQ OrderBy is stable, so projects with equal keys keep the order the
        /// store returned them in.
        /// </summary>
        private List<IProjects> GetProjectsByAscendingOrder(List<IProjects> allProjects, string sortBy)
        {
            List<IProjects> orderedProjects = null;
            switch (sortBy)
            {
                case "venueName":
                    orderedProjects = allProjects.OrderBy(x => x.VenueName).ToList();
                    break;
                case "size":
                    orderedProjects = allProjects.OrderBy(x => x.SizeInBytes).ToList();
                    break;
                default:
                    orderedProjects = allProjects.OrderBy(x => x.AccessedDate).ToList();
                    break;
            }
            return orderedProjects;
        }

        /// <summary>
        /// Mirrors GetProjectsByAscendingOrder with the same keys and the same AccessedDate
        /// fallback, but in descending order.
        /// </summary>
        private List<IProjects> GetProjectsByDescendingOrder(List<IProjects> allProjects, string sortBy)
        {
            List<IProjects> orderedProjects = null;
            switch (sortBy)
            {
                case "venueName":
                    orderedProjects = allProjects.OrderByDescending(x => x.VenueName).ToList();
                    break;
                case "size":
                    orderedProjects = allProjects.OrderByDescending(x => x.SizeInBytes).ToList();
                    break;
                default:
                    orderedProjects = allProjects.OrderByDescending(x => x.AccessedDate).ToList();
                    break;
            }
            return orderedProjects;
        }

        /// <summary>
        /// Rebuilds a DTO for each stored project from the file on disk. The description and image
        /// data are left empty, so these DTOs carry only file metadata. Entries whose file is
        /// missing come back null and are queued for removal.
        /// </summary>
        private List<IProjects> GetAllProjects()
        {
            List<IProjects> projectsClone = new List<IProjects>();
            var projects = _userprojects.GetProjects();

            List<Project> projectsToDelete = new List<Project>();

            foreach (var project in projects)
            {
                ProjectsDTO projectsDTO = GetProject(project.FilePath, string.Empty, project.AccessedDate, project.IsExampleProject);
                if (projectsDTO != null)
                {
                    projectsClone.Add(projectsDTO);
                }
                else
                {
                    projectsToDelete.Add(project);
                }
            }

            // Removal happens only after the loop, so the store is never changed while the
            // collection it returned is still being enumerated.
            foreach (var project in projectsToDelete)
            {
                DeleteProject(project.FilePath);
            }

            return projectsClone;
        }

        /// <summary>
        /// Returns null when the file is absent, which is how GetAllProjects spots stale entries.
        /// VenueName is taken from the file name without its extension, not from any data inside
        /// the file. Size holds a readable string and SizeInBytes the raw length, so the "size"
        /// sort uses the byte count.
        /// </summary>
        private ProjectsDTO GetProject(string filePath, string description, DateTime accessedDateUTC, bool isExampleProject, string imageData = "")
        {
            FileInfo fileInfo = new FileInfo(filePath);
            ProjectsDTO projectDTO = null;
            if (fileInfo.Exists)
            {
                projectDTO = new ProjectsDTO
                {
                    FilePath = filePath,
                    FileName = fileInfo.Name,
                    // When user create venue but not save for the first time , then accesseddateUtc will be default, for that time fetch file creation dateUTC instead
                    AccessedDate = accessedDateUTC == default ? fileInfo.LastWriteTimeUtc : accessedDateUTC,
                    VenueName = Path.GetFileNameWithoutExtension(fileInfo.FullName),
                    Size = HelperMethods.BytesToString(fileInfo.Length),
                    SizeInBytes = fileInfo.Length,
                    ImageData = imageData,
                    Description = description,
                    IsExampleProject = isExampleProject
                };
            }
            return projectDTO;
        }



        /// <summary>
        /// Seeds a new project with the master tag and then the untagged tag. Failures are only
        /// logged, so the caller cannot tell whether either tag was added.
        /// </summary>
        public void CreateNewProjectTransaction()
        {
            try
            {
                _tagService.AddMasterTag();
                _tagService.AddUntaggedTag();
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Resets every store that OpenProject and InitiateAcoustics fill, and restores the
        /// coverage option to Absolute and ray shadowing to on. All steps share one try block, so
        /// if one step throws, every later reset is skipped; the error is logged, not rethrown.
        /// </summary>
        public void ClearTransaction()
        {
            try
            {
                _vsDataAccess.ClearVenue();
                _loudspeakersDataAccess.ClearAcoustics();
                _projectSettingsData.ResetProjectSettings();
                _directSPLDataAccess.ResetDirectSPLSettings();
                _delaySpreadDataAccess.ResetDelaySpreadSplSettings();
                _meldavelMappingDataAccess.ResetMeldavelMappingSettings();
                _splService.ResetSPLSettings();
                _coverageService.SetImpactPointsOption(CoverageOption.Absolute);
                _splService.SetRayShadowing(true);
                _undoRedoService.ClearUndoRedo(string.Empty);
                _mechanicsService.ClearFrameDetailsME(null);
                _newArrayLoaderService.ClearArrayDTOCollection();
                _operationsService.ClearClipboard();
                _acousticOperationsService.ClearClipboard();
                _arraySystemsService.ClearViewPointsForMeldavel();
                _arraySystemsService.ClearPreSoloMuteStateOfArrays();
                _tagService.ClearPreSoloHideStateOfTags();
                // The GCF snapshot planes are cleared directly on the shared collection rather
                // than through a service method.
                _gcfSnapshots.Planes.Clear();
                _spl2DLocalRepo.ClearAll2DData(new List<string>());
                _splPersistencyHandler.SetAllSplPersistentFlagsToDefault();
                _headroomService.ClearHeadroomData();
                _assetIdService.SelectedAssetId = string.Empty;
                ColorPicker.ResetColorPicker();
                TagColorPicker.ResetColorPicker();
                _offAxisVAngleByArrayIds.Clear();
                RequestQueue.ClearRequestQueue();
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Reads the file, pushes project settings and details into the settings store, and
        /// registers non-example files in the recent list. The rest of the loaded model goes back
        /// to the caller through saveProjectModel. For any path that is not .vsyn, the out model is
        /// the empty instance created at the top, and its ThreeJs is returned.
        /// </summary>
        private ThreeJs OpenProject(string filePath, out ProjectsDTO projectsDTO, out SaveProjectModel saveProjectModel,
            out bool isArrayOrderWrong, out bool isVersionForward, bool isExampleProject)
        {
            saveProjectModel = new SaveProjectModel();
            projectsDTO = null;
            isArrayOrderWrong = false;
            isVersionForward = false;
            // The ordinal, case-sensitive comparison accepts only the lowercase ".vsyn" extension.
            if (Path.GetExtension(filePath).Equals(".vsyn"))
            {
                // ReadFile also reports through isArrayOrderWrong whether the stored array order
                // needs attention; the flag is passed to the caller unchanged.
                saveProjectModel = new ProjectFileVersionService().ReadFile(filePath, out isArrayOrderWrong);
                if (saveProjectModel != null && saveProjectModel.Version > new Version("6.2.0.0"))
                {
                    isVersionForward = true;
                    return null;
                }

                // The accessed date stored in the file is the fallback. A matching entry in the
                // user projects list overrides it.
                var accessedDateUTC = saveProjectModel?.AccessedDateUTC ?? default(DateTime);
                var project = _userprojects.GetProject(filePath);
                if (project != null)
                {
                    accessedDateUTC = project.AccessedDate;
                }

                if (saveProjectModel != null)
                {
                    // Project settings and details are applied here at open time, ahead of
                    // InitiateAcoustics, which loads only the acoustic and mechanical data.
                    _projectSettingsData.SetProjectSettings(saveProjectModel.ProjectSettings);
                    SetProjectDetails(saveProjectModel, filePath);
                    projectsDTO = GetProject(filePath, saveProjectModel.Description, accessedDateUTC, isExampleProject);

                    // The model's accessed date is reset to now. Example projects are backdated
                    // instead: the fourth bundle by two days, all others by MAX_EXAMPLE_PROJECTS +
                    // 1 days, which places them behind recently opened projects in any
                    // accessed-date sort.
                    var accessedDate = DateTime.UtcNow;
                    if (isExampleProject)
                    {
                        accessedDate = filePath.Contains(FileTypeConstants.Examples.EXAMPLEPROJECT_BUNDLE4) ? DateTime.UtcNow.AddDays(-2) : DateTime.UtcNow.AddDays(-(Constants.MAX_EXAMPLE_PROJECTS + 1));
                    }

                    saveProjectModel.AccessedDateUTC = accessedDate;
                    string scaledImage = GetScaledImage(filePath, saveProjectModel.ImageData);
                    // Example projects are never added to the user projects list. Other files are
                    // stored with their thumbnail already scaled, and the final true argument
                    // records that.
                    if (!isExampleProject)
                    {
                        _userprojects.AddProject(filePath, Path.GetFileNameWithoutExtension(filePath), scaledImage, 
                            saveProjectModel.Description, accessedDate, isExampleProject, true);
                    }
                }
            }

            return saveProjectModel?.ThreeJs;
        }

        /// <summary>
        /// Returns a thumbnail-sized copy of imageData. Null or empty input is returned as is. If
        /// scaling throws, the error is logged and the original image is returned, so opening or
        /// saving a project never fails because of its picture.
        /// </summary>
        private string GetScaledImage(string filePath, string imageData)
        {
            string scaledImage = imageData;
            if (!string.IsNullOrEmpty(imageData))
            {
                try
                {
                    scaledImage = ScaleImageToThumbnail(imageData, AppSettingsHelper.ProjectThumbnailMaxDimension);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Failed to scale image during OpenProject for {filePath}, using original");
                }
            }
            return scaledImage;
        }

        /// <summary>
        /// Uses the details saved in the file when they are present. When UseFileNameAsProjectName
        /// is set, the project name is replaced with the current file name, so a renamed file shows
        /// its new name. Files without details get defaults built from the file name and
        /// description.
        /// </summary>
        private void SetProjectDetails(SaveProjectModel saveProjectModel, string filePath)
        {
            if (saveProjectModel.ProjectDetails != null)
            {
                if (saveProjectModel.ProjectDetails.UseFileNameAsProjectName)
                {
                    saveProjectModel.ProjectDetails.ProjectName = Path.GetFileNameWithoutExtension(filePath);
                }
                _projectSettingsData.SetProjectDetails(saveProjectModel.ProjectDetails);
            }
            else
            {
                var projectDetails = GetProjectDetailsOnNewProject(Path.GetFileNameWithoutExtension(filePath),
                    saveProjectModel.Description);
                _projectSettingsData.SetProjectDetails(projectDetails);
            }
        }

        /// <summary>
        /// Only the undo/redo history is cleared on quit; no other store is reset here.
        /// </summary>
        public void QuitApplication()
        {
            _undoRedoService.ClearUndoRedo(string.Empty);
        }

        /// <summary>
        /// Passes the ThreeJs data and event fields straight to the tags service and returns its
        /// response unchanged.
        /// </summary>
        public ThreeJsDataResponseDTO UpdateGroupsInThreeJs(ThreeJs threeJSData, string eventName, string status,
            string statusMessage, string requestId)
        {
            return _tagService.UpdateTagsInThreeJs(threeJSData, eventName, status, statusMessage, requestId);
        }

        /// <summary>
        /// Delegates to the undo/redo service to record the base snapshot that later undo steps
        /// return to.
        /// </summary>
        public void CreateUndoRedoBaseSnapshot()
        {
            _undoRedoService.CreateUndoRedoBaseSnapshot();
        }

        /// <summary>
        /// Loads an opened model into the acoustic, SPL, mechanics and array-loader stores. It
        /// expects the model that OpenProjectTransaction has already upgraded. Unlike most public
        /// methods here, it rethrows after logging, so a partly loaded project reaches the caller
        /// as an exception.
        /// </summary>
        public void InitiateAcoustics(SaveProjectModel saveProjectModel)
        {
            try
            {
                // Add System Groups
                foreach (SystemGroupDTO systemGroup in saveProjectModel.SystemGroups)
                {
                    // Each loudspeaker gets its owning group's id before the group is added, so
                    // the group id is consistent even if the saved data had it wrong.
                    systemGroup.LoudSpeakerDTO.ForEach(x => (x.SystemGroupId) = systemGroup.SystemGroupId);
                    _loudspeakersDataAccess.AddSystem(systemGroup, systemGroup.Configuration, true);
                }

                // An empty saved linked list leaves whatever order AddSystem produced for the
                // groups.
                if (saveProjectModel.SystemGroupsIdLinkedList.Any())
                {
                    _loudspeakersDataAccess.SetSystemGroupsIdLinkedList(saveProjectModel.SystemGroupsIdLinkedList);
                }

                // Map planes 3d
                var directMapPlanesDto = saveProjectModel.SPLSettings.MapPlanes3d;
                if (directMapPlanesDto != null)
                {
                    _directSPLDataAccess.SetMapPlanes(directMapPlanesDto.IncludeAudiance, directMapPlanesDto.IncludeVirtual, directMapPlanesDto.IncludeArchitecture);
                }

                // Map planes 2d
                var meldavelMapPlanesDto = saveProjectModel.SPLSettings.MapPlanes2d;
                if (meldavelMapPlanesDto != null)
                {
                    _meldavelMappingDataAccess.SetMapPlanes(meldavelMapPlanesDto.IncludeAudiance, meldavelMapPlanesDto.IncludeVirtual, meldavelMapPlanesDto.IncludeArchitecture);
                }

                // Direct SPL Settings
                var directSPLSetting = saveProjectModel.SPLSettings.DirectSPLSettingsDTO;
                if (directSPLSetting != null)
                {
                    // A stored weighting type of 0 is replaced with 3 before the settings reach
                    // the store; the same rule is applied to the delay spread settings below.
                    if (directSPLSetting.WeightedType == 0)
                    {
                        directSPLSetting.WeightedType = 3;
                    }
                    _directSPLDataAccess.SetDirectSPLSettings(directSPLSetting);
                }

                // Delay Spread Settings
                var delaySpreadSettings = saveProjectModel.SPLSettings.DelaySpreadSettings;
                if (delaySpreadSettings != null)
                {
                    if (delaySpreadSettings.WeightedType == 0)
                    {
                        delaySpreadSettings.WeightedType = 3;
                    }
                    _delaySpreadDataAccess.SetDelaySpreadSettings(delaySpreadSettings);
                }

                // 2D Settings
                var meldavelSetting = saveProjectModel.SPLSettings.Meldavel2dMappingSettings;
                if (meldavelSetting != null)
                {
                    _meldavelMappingDataAccess.SetMeldavelMappingSettings(meldavelSetting);
                }

                //Coverage Option
                _coverageService.SetImpactPointsOption(saveProjectModel.SPLSettings.CoverageOption);

                // Probes
                var probes = saveProjectModel.ProbesData;
                if (probes != null)
                {
                    _probesDataAccess.AddProbes(probes);
                }

                // Auto Splay
                var autoSplayPoints = saveProjectModel.AutoSplayPoints;
                if (autoSplayPoints != null)
                {
                    _autoSplayDataAccess.AddAutoSplayPoints(autoSplayPoints);
                }

                //SPL Vs Distance
                if (saveProjectModel.SplvsDistanceSettings != null)
                {
                    // Each distance setting is stored through its own call, in saved order.
                    saveProjectModel.SplvsDistanceSettings.ForEach(x => _splodDataAccess.SetSplvsDistanceSettings(x));
                }

                //Array Frame Options
                if (saveProjectModel.ArrayFrames != null)
                {
                    _mechanicsService.SetArrayFrames(saveProjectModel.ArrayFrames);
                }

                //Mechanical Array Inputs
                if (saveProjectModel.ArrayInputsToME != null && saveProjectModel.ArrayInputsToME.Count > 0)
                {
                    // Mechanical inputs are restored only when the file has at least one; with
                    // none, the mechanical configuration store is left as ClearTransaction reset
                    // it.
                    _mechanicalConfigurationService.SaveAllArrayInputs(saveProjectModel.ArrayInputsToME, saveProjectModel.SystemGroups, true);
                }

                if (saveProjectModel.PresetAndCircuitGroup != null)
                {
                    // Saved presets are merged with the current product defaults before they are
                    // stored, so units that have no saved preset still get an entry.
                    var mergedPresets = MergePresetsWithCurrentDefaults(
                        saveProjectModel.PresetAndCircuitGroup,
                        saveProjectModel.SystemGroups);
                    _loudspeakersDataAccess.AddPresetAndCircuitGroups(mergedPresets);
                }

                if (saveProjectModel.AcousticUnitCircuitGroupModel != null)
                {
                    _loudspeakersDataAccess.UpdateAcousticUnitCircuitGroup(saveProjectModel.AcousticUnitCircuitGroupModel);
                }

                // Runs only after presets and circuit groups are in the loudspeaker store, because
                // it reads them back through the array systems service to recompute circuits,
                // gains and colours.
                RecomputeCircuitGroupingForOldProjects(saveProjectModel);

                //Filter Options
                if (saveProjectModel.FiltersData != null)
                {
                    _newArrayLoaderService.SaveFiltersData(saveProjectModel.FiltersData);
                }

                //Ray Shadowing for 2d
                _acoustic2dCommonSettings.SetRaysShadowing(saveProjectModel.RayShadowing);

                //Below code is to handle any Backward Compatibility Methods relating ME Data
                bool isPickPointCalculationRequired = saveProjectModel.Version < new Version("6.0.0.0"); // For 6.0.0+
                if (saveProjectModel.ArrayInputsToME != null && saveProjectModel.ArrayInputsToME.Count > 0)
                {
                    ValidateAndUpdateMeData(saveProjectModel.SystemGroups, isPickPointCalculationRequired);
                }

                //Creating prerequisites for spl
                PerformSplPreRequisite(saveProjectModel);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                throw;
            }
        }

        /// <summary>
        /// If the file has no ACE arrays, or has an empty array list while system groups exist, the
        /// array inputs are rebuilt from every group's loudspeaker ids. Otherwise the saved arrays
        /// are upgraded and used. A file with an empty array list and no system groups takes the
        /// second path with nothing to load.
        /// </summary>
        private void PerformSplPreRequisite(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel.AceArraysDto == null || (saveProjectModel.AceArraysDto.Arrays.Count == 0 && saveProjectModel.SystemGroups.Count != 0))
            {
                List<string> uniqueLoudSpeakerIds = new List<string>();
                foreach (var systemGroup in saveProjectModel.SystemGroups)
                {
                    // Ids from all groups are appended in group order; no deduplication happens
                    // here despite the variable name.
                    uniqueLoudSpeakerIds.AddRange(systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId));
                }

                var arrayInfo = _newArrayLoaderCommonService.GetInputForLoadArray(uniqueLoudSpeakerIds);
                _newArrayLoaderService.UpdateLocalArrayDTOCollection(arrayInfo);
            }
            else
            {
                HandleBackwardComaptibilityWithAceArraysDto(saveProjectModel);
                _newArrayLoaderService.UpdateLocalArrayDTOCollection(saveProjectModel.AceArraysDto);
            }
        }

        /// <summary>
        /// Applies three upgrades to the saved ACE arrays, each gated on the file version. The
        /// first step reads _offAxisVAngleByArrayIds, so it only has values when
        /// OpenProjectTransaction ran UpdateOffAxisVAngleForOldProjects on the same model
        /// beforehand. Arrays whose id is not in the map keep their stored OffAxisV.
        /// </summary>
        private void HandleBackwardComaptibilityWithAceArraysDto(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.6.0.0"))
            {
                // Handle upgradation from version 4.5.0.0 to 4.6.0.0, where arrayluoder dto does not store off axis v
                foreach (var item in saveProjectModel.AceArraysDto.Arrays)
                {
                    if (_offAxisVAngleByArrayIds.TryGetValue(item.Id, out double vAngle))
                    {
                        item.AceInput.OffAxisV = vAngle;
                    }
                }
            }

            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.9.0.0"))
            {
                //Handle upgradation from version 4.8.0.0 to 4.9.0.0, where off axis angles are set per unit type
                foreach (var item in saveProjectModel.AceArraysDto.Arrays)
                {
                    foreach (var unitrelative in item.AceInput.UnitsRelatives)
                    {
                        var extraRotation = _predictionAcousticsAPIs.GetArrayOffAxisAngles(unitrelative.Type);
                        unitrelative.OffAxis = extraRotation.OffAxisAngle;
                        unitrelative.OffAxisV = extraRotation.OffAxisVAngle;
                    }
                }
            }

            if (saveProjectModel != null && saveProjectModel.Version < new Version("6.0.0.0"))
            {
                // Handle upgradation to version 6.0.0.0, where mute states are stored per systemgroup instead of per cabinet
                // UnitsRelative mute state is now derived from LoudSpeakerProperties.IsMute at the SystemGroup level
                var systemGroupIdToMuteState = saveProjectModel.SystemGroups
                    .SelectMany(sg => sg.LoudSpeakerDTO)
                    .ToDictionary(
                        ls => ls.GeneratedLoudSpeakerId,
                        ls => ls
                    );

                foreach (var arrayDto in saveProjectModel.AceArraysDto.Arrays)
                {
                    if (systemGroupIdToMuteState.TryGetValue(arrayDto.Id, out var loudSpeaker))
                    {
                        var isMuted = loudSpeaker.LoudSpeakerProperties.IsMute == ButtonState.On;
                        foreach (var unitRelative in arrayDto.AceInput.UnitsRelatives)
                        {
                            unitRelative.IsMute = isMuted;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each mechanical key of a group, collects the loudspeakers that share that key and
        /// passes them to the mechanics service with the first one as the lead id. A key that no
        /// loudspeaker uses yields an empty list and a null lead id.
        /// </summary>
        private void ValidateAndUpdateMeData(List<SystemGroupDTO> systemGroups, bool isPickPointCalculationRequired)
        {
            foreach (var systemGrp in systemGroups)
            {
                foreach (var mechanicalKey in systemGrp.MechanicalData.Keys)
                {
                    var arrayIdsWithSameMechId = new List<string>();
                    systemGrp.LoudSpeakerDTO.ForEach(loudSpeaker =>
                    {
                        if (loudSpeaker.UniqueMechanicalId.Equals(mechanicalKey))
                        {
                            arrayIdsWithSameMechId.Add(loudSpeaker.GeneratedLoudSpeakerId);
                        }
                    });

                    _mechanicsService.FetchAndUpdateMEData(arrayIdsWithSameMechId,
                        arrayIdsWithSameMechId.FirstOrDefault(), mechanicalKey, new(), false,
                        isPickPointCalculationRequired);
                }
            }
        }
        #endregion

        #region Open Project

        /// <summary>
        /// Opens the file and then runs the upgrade chain on the loaded model. An empty path skips
        /// the read, and the out values keep their defaults.
        /// </summary>
        public ThreeJs OpenProjectTransaction(string filePath, out ProjectsDTO projectsDTO,
            out SaveProjectModel saveProjectModel, out bool isArrayOrderWrong, out bool isVersionForward, bool isExampleProject)
        {
            isArrayOrderWrong = false;
            isVersionForward = false;
            saveProjectModel = null;
            projectsDTO = null;
            ThreeJs threeJs = null;
            if (!string.IsNullOrEmpty(filePath))
            {
                // Open Project
                threeJs = OpenProject(filePath, out projectsDTO, out saveProjectModel, out isArrayOrderWrong, out isVersionForward,
                isExampleProject);
            }

            // A file from a newer version returns at once: no upgrade step runs, and the out model
            // holds only what ReadFile produced.
            if (isVersionForward)
            {
                return threeJs;
            }

            // Each upgrade step checks the file version itself and sets
            // WasModifiedByBackwardCompatibility when it changes data. The order matters: resistor
            // colours are recomputed before cabinet states copy circuit group colours; plane and
            // vertex ids are renamed before vertices are rewritten; and the off-axis V map is
            // filled here for the later InitiateAcoustics call.
            HandleListeningHeightForOldProjects(saveProjectModel);

            UnlockPlanesAndGroupsForOldProjects(saveProjectModel);
            //Update off axis angle in ArrayInfo. Fix for Loudspeaker disappearing issue where off axis angle was stored in systemgroup, but we are reading from arrayInfo
            UpdateOffAxisAngleForOldProjects(saveProjectModel);
            //Update Selected Index in tag & systemgroup color pickers
            UpdateSelectedIndexInTagSAndSysGrpSColorPickers(saveProjectModel);
            // Update Orientation Angle and Lspeaker Horizontal Angle for Center SystemGroup to ensure -180 to 180 degrees for all laspeakers
            UpdateOrientationAngleForOldProjects(saveProjectModel);
            //Update Spacing Method for center to center as default is center to room edge
            UpdateSpacingMethodForOldProjects(saveProjectModel);
            //Set Mixed State for all ancestors of a folder as well as to all items under that folder
            SetMixedStateForFolders(saveProjectModel);
            //Update OffAxisVAngle in ArrayInfo
            UpdateOffAxisVAngleForOldProjects(saveProjectModel);
            //Recalculate the CG Colors for CGs which have multiple cabinets with same cabinet group
            UpdateCGWithResistorColors(saveProjectModel); 
            //Set coverage option for old projects to default
            SetCoverageOptionToDefault(saveProjectModel);
            //Update planes and vertex ids of the file with less than 5.0.0.0
            UpdatePlaneAndVertexIds(saveProjectModel);
            //Round the vertices to 8 decimal places, as multiple calculations on vertices consistently keep introducing small issues in decimals
            RoundVerticesTo8Decimals(saveProjectModel);
            //Add mute solo states for each cabinet in old projects, and store state in center lspeaker db
            UpdateCabinetStatesForOldProjects(saveProjectModel);
            //Update RC500 compatible status for old projects based on array frame type
            UpdateRC500CompatibilityForOldProjects(saveProjectModel);
            //Update pullback frame for old projects
            UpdatePullbackFrameForOldProjects(saveProjectModel);
            //Apply circuit group migration rules for arrays whose system version is newer than the project version
            UpdateCircuitGroupingForOldProjects(saveProjectModel);
            // The upgraded model is returned through saveProjectModel, and that model is what
            // InitiateAcoustics then loads into the stores.
            return threeJs;
        }

        /// <summary>
        /// Rewrites the circuit group of saved presets for products whose migration rule covers the
        /// file's version. This works on the model before it is loaded;
        /// RecomputeCircuitGroupingForOldProjects later rebuilds the dependent circuit data from
        /// it.
        /// </summary>
        private void UpdateCircuitGroupingForOldProjects(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel?.PresetAndCircuitGroup == null)
            {
                return;
            }

            // Product ids are matched case-insensitively. If two rules apply to the same product,
            // the later rule in the list overwrites the earlier one.
            Dictionary<string, CircuitGroupingMigrationRule> applicableRules = new Dictionary<string, CircuitGroupingMigrationRule>(StringComparer.OrdinalIgnoreCase);
            foreach (var rule in CircuitGroupingMigrations.Rules)
            {
                if (saveProjectModel.Version < rule.MaxVersionExclusive)
                {
                    applicableRules[rule.ProductId] = rule;
                }
            }

            if (applicableRules.Count == 0)
            {
                return;
            }

            bool anyChanged = false;
            foreach (var preset in saveProjectModel.PresetAndCircuitGroup)
            {
                if (!string.IsNullOrEmpty(preset.ProductId) &&
                    applicableRules.TryGetValue(preset.ProductId, out var rule) &&
                    !string.Equals(preset.CircuitGroup, rule.TargetCircuitGroup, StringComparison.OrdinalIgnoreCase))
                {
                    preset.CircuitGroup = rule.TargetCircuitGroup;
                    anyChanged = true;
                }
            }

            if (anyChanged)
            {
                saveProjectModel.WasModifiedByBackwardCompatibility = true;
            }
        }

        /// <summary>
        /// Runs during InitiateAcoustics for the arrays whose product falls under an applicable
        /// migration rule. It recomputes circuit information and cabinet gains in the array systems
        /// store, then copies the results into the saved ACE arrays and the cabinet colours.
        /// </summary>
        private void RecomputeCircuitGroupingForOldProjects(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel?.PresetAndCircuitGroup == null || saveProjectModel.SystemGroups == null)
            {
                return;
            }

            HashSet<string> applicableProductIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var rule in CircuitGroupingMigrations.Rules)
            {
                if (saveProjectModel.Version < rule.MaxVersionExclusive)
                {
                    applicableProductIds.Add(rule.ProductId);
                }
            }

            if (applicableProductIds.Count == 0)
            {
                return;
            }

            // The target arrays are those whose preset belongs to a migrated product. Presets with
            // a null ProductId are skipped.
            HashSet<string> targetMechanicalIds = new HashSet<string>(
                saveProjectModel.PresetAndCircuitGroup
                    .Where(p => p.ProductId != null && applicableProductIds.Contains(p.ProductId))
                    .Select(p => p.UniqueMechanicalId),
                StringComparer.OrdinalIgnoreCase);

            if (targetMechanicalIds.Count == 0)
            {
                return;
            }

            int processedCount = 0;
            foreach (var systemGroup in saveProjectModel.SystemGroups)
            {
                if (systemGroup.LoudSpeakerDTO == null || systemGroup.LoudSpeakerDTO.Count == 0)
                {
                    continue;
                }

                // Each group is identified by its first loudspeaker only. Groups whose first
                // loudspeaker has a different mechanical id are skipped even if a later
                // loudspeaker matches.
                string uniqueMechanicalId = systemGroup.LoudSpeakerDTO[0].UniqueMechanicalId;
                if (!targetMechanicalIds.Contains(uniqueMechanicalId))
                {
                    continue;
                }

                string generatedLoudSpeakerId = systemGroup.LoudSpeakerDTO[0].GeneratedLoudSpeakerId;

                // Circuit information is refreshed before gains are read, because GetGainForUnits
                // works from the refreshed circuits.
                _arraySystemsService.UpdateCircuitInformation(uniqueMechanicalId, generatedLoudSpeakerId);

                IDictionary<int, UnitRelativeModel> gainForUnits = _arraySystemsService.GetGainForUnits(uniqueMechanicalId);
                _arraySystemsService.UpdateCabinetGain(uniqueMechanicalId, gainForUnits);

                SyncAceArraysDtoCircuitInfo(saveProjectModel, systemGroup, uniqueMechanicalId);
                SyncCabinetColors(systemGroup);

                processedCount++;
                // Stops once as many groups have been processed as there are target mechanical
                // ids. For example, with two target ids the loop returns right after the second
                // matching group.
                if (processedCount == targetMechanicalIds.Count)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the recomputed circuit id and circuit group mode into every unit of the ACE
        /// arrays that belong to this group. Nothing changes when the model has no arrays or the
        /// store returns no circuit information.
        /// </summary>
        private void SyncAceArraysDtoCircuitInfo(SaveProjectModel saveProjectModel,
            SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {
            if (saveProjectModel.AceArraysDto?.Arrays == null || systemGroup?.LoudSpeakerDTO == null)
            {
                return;
            }

            var circuitGroupInfo = _arraySystemsService.GetCircuitGroupInfo(uniqueMechanicalId);
            if (circuitGroupInfo == null || circuitGroupInfo.Count == 0)
            {
                return;
            }

            // Circuit ids are keyed by acoustic unit id, ignoring case. If a unit id appears
            // twice, the last entry wins.
            Dictionary<string, int> acousticUnitIdToCircuitId = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var cg in circuitGroupInfo)
            {
                if (!string.IsNullOrEmpty(cg.AcousticUnitId))
                {
                    acousticUnitIdToCircuitId[cg.AcousticUnitId] = cg.CircuitId;
                }
            }

            // Each product id maps to the CGMode whose description matches the preset's circuit
            // group text, converted by EnumHelper.
            Dictionary<string, CommonSgfEnums.CGMode> productIdToCgMode =
                new Dictionary<string, CommonSgfEnums.CGMode>(StringComparer.OrdinalIgnoreCase);
            var presetAndCircuitGroup = _arraySystemsService.GetPresetAndCircuitGroup(uniqueMechanicalId);
            if (presetAndCircuitGroup != null)
            {
                foreach (var preset in presetAndCircuitGroup)
                {
                    if (!string.IsNullOrEmpty(preset.ProductId) && !string.IsNullOrEmpty(preset.CircuitGroup))
                    {
                        productIdToCgMode[preset.ProductId] =
                            Utilities.EnumHelper.GetValueFromDescription<CommonSgfEnums.CGMode>(preset.CircuitGroup);
                    }
                }
            }

            HashSet<string> generatedLoudSpeakerIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
            {
                generatedLoudSpeakerIds.Add(loudSpeaker.GeneratedLoudSpeakerId);
            }

            foreach (var aceArray in saveProjectModel.AceArraysDto.Arrays)
            {
                if (!generatedLoudSpeakerIds.Contains(aceArray.Id) || aceArray.AceInput?.UnitsRelatives == null)
                {
                    continue;
                }

                foreach (var unitRelative in aceArray.AceInput.UnitsRelatives)
                {
                    // Only units whose id starts with "uRel_" can be linked to an acoustic unit;
                    // any other unit is skipped.
                    if (string.IsNullOrEmpty(unitRelative.Id) ||
                        !unitRelative.Id.StartsWith("uRel_", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // The cabinet suffix links the two naming schemes. For example, "uRel_3"
                    // becomes "acousticunit_3", and its circuit id is looked up under that key.
                    string cabinetSuffix = unitRelative.Id.Substring("uRel_".Length);
                    string acousticUnitId = "acousticunit_" + cabinetSuffix;

                    if (acousticUnitIdToCircuitId.TryGetValue(acousticUnitId, out int circuitId))
                    {
                        unitRelative.Cgroup = circuitId;
                    }

                    // The unit's Type is used as the product id when looking up the circuit group
                    // mode.
                    if (!string.IsNullOrEmpty(unitRelative.Type) &&
                        productIdToCgMode.TryGetValue(unitRelative.Type, out var cgMode))
                    {
                        unitRelative.CGMode = cgMode;
                    }
                }
            }
        }

        /// <summary>
        /// For each loudspeaker in the group, gives every cabinet's mute/solo state the colour of
        /// the circuit group with the same acoustic unit id, then writes the whole list back.
        /// Loudspeakers without circuit information or cabinet states are skipped.
        /// </summary>
        private void SyncCabinetColors(SystemGroupDTO systemGroup)
        {
            if (systemGroup?.LoudSpeakerDTO == null)
            {
                return;
            }

            foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
            {
                string generatedLoudSpeakerId = loudSpeaker.GeneratedLoudSpeakerId;
                string uniqueMechanicalId = loudSpeaker.UniqueMechanicalId;

                var circuitGroupInfo = _arraySystemsService.GetCircuitGroupInfo(uniqueMechanicalId);
                if (circuitGroupInfo == null || circuitGroupInfo.Count == 0)
                {
                    continue;
                }

                var cabinetsMuteSoloStates = _arraySystemsService.GetCabinetsMuteSoloState(generatedLoudSpeakerId);
                if (cabinetsMuteSoloStates == null || cabinetsMuteSoloStates.Count == 0)
                {
                    continue;
                }

                foreach (var cabinetState in cabinetsMuteSoloStates)
                {
                    // A cabinet with no matching circuit group keeps its current colour.
                    var circuitGroup = circuitGroupInfo.FirstOrDefault(cg => cg.AcousticUnitId == cabinetState.AcousticUnitId);
                    if (circuitGroup != null)
                    {
                        cabinetState.Color = circuitGroup.Color;
                    }
                }

                _arraySystemsService.AddCabinetsMuteSoloState(generatedLoudSpeakerId, cabinetsMuteSoloStates);
            }
        }

        private void UpdateRC500CompatibilityForOldProjects(SaveProjectModel saveProjectModel)
        {
            // Handle upgradation to version 6.2.0.0, where RC500 compatibility is pulled directly from the product for all arrays
            if (saveProjectModel != null && saveProjectModel.Version < new Version("6.2.0.0") && 
                saveProjectModel.ArrayFrames != null && saveProjectModel.ArrayFrames.Count > 0)
            {
                foreach (var arrayFrame in saveProjectModel.ArrayFrames)
                {
                    // Find the corresponding system group and get LoudSpeakerSystemId and Configuration
                    SystemGroupDTO correspondingSystemGroup = null;
                    // The first system group with a loudspeaker that uses the frame's mechanical
                    // id is taken. A frame with no such group is left untouched.
                    foreach (var systemGroup in saveProjectModel.SystemGroups)
                    {
                        if (systemGroup.LoudSpeakerDTO.Any(array => array.UniqueMechanicalId == arrayFrame.UniqueMechanicalId))
                        {
                            correspondingSystemGroup = systemGroup;
                            break;
                        }
                    }

                    if (correspondingSystemGroup != null)
                    {
                        bool actualRC500Compatible = false;
                        // Only suspended and point-source configurations can look up a frame. Any
                        // other configuration, or a failed lookup, leaves the value false, so such
                        // frames end up not compatible.
                        bool isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(correspondingSystemGroup.Configuration);
                        
                        if (isSuspendedSystem)
                        {
                            var suspendedArray = _predictionAcousticsAPIs.GetDefaultSuspendedArray(
                                correspondingSystemGroup.LoudSpeakerSystemId, 
                                correspondingSystemGroup.Configuration);
                            
                            if (suspendedArray != null)
                            {
                                var actualArrayFrame = suspendedArray.GetArrayFrame(arrayFrame.SuspensionPoints, arrayFrame.ArrayFrameType);
                                actualRC500Compatible = actualArrayFrame?.RC500Compatible ?? false;
                            }
                        }
                        else if (_predictionAcousticsAPIs.IsPointSourceSystem(correspondingSystemGroup.Configuration))
                        {
                            var pointSource = _predictionAcousticsAPIs.GetPointSourceSystem(correspondingSystemGroup.LoudSpeakerSystemId);
                            
                            if (pointSource != null)
                            {
                                var actualArrayFrame = pointSource.GetArrayFrame(arrayFrame.SuspensionPoints, arrayFrame.ArrayFrameType);
                                actualRC500Compatible = actualArrayFrame?.RC500Compatible ?? false;
                            }
                        }

                        // The model is marked modified only when the stored flag really changes.
                        if (arrayFrame.IsRC500Compatible != actualRC500Compatible)
                        {
                            arrayFrame.IsRC500Compatible = actualRC500Compatible;
                            saveProjectModel.WasModifiedByBackwardCompatibility = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only frames whose pullback frame is exactly one of the two old names are rewritten.
        /// Other values, including null and empty, stay as they are.
        /// </summary>
        private void UpdatePullbackFrameForOldProjects(SaveProjectModel saveProjectModel)
        {
            // Handle upgradation to version 6.1.0.0, where the M10 extension pullback frame was renamed.
            // Previous names EBK M10-20 and SRX922 PB are replaced with EBK4 M10-20

            if (saveProjectModel != null && saveProjectModel.Version < new Version("6.1.0.0"))
            {
                List<string> m10PreviousNames = new List<string> { "EBK M10-20", "SRX922 PB" };
                
                if (saveProjectModel.ArrayFrames != null && saveProjectModel.ArrayFrames.Count > 0)
                {
                    foreach (var arrayFrame in saveProjectModel.ArrayFrames)
                    {
                        if (!string.IsNullOrEmpty(arrayFrame.PullbackFrame) && m10PreviousNames.Contains(arrayFrame.PullbackFrame))
                        {
                            arrayFrame.PullbackFrame = "EBK4 M10-20";
                            saveProjectModel.WasModifiedByBackwardCompatibility = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// All renamed ids are collected first and the dictionaries are rebuilt afterwards, because
        /// the keys of a dictionary cannot be changed in place. The plane mapping built here is
        /// then used by the special objects, tag and venue tree items, probes and auto-splay
        /// receivers.
        /// </summary>
        private void UpdatePlaneAndVertexIds(SaveProjectModel saveProjectModel)
        {
            // Update the prefixes of plane ids and vertex ids in file, due to introduction of below upgradation:

            // Walls, StageDecks, Balconies, Ceilings and Projections plane prefix changed from ‘plw’, ‘pld’, ‘plb’, ‘plc’ and ‘plp‘ to ‘p’ to reduce the file size.
            // On similar lines vertex id prefixes also changed from ‘vtw’, ‘vtd’ and ‘vtb’ to ‘v’ for wall, deck and balcony planes respectively. To reduce file size

            if (saveProjectModel != null && saveProjectModel.Version < new Version("5.0.0.0"))
            {
                var oldVsNewVertices = new ConcurrentDictionary<string, ThreeJsVertex>();
                var oldVsNewThreeJsPlaneData = new ConcurrentDictionary<string, ThreeJsPlaneData>();
                var oldVsNewVertexIds = new ConcurrentDictionary<string, string>();
                var oldVsNewPlaneIds = new ConcurrentDictionary<string, string>();

                // Vertices are renamed first, because plane vertex lists and triangulation strings
                // are rewritten through the old-to-new vertex map.
                foreach (var vertex in saveProjectModel.ThreeJs.Vertices)
                {
                    string newVertexId = GetNewVertexId(vertex.Key);
                    vertex.Value.Id = newVertexId;
                    oldVsNewVertexIds[vertex.Key] = newVertexId;
                    oldVsNewVertices[newVertexId] = vertex.Value;
                }

                foreach (var threeJsPlaneData in saveProjectModel.ThreeJs.PlaneDataCollection)
                {
                    string newPlaneId = GetNewPlaneId(threeJsPlaneData.Key);
                    threeJsPlaneData.Value.Id = newPlaneId;
                    var oldVertexIds = threeJsPlaneData.Value.Value.ToList();
                    threeJsPlaneData.Value.Value.Clear();
                    foreach (var vertexId in oldVertexIds)
                    {
                        // The indexer throws KeyNotFoundException for a vertex id that is not
                        // among the file's vertices; InitiateAcoustics is not reached in that case
                        // because the exception leaves OpenProjectTransaction.
                        var newVertexId = oldVsNewVertexIds[vertexId];
                        threeJsPlaneData.Value.Value.Add(newVertexId);
                    }

                    // TriangulatedValues is a comma-separated list of vertex ids. Each id is
                    // mapped to its new id and the list is joined again in the same order.
                    string[] oldTriangulatedVertexIds = threeJsPlaneData.Value.TriangulatedValues.Split(",");
                    List<string> newTriangulatedValues = new List<string>();

                    foreach (string oldTriangulatedVertexId in oldTriangulatedVertexIds)
                    {
                        newTriangulatedValues.Add(oldVsNewVertexIds[oldTriangulatedVertexId]);
                    }

                    threeJsPlaneData.Value.TriangulatedValues = String.Join(",", newTriangulatedValues);

                    oldVsNewPlaneIds[threeJsPlaneData.Key] = newPlaneId;
                    oldVsNewThreeJsPlaneData[newPlaneId] = threeJsPlaneData.Value;
                }

                // The collections are emptied and refilled from the maps, so they end up keyed
                // only by the new ids.
                saveProjectModel.ThreeJs.Vertices.Clear();
                saveProjectModel.ThreeJs.PlaneDataCollection.Clear();

                foreach (var vertex in oldVsNewVertices)
                {
                    saveProjectModel.ThreeJs.Vertices[vertex.Key] = vertex.Value;
                }

                foreach (var plane in oldVsNewThreeJsPlaneData)
                {
                    saveProjectModel.ThreeJs.PlaneDataCollection[plane.Key] = plane.Value;
                }

                UpdatePlaneIdsInSOC(saveProjectModel, oldVsNewPlaneIds);

                // Plane references inside tags and the venue tree are remapped. Unknown ids there
                // are dropped instead of throwing.
                foreach (var tag in saveProjectModel.ThreeJs.Tags)
                {
                    UpdatePlaneIdInTreeViewItems(tag.Value.TreeViewItems, oldVsNewPlaneIds);
                }

                foreach (var treeViewItem in saveProjectModel.VenueTreeViewItemsRepository)
                {
                    UpdatePlaneIdInTreeViewItems(treeViewItem.Value, oldVsNewPlaneIds);
                }

                UpdatePlaneIdsInProbesAndAutoSPlayPoints(saveProjectModel, oldVsNewPlaneIds);

                // After renaming, this check is true whenever the file had any vertices or planes.
                if (oldVsNewVertexIds.Count > 0 || oldVsNewPlaneIds.Count > 0)
                {
                    saveProjectModel.WasModifiedByBackwardCompatibility = true;
                }
            }
        }

        /// <summary>
        /// Replaces the plane id on every probe and auto-splay receiver. Receivers with an empty
        /// plane id are skipped, and any other id must be in the map or the indexer throws.
        /// </summary>
        private void UpdatePlaneIdsInProbesAndAutoSPlayPoints(SaveProjectModel saveProjectModel,ConcurrentDictionary<string, string> oldVsNewPlaneIds)
        {
            foreach (var probe in saveProjectModel.ProbesData)
            {
                foreach (var item in probe.Receivers)
                {
                    if (!string.IsNullOrEmpty(item.PlaneId))
                    {
                        item.PlaneId = oldVsNewPlaneIds[item.PlaneId];
                    }
                }
            }

            foreach (var autoSplayPoint in saveProjectModel.AutoSplayPoints)
            {
                foreach (var item in autoSplayPoint.Receivers)
                {
                    if (!string.IsNullOrEmpty(item.PlaneId))
                    {
                        item.PlaneId = oldVsNewPlaneIds[item.PlaneId];
                    }
                }
            }
        }

        /// <summary>
        /// Applies the plane id mapping to the three special-object collections: balcony, normal
        /// and revolution.
        /// </summary>
        private void UpdatePlaneIdsInSOC(SaveProjectModel saveProjectModel,ConcurrentDictionary<string, string> oldVsNewPlaneIds)
        {
            UpdatePlaneIdsInBalcony(saveProjectModel.ThreeJs.BalconySO, oldVsNewPlaneIds);
            UpdatePlaneIdsInNormal(saveProjectModel.ThreeJs.NormalSO, oldVsNewPlaneIds);
            UpdatePlaneIdsInRevolution(saveProjectModel.ThreeJs.RevolutionSO, oldVsNewPlaneIds);
        }

        /// <summary>
        /// Replaces both the object's own plane list and each edge's plane list with the mapped
        /// ids, keeping their order. Every id must be in the map, or the lookup throws.
        /// </summary>
        private void UpdatePlaneIdsInBalcony(ConcurrentDictionary<string, BalconySpecialObjectDTO> balconySo,ConcurrentDictionary<string, string> oldVsNewPlaneIds)
        {
            foreach (var balcony in balconySo)
            {
                balcony.Value.PlaneIds = balcony.Value.PlaneIds.Select(planeId => oldVsNewPlaneIds[planeId]).ToList();
                foreach (var edge in balcony.Value.Edges)
                {
                    edge.Value.Planes = edge.Value.Planes.Select(planeId => oldVsNewPlaneIds[planeId]).ToList();
                }
            }
        }

        /// <summary>
        /// Same remapping as for balconies, applied to normal special objects and their edges.
        /// </summary>
        private void UpdatePlaneIdsInNormal(ConcurrentDictionary<string, NormalSpecialObjectDTO> normalSo,ConcurrentDictionary<string, string> oldVsNewPlaneIds)
        {
            foreach (var normal in normalSo)
            {
                normal.Value.PlaneIds = normal.Value.PlaneIds.Select(planeId => oldVsNewPlaneIds[planeId]).ToList();
                foreach (var edge in normal.Value.Edges)
                {
                    edge.Value.Planes = edge.Value.Planes.Select(planeId => oldVsNewPlaneIds[planeId]).ToList();
                }
            }
        }

        /// <summary>
        /// Same remapping as for balconies, applied to revolution special objects and their edges.
        /// </summary>
        private void UpdatePlaneIdsInRevolution(ConcurrentDictionary<string, RevolutionSpecialObjectDTO> revolutionSo,ConcurrentDictionary<string, string> oldVsNewPlaneIds)
        {
            foreach (var revolution in revolutionSo)
            {
                revolution.Value.PlaneIds = revolution.Value.PlaneIds.Select(planeId => oldVsNewPlaneIds[planeId]).ToList();
                foreach (var edge in revolution.Value.Edges)
                {
                    edge.Value.Planes = edge.Value.Planes.Select(planeId => oldVsNewPlaneIds[planeId]).ToList();
                }
            }
        }

        /// <summary>
        /// Plane items take their new id. A plane item whose id is not in the map is logged and
        /// removed rather than failing the open. Items of other categories are left unchanged.
        /// </summary>
        private void UpdatePlaneIdInTreeViewItems(LinkedList<TreeViewItem> treeViewItems, ConcurrentDictionary<string, string> oldVsNewPlaneIds)
        {
            List<TreeViewItem> itemsToRemove = new List<TreeViewItem>();
            foreach (var treeViewItem in treeViewItems)
            {
                if (treeViewItem.ItemType == TagCategory.Plane)
                {
                    if (oldVsNewPlaneIds.TryGetValue(treeViewItem.ItemId, out string newPlaneId))
                    {
                        treeViewItem.ItemId = newPlaneId;
                    }
                    else
                    {
                        PredictionLogger.Error($"Corrupted file data: Plane ID '{treeViewItem.ItemId}' not found in plane data collection. Removing TreeViewItem from collection.");
                        itemsToRemove.Add(treeViewItem);
                    }
                }
            }

            // Remove invalid items after iteration
            foreach (var item in itemsToRemove)
            {
                // Removal waits until enumeration has finished, because a LinkedList cannot be
                // changed while it is being enumerated.
                treeViewItems.Remove(item);
            }
        }

        /// <summary>
        /// Keeps the old id from the offset PredictionConstants.Old_VertexId_PlaneId_Span onward
        /// and puts "p" in front of it; the vertex version below does the same with "v". An id
        /// shorter than that offset makes AsSpan throw.
        /// </summary>
        private string GetNewPlaneId(string oldPlaneId) => string.Concat("p", oldPlaneId.AsSpan(PredictionConstants.Old_VertexId_PlaneId_Span));
        private string GetNewVertexId(string oldVertexId) => string.Concat("v", oldVertexId.AsSpan(PredictionConstants.Old_VertexId_PlaneId_Span));

        private void RoundVerticesTo8Decimals(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel != null && saveProjectModel.Version < new Version("5.1.0.0"))
            { 
                foreach (var threeJsVertex in saveProjectModel.ThreeJs.Vertices.Values)
                {
                    threeJsVertex.Value = threeJsVertex.Value.ToList();
                    saveProjectModel.WasModifiedByBackwardCompatibility = true;
                }

                foreach (var threeJsPlaneData in saveProjectModel.ThreeJs.PlaneDataCollection.Values)
                {
                    threeJsPlaneData.D_Map = threeJsPlaneData.D_Map;
                    threeJsPlaneData.D = threeJsPlaneData.D;
                    threeJsPlaneData.Normals = threeJsPlaneData.Normals;
                    saveProjectModel.WasModifiedByBackwardCompatibility = true;
                }
            }
        }

        private void SetCoverageOptionToDefault(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.8.0.0"))
            {
                saveProjectModel.SPLSettings.CoverageOption = CoverageOption.Absolute;
                saveProjectModel.WasModifiedByBackwardCompatibility = true;
            }
        }

        private void UpdateCGWithResistorColors(SaveProjectModel saveProjectModel)
        {
            // In VS 4.7.0.0 resistor system has been introduced. 
            // So, if there are any cabinet groups in the project with more than one cabinet having the same cabinet group, 
            // the cabinet group color will be updated to the resistor color, in which the cabinet group number is tied with.
            // For example, if there are 4 cabinets and 2 cabinet groups and 1st and 4th cabinets are in cabinet group 1 with color - red,
            // then the CG deatils will be updated with CG1 -> red and the cabinets 1 nd 4 will be with color red

            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.7.0.0"))
            {
                // CabinetGroup refers to number of cabinetgroups
                List<string> resistorColors = CGColorPicker.GetResistorColors();

                // A file without circuit group data gives an empty dictionary, so the loop below
                // does nothing.
                Dictionary<string, List<AcousticUnitCircuitGroupModel>> mechanicalIdToCgGroups =
                       saveProjectModel.AcousticUnitCircuitGroupModel
                            ?.GroupBy(x => x.UniqueMechanicalId)
                            .ToDictionary(
                                y => y.Key,
                                y => y.ToList()
                            ) ?? new Dictionary<string, List<AcousticUnitCircuitGroupModel>>();

                //loop through each mechanicalid
                foreach (var pair in mechanicalIdToCgGroups)
                {
                    foreach (var cabinet in pair.Value)
                    {
                        // Circuit ids are 1-based, and each indexes the resistor palette one
                        // lower. A circuit id shared by two cabinets, for example 1, gets
                        // resistorColors[0]. A circuit used by only one cabinet keeps its saved
                        // colour.
                        int count = pair.Value.Count(x => x.CircuitId == cabinet.CircuitId);
                        if (count > 1)
                        {
                            cabinet.Color = resistorColors[cabinet.CircuitId - 1];
                            saveProjectModel.WasModifiedByBackwardCompatibility = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Besides writing the product's off-axis V angle onto each loudspeaker, the loop records
        /// it in _offAxisVAngleByArrayIds so the ACE array upgrade in InitiateAcoustics can apply
        /// it too. Add throws if an id is recorded twice.
        /// </summary>
        private void UpdateOffAxisVAngleForOldProjects(SaveProjectModel saveProjectModel)
        {
            // In VS 4.6.0.0 off axis v angle for each array is updated, before which it was static everywhere. 
            // So, for all the projects saved with VS version less than 4.6.0.0 off axis V angle for  all the arrayinfo will be updated with static value.

            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.6.0.0"))
            {
                foreach (var systemGroup in saveProjectModel.SystemGroups)
                {
                    var extraRotations = _predictionAcousticsAPIs.GetArrayOffAxisAngles(systemGroup.LoudSpeakerSystemId);
                    foreach (var arrayInfoDto in systemGroup.LoudSpeakerDTO)
                    {
                        arrayInfoDto.OffAxisVAngle = extraRotations.OffAxisVAngle;
                        _offAxisVAngleByArrayIds.Add(arrayInfoDto.GeneratedLoudSpeakerId, arrayInfoDto.OffAxisVAngle);
                        saveProjectModel.WasModifiedByBackwardCompatibility = true;
                    }
                }
            }
        }

        private void UpdateCabinetStatesForOldProjects(SaveProjectModel saveProjectModel)
        {
            // In VS 6.0.0.0, mute solo states were moved from per cabinet to per system group.
            // Before which mute solo was stored per cabinet within each SystemGroup, now mute state is derived from LoudSpeakerProperties.IsMute.

            if (saveProjectModel != null && saveProjectModel.Version < new Version("6.0.0.0"))
            {
                // Circuit groups are grouped by mechanical id once, so each loudspeaker can find
                // its cabinets without scanning the whole list. A file without circuit groups
                // leaves the lookup null.
                var circuitGroupLookup = saveProjectModel.AcousticUnitCircuitGroupModel
                    ?.GroupBy(cg => cg.UniqueMechanicalId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                var modelNameCache = new Dictionary<string, string>();

                foreach (var systemGroup in saveProjectModel.SystemGroups)
                {
                    foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
                    {
                        List<AcousticUnitCircuitGroupModel> cabinetCircuitGroups = null;
                        circuitGroupLookup?.TryGetValue(loudSpeaker.UniqueMechanicalId, out cabinetCircuitGroups);

                        loudSpeaker.CabinetsMuteSoloStates = new List<AcousticUnitMuteSoloStateModel>();

                        // Cabinets are numbered from 1 to NoOfCabinets. Cabinet 2, for example,
                        // gets "acousticunit_2" and "uRel_2". A count of 0 leaves an empty list,
                        // but the model is still marked modified.
                        for (int i = 1; i <= loudSpeaker.NoOfCabinets; i++)
                        {
                            string acousticUnitId = $"acousticunit_{i}";
                            string unitRelativeId = $"uRel_{i}";

                            var cabinetCircuitGroup = cabinetCircuitGroups?.FirstOrDefault(cg =>
                                cg.AcousticUnitId == acousticUnitId);

                            // The display name comes from the cabinet's product when its circuit
                            // group names one, and otherwise from the system's default primary
                            // unit. Names are cached by either key, so each product or system is
                            // looked up once.
                            string modelName;
                            if (cabinetCircuitGroup != null && !string.IsNullOrEmpty(cabinetCircuitGroup.ProductId))
                            {
                                if (!modelNameCache.TryGetValue(cabinetCircuitGroup.ProductId, out modelName))
                                {
                                    modelName = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(cabinetCircuitGroup.ProductId);
                                    modelNameCache[cabinetCircuitGroup.ProductId] = modelName;
                                }
                            }
                            else
                            {
                                if (!modelNameCache.TryGetValue(systemGroup.LoudSpeakerSystemId, out modelName))
                                {
                                    modelName = _predictionAcousticsAPIs.GetDefaultPrimaryAcousticUnitName(systemGroup.LoudSpeakerSystemId);
                                    modelNameCache[systemGroup.LoudSpeakerSystemId] = modelName;
                                }
                            }

                            // Cabinets without a matching circuit group get an empty colour.
                            var color = cabinetCircuitGroup?.Color ?? string.Empty;

                            // Every cabinet takes its loudspeaker's mute state and starts
                            // unsoloed. The display name is the model name, a space and the
                            // cabinet number.
                            var muteSoloState = new AcousticUnitMuteSoloStateModel
                            {
                                AcousticUnitId = acousticUnitId,
                                UnitRelativeId = unitRelativeId,
                                DisplayName = $"{modelName}{' '}{i}",
                                LoudSpeakerId = loudSpeaker.GeneratedLoudSpeakerId,
                                IsMute = loudSpeaker.LoudSpeakerProperties.IsMute == ButtonState.On,
                                IsSolo = false,
                                Color = color
                            };

                            loudSpeaker.CabinetsMuteSoloStates.Add(muteSoloState);
                        }

                        saveProjectModel.WasModifiedByBackwardCompatibility = true;
                    }
                }
            }
        }

        private void SetMixedStateForFolders(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.5.0.0"))
            {
                HashSet<string> foldersVisited = new HashSet<string>();
                Dictionary<string, Tag> tags = saveProjectModel.ThreeJs.Tags;
                foreach (var tag in tags)
                {
                    if (tag.Value.TagCategory == TagCategory.FOLDER.ToString() && !foldersVisited.Contains(tag.Key))
                    {
                        //Store all ancestors of a folder
                        HashSet<string> ancestors = new HashSet<string>();
                        GetParentTagIdsRecursively(tag.Key, ancestors, tags);
                        // if ancestors is not empty then only we need to enter (if ancestors is empty then it means folder is not inside any folder)
                        if (ancestors.Count > 0)
                        {
                            var lastAncestor = ancestors.First();
                            var buttonState = GetTagHiddenState(lastAncestor, tags);

                            foreach (var ancestor in ancestors)
                            {
                                // it means all children have same set state so update state same as ancestor state
                                tags[ancestor].IsHidden = buttonState;
                                foldersVisited.Add(ancestor);
                            }
                            saveProjectModel.WasModifiedByBackwardCompatibility = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects parent ids upward until a tag has no parent, has the parent "t_0", or is
        /// missing from the dictionary. "t_0" itself is never added.
        /// </summary>
        void GetParentTagIdsRecursively(string tagId, HashSet<string> parentTagIds, Dictionary<string, Tag> tags)
        {
            if(tags.TryGetValue(tagId, out var tag))
            {
                var parentTagId = tag.ParentTagID;
                if(!string.IsNullOrEmpty(parentTagId) && parentTagId != "t_0")
                {
                    parentTagIds.Add(parentTagId);
                    GetParentTagIdsRecursively(parentTagId, parentTagIds, tags);
                }
            }
        }

        private void UpdateSpacingMethodForOldProjects(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.4.0.0"))
            {
                foreach (var systemGroup in saveProjectModel.SystemGroups)
                {
                    systemGroup.SpacingMethod = "Center to Center";
                    saveProjectModel.WasModifiedByBackwardCompatibility = true;
                }
            }
        }

        /// <summary>
        /// Groups aligned to the old Y axis are rotated onto the X axis. The orientation becomes
        /// -90, and each loudspeaker's horizontal angle is raised by 90 to compensate; for example,
        /// 30 becomes 120.
        /// </summary>
        private void UpdateOrientationAngleForOldProjects(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.3.0.0"))
            {
                foreach (var systemGroup in saveProjectModel.SystemGroups)
                {
                    bool isOldAxisAlignment = systemGroup.AxisAlignment.Equals(
                        Utilities.EnumHelper.GetEnumDescription<SystemGroupConstants.SymmetryAxis>(SystemGroupConstants.SymmetryAxis.YAxis));
                    if (isOldAxisAlignment)
                    {
                        systemGroup.OrientationAngle = -90;
                        foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
                        {
                            loudSpeaker.LoudSpeakerAiming.LoudSpeakerHAngle -= systemGroup.OrientationAngle;
                        }
                        systemGroup.AxisAlignment = Utilities.EnumHelper.GetEnumDescription<SystemGroupConstants.SymmetryAxis>(SystemGroupConstants.SymmetryAxis.XAxis);
                        saveProjectModel.WasModifiedByBackwardCompatibility = true;
                    }
                }
            }
        }

        /// <summary>
        /// When the children of the tag have more than one distinct hidden state, the result is
        /// Mixed. Otherwise it is On if their shared state is On, and Off for any other single
        /// state. The tag needs at least one child, because First throws on an empty grouping.
        /// </summary>
        private ButtonState GetTagHiddenState(string tagId, Dictionary<string, Tag> tags)
        {
            ButtonState hiddenState;
            var childHiddenStates = tags.Where(x => x.Value.ParentTagID == tagId).GroupBy(x => x.Value.IsHidden);
            if (childHiddenStates.Count() > 1)
            {
                hiddenState = ButtonState.Mixed;
            }
            else
            {
                hiddenState = childHiddenStates.First().Key == ButtonState.On ? ButtonState.On : ButtonState.Off;
            }
            return hiddenState;
        }

        private void UpdateSelectedIndexInTagSAndSysGrpSColorPickers(SaveProjectModel saveProjectModel)
        {
            if (saveProjectModel != null && saveProjectModel.Version < new Version("4.2.0.0"))
            {
                SetTagColorIndex(saveProjectModel);
                SetSystemGroupColorIndex(saveProjectModel);
            }
            else
            {
                TagColorPicker.SetSelectedIndex(saveProjectModel.TagColorIndex);
                ColorPicker.SetSelectedIndex(saveProjectModel.SystemGroupColorIndex);
            }
        }

        private void SetTagColorIndex(SaveProjectModel saveProjectModel)
        {
            // Only tags beyond the default ones count, and the palette index wraps around. For
            // example, with a 10-colour palette, 12 extra tags select index 2.
            int tagCount = saveProjectModel.ThreeJs.Tags.Count - PredictionConstants.DEFAULTTAGSCOUNT;
            int selectedIndex = tagCount % PredictionConstants.UNIQUETAGSCOLORCOUNT;
            TagColorPicker.SetSelectedIndex(selectedIndex);
        }

        private void SetSystemGroupColorIndex(SaveProjectModel saveProjectModel)
        {
            int systemGroupCount = saveProjectModel.SystemGroups.Count;
            // Uses the same wrap-around as the tag palette, counting system groups. For example,
            // with an 8-colour palette, 9 groups select index 1.
            int selectedIndex = systemGroupCount % PredictionConstants.UNIQUESYSTEMGROUPSCOLORCOUNT;
            ColorPicker.SetSelectedIndex(selectedIndex);
        }

        private void UpdateOffAxisAngleForOldProjects(SaveProjectModel saveProjectModel)
        {
            // In VS 3.2.0.0 off axis angle for each array is updated, before which it was static everywhere. 
            // So, for all the projects saved with VS version less than 3.2.0.0 off axis angle for  all the arrayinfo will be updated with static value.

            if (saveProjectModel != null && saveProjectModel.Version < new Version("3.2.0.0"))
            {
                foreach (var systemGroup in saveProjectModel.SystemGroups)
                {
                    var extraRotations = _predictionAcousticsAPIs.GetArrayOffAxisAngles(systemGroup.LoudSpeakerSystemId);
                    foreach (var arrayInfoDto in systemGroup.LoudSpeakerDTO)
                    {
                        arrayInfoDto.OffAxisAngle = extraRotations.OffAxisAngle;
                        saveProjectModel.WasModifiedByBackwardCompatibility = true;
                    }
                }
            }
        }

        private void UnlockPlanesAndGroupsForOldProjects(SaveProjectModel saveProjectModel)
        {
        }

        // Listening Height in Plane was updated as string in version 2.1.0.0, earlier it is boolean
        private static void HandleListeningHeightForOldProjects(SaveProjectModel saveProjectModel)
        {
            // Only audience planes whose listening height type is exactly "Seating" are rewritten.
            if (saveProjectModel != null && saveProjectModel.Version < new Version("2.1.0.0"))
            {
                foreach (var threeJsPlaneData in saveProjectModel.ThreeJs.PlaneDataCollection.Values)
                {
                    if (threeJsPlaneData.Type.Equals((int)PredictionConstants.PlaneType.Audience) && threeJsPlaneData.ListeningHeightType.Equals(SEATING))
                    {
                        threeJsPlaneData.ListeningHeightType = "Seated";
                        saveProjectModel.WasModifiedByBackwardCompatibility = true;
                    }
                }
            }
        }

        #endregion

        #region Save Project

        /// <summary>
        /// Returns "SUCCESS" or "FAILURE" and never throws. A path without the lowercase .vsyn
        /// extension does nothing and returns the initial "FAILURE". Data is collected from the
        /// stores, serialised and encrypted. The file is written only if the save lock is obtained
        /// within one second. Progress events are raised at 10, 20, 40 and 70 along the way.
        /// </summary>
        public string SaveProject(SaveProjectDTO saveProjectDTO, bool isExampleProject)
        {
            int encryptVersion = 0;
            string status = "FAILURE";
            bool lockAquired = false;
            try
            {
                if (Path.GetExtension(saveProjectDTO.FilePath).Equals(".vsyn"))
                {
                    _predictionEvents.FireFileSaveProgressChanged(this, new ProgressEventArgs { Progress = (int)ProgressValue.SaveProgress10 });
                    // Success is assumed from here on. A lock timeout or any exception later sets
                    // the status back to "FAILURE".
                    status = "SUCCESS";
                    var projectDetails = _projectSettingsData.GetProjectDetails();
                    var threeJs = _venueService.GetThreeJsDataFromVenue();

                    var treeViewItemReposi = _venueService.GetTreeViewItemsRepository();
                    var projectSettings = _projectSettingsData.GetProjectSettings();
                    _predictionEvents.FireFileSaveProgressChanged(this, new ProgressEventArgs { Progress = (int)ProgressValue.SaveProgress20 });
                    var arraysData = _arrayLoaderDataAccess.GetArraysDataFromLocal();

                    var systemGroupsIdLinkedList = _loudspeakersDataAccess.GetSystemGroupsIdLinkedList();
                    var systemGroups = _loudspeakersDataAccess.GetSystemGroupsClone(new List<string>());
                    var sPLSettings = GetSPLSettings();
                    var probesData = _probesDataAccess.GetProbes();
                    var autoSplayPoints = _autoSplayDataAccess.GetAutoSplayPoints();
                    _predictionEvents.FireFileSaveProgressChanged(this, new ProgressEventArgs { Progress = (int)ProgressValue.SaveProgress40 });
                    var arrayFrames = _mechanicsService.GetArrayFrames();
                    var arrayInputsToME = _mechanicalConfigurationService.GetAllSavedArrayInputs();
                    var presetAndCircuitGroup = _loudspeakersDataAccess.GetAllPresetsAndCircuitGroup();
                    var splvsDistanceSettings = _splodDataAccess.GetSplvsDistanceSettings();
                    var acousticUnitsCircuitGroups = _loudspeakersDataAccess.GetAllAcousticUnitsCircuitGroups();
                    var filtersData = _newArrayLoaderService.GetFiltersDataForAllArrays();
                    var raysShadowing = _acoustic2dCommonSettings.GetRaysShadowing();

                    // Every save is stamped 6.2.0.0. OpenProject compares against this same value,
                    // so files from a newer build are refused instead of being read with missing
                    // data.
                    SaveProjectModel saveProjectModel = new()
                    {
                        Version = new Version("6.2.0.0"),
                        ImageData = saveProjectDTO.ImageData,
                        Description = projectDetails.Comments,
                        ProjectDetails = projectDetails,
                        ThreeJs = threeJs,
                        VenueTreeViewItemsRepository = treeViewItemReposi,
                        ProjectSettings = projectSettings,
                        SystemGroupsIdLinkedList = systemGroupsIdLinkedList,
                        SystemGroups = systemGroups,
                        SPLSettings = sPLSettings,
                        ProbesData = probesData,
                        AutoSplayPoints = autoSplayPoints,
                        ArrayFrames = arrayFrames,
                        ArrayInputsToME = arrayInputsToME,
                        PresetAndCircuitGroup = presetAndCircuitGroup,
                        SplvsDistanceSettings = splvsDistanceSettings,
                        AcousticUnitCircuitGroupModel = acousticUnitsCircuitGroups,
                        FiltersData = filtersData,
                        RayShadowing = raysShadowing,
                        AccessedDateUTC = DateTime.UtcNow,
                        AceArraysDto = arraysData,
                        TagColorIndex = TagColorPicker.GetSelectedIndex(),
                        SystemGroupColorIndex = ColorPicker.GetSelectedIndex()
                    };

                    // TypeNameHandling.Auto writes type names for values whose runtime type
                    // differs from the declared type. This lets polymorphic members be read back
                    // as the same concrete types.
                    var serializerSettings = new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.Auto,
                    };
                    // The model is serialised before the lock is taken, so only the QR, encryption
                    // and file-write steps are serialised.
                    var strJsonString = JsonConvert.SerializeObject(saveProjectModel, serializerSettings);
                    _predictionEvents.FireFileSaveProgressChanged(this, new ProgressEventArgs { Progress = (int)ProgressValue.SaveProgress70 });
                    // TryEnter with a timeout means a second concurrent save gives up after one
                    // second instead of blocking; lockAquired tells the finally block whether Exit
                    // is needed.
                    lockAquired = Monitor.TryEnter(_lockFileSave, TimeSpan.FromSeconds(1));
                    if (lockAquired)
                    {
                        // The QR codes are renumbered in place before being stored as the
                        // container's QRData.
                        var serializedElementQRCode = _qrCodeService.GetQRCode(null, true);
                        List<string> qrCodes = serializedElementQRCode.Select(x => x.QRCode).ToList();
                        UpdateECCAndGroupNumberAndTotalGroups(qrCodes);

                        // The encryption reports which scheme version it used; that number is
                        // stored next to the encrypted data so it can be read back.
                        var strEncryptedProjectData =
                            Hasher.EncryptStringData(strJsonString, out encryptVersion);
                        var createdDateUTC = DateTime.UtcNow.ToString(FILESAVEDATEFORMAT);
                        var modifiedDateUTC = createdDateUTC;

                        // When overwriting an existing file, its file-system creation time is kept
                        // as the created date. The modified date is always the time of this save.
                        if (File.Exists(saveProjectDTO.FilePath))
                        {
                            createdDateUTC = File.GetCreationTimeUtc(saveProjectDTO.FilePath).ToString(FILESAVEDATEFORMAT);
                        }

                        // The outer container stays plain JSON: file type, container version 1,
                        // readable author and date metadata, the encrypted project payload, the
                        // SGF export and the QR codes. Only the project payload is encrypted.
                        SaveProjectModelNew saveProjectModelNew = new()
                        {
                            FileType = FILETYPE,
                            ContainerVersion = 1,
                            FilePickerData = new FilePickerData()
                            {
                                Author = projectDetails.Author,
                                Creator = CREATOR,
                                Comment = projectDetails.Comments,
                                UTCDateCreated = createdDateUTC,
                                UTCDateModified = modifiedDateUTC
                            },
                            ProjectData = new ProjectData()
                            {
                                Encrypted = true,
                                EncryptVersion = encryptVersion,
                                Data = strEncryptedProjectData
                            },
                            SgfData = new SgfData()
                            {
                                Data = _exportService.GetSgf()
                            },
                            QRData = qrCodes
                        };
                        string strFileData = JsonConvert.SerializeObject(saveProjectModelNew, serializerSettings);
                        // WriteAllText replaces the whole file in one call. The recent-projects
                        // entry is only updated after the write has succeeded.
                        File.WriteAllText(saveProjectDTO.FilePath, strFileData);
                        string scaledImage = GetScaledImage(saveProjectDTO.FilePath, saveProjectDTO.ImageData);
                        _userprojects.AddProject(saveProjectDTO.FilePath, saveProjectDTO.VenueName, scaledImage,
                            projectDetails.Comments, saveProjectModel.AccessedDateUTC, isExampleProject, isImageScaled: true);
                    }
                    else
                    {
                        // A lock timeout leaves the file on disk unchanged.
                        PredictionLogger.Error("Lock not aquired for saving the file. So aborting SaveProject");
                        status = "FAILURE";
                    }
                }
            }
            catch (Exception ex)
            {
                status = "FAILURE";

                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            finally
            {
                // The lock is released only when it was actually acquired, including when an
                // exception was thrown after TryEnter.
                if (lockAquired)
                {
                    Monitor.Exit(_lockFileSave);
                }
            }

            return status;
        }

        /// <summary>
        /// Rewrites fields 1 to 3 of each comma-separated QR code in place: ECC becomes "1", then
        /// the group number and the total. Codes that are empty or have four fields or fewer are
        /// left unchanged. The total still counts every entry, and only rewritten codes advance the
        /// group number. For example, with three codes where the second is empty, the first becomes
        /// group 1 of 3 and the third group 2 of 3.
        /// </summary>
        private void UpdateECCAndGroupNumberAndTotalGroups(List<string> qrCodes)
        {
            if (qrCodes == null || qrCodes.Count == 0)
            {
                return;
            }

            var totalGroups = qrCodes.Count.ToString();
            int groupNumber = 1;
            for (int i = 0; i < qrCodes.Count; i++)
            {
                if (!string.IsNullOrEmpty(qrCodes[i]))
                {
                    string[] tempStrs = qrCodes[i].Split(',');
                    if (tempStrs.Length > 3)
                    {
                        tempStrs[1] = @"1"; //set the ECC to be 1
                        tempStrs[2] = groupNumber.ToString(); //set the group number
                        tempStrs[3] = totalGroups; //set the total groups
                        qrCodes[i] = String.Join(",", tempStrs);
                        groupNumber++;
                    }
                }
            }
        }

        /// <summary>
        /// Public access to the same SPL settings snapshot that SaveProject stores in the file.
        /// </summary>
        public SPLSettings GetSplSettings()
        {
            return GetSPLSettings();
        }

        /// <summary>
        /// Collects the 3D and 2D map planes, direct SPL, delay spread, 2D mapping settings and
        /// coverage option into one object. This is the counterpart of the SPL section of
        /// InitiateAcoustics, which pushes the same fields back into their stores.
        /// </summary>
        private SPLSettings GetSPLSettings()
        {
            var directMapPlanesDto = _directSPLDataAccess.GetMapPlanes();
            var meldavelMapPlanesDto = _meldavelMappingDataAccess.GetMapPlanes();
            var directSPLSetting = _directSPLDataAccess.GetDirectSPLSettings();
            var delaySpreadSettings = _delaySpreadDataAccess.GetDelaySpreadSettings();
            var meldavelSetting = _meldavelMappingDataAccess.GetMeldavelMappingSettings();
            CoverageOption coverageOption = _coverageService.GetImpactPointsOption();
            SPLSettings sPLSettings = new()
            {
                MapPlanes3d = directMapPlanesDto,
                MapPlanes2d = meldavelMapPlanesDto,
                DirectSPLSettingsDTO = directSPLSetting,
                DelaySpreadSettings = delaySpreadSettings,
                Meldavel2dMappingSettings = meldavelSetting,
                CoverageOption = coverageOption
            };
            return sPLSettings;
        }

        #endregion

        #region Projects

        /// <summary>
        /// Only removes the entry from the user projects list through the access layer.
        /// </summary>
        public void DeleteProject(string filePath)
        {
            _userprojects.DeleteProject(filePath);
        }

        public PasteStateDTO GetPasteStateDisabled()
        {
            return _operationsService.GetPasteStateDisabled();
        }

        /// <summary>
        /// Returns stored thumbnails in the current dashboard order. The projects list is read
        /// before GetAllProjects prunes entries whose files are missing, and only projects that
        /// survive the pruning and are still found in that list produce an entry.
        /// </summary>
        public List<ProjectImageData> GetSortedProjectsImageData()
        {
            var projects = _userprojects.GetProjects();
            var sortBy = _userprojects.GetProjectsSortBy();
            var orderBy = _userprojects.GetProjectsOrderBy();

            var allProjects = GetAllProjects();
            var sortedProjects = SortProjects(allProjects, sortBy, orderBy);

            List<ProjectImageData> projectImageDataList = new();
            foreach (var sortedProject in sortedProjects)
            {
                var project = projects.FirstOrDefault(p => p.FilePath == sortedProject.FilePath);
                if (project != null)
                {
                    projectImageDataList.Add(new ProjectImageData
                    {
                        FilePath = sortedProject.FilePath,
                        ImageData = project.ImageData
                    });
                }
            }

            return projectImageDataList;
        }

        /// <summary>
        /// Scales thumbnails in parallel and writes the result back into each passed item. Stored
        /// images already marked scaled are copied into the item instead. Newly scaled images are
        /// stored on the project entry and the entry is marked scaled. Items with no image, or with
        /// no stored project, are left untouched. A scaling failure leaves the original image in
        /// the item.
        /// </summary>
        public void ScaleAndUpdateProjectImage(List<ProjectImageData> projectsImageData)
        {
            if (projectsImageData == null || projectsImageData.Count == 0)
            {
                return;
            }

            Parallel.ForEach(projectsImageData, projectImageData =>
            {
                if (string.IsNullOrEmpty(projectImageData.ImageData))
                {
                    return;
                }

                var project = _userprojects.GetProject(projectImageData.FilePath);
                if (project == null)
                {
                    return;
                }

                if (!project.IsImageScaled)
                {
                    try
                    {
                        string scaledImage = ScaleImageToThumbnail(projectImageData.ImageData, AppSettingsHelper.ProjectThumbnailMaxDimension);
                        project.IsImageScaled = true;
                        project.ImageData = scaledImage;
                        projectImageData.ImageData = scaledImage;
                    }
                    catch (Exception ex)
                    {
                        PredictionLogger.Error(ex, $"Failed to scale image for {projectImageData.FilePath}, sending original");
                    }
                }
                else
                {
                    projectImageData.ImageData = project.ImageData;
                }
            });
     
        }

        /// <summary>
        /// Accepts raw base64 or a data URI. The MIME type is taken from the header when it
        /// contains "image/" followed by a ';', and image/png is assumed otherwise. An image
        /// already within maxDimension on both sides is returned exactly as given. Larger images
        /// are returned as a data URI.
        /// </summary>
        private string ScaleImageToThumbnail(string base64Image, int maxDimension)
        {
            string imageDataOnly = base64Image;
            string contentType = "image/png";

            if (base64Image.StartsWith("data:"))
            {
                var commaIndex = base64Image.IndexOf(',');
                if (commaIndex > 0)
                {
                    var headerPart = base64Image.Substring(0, commaIndex);
                    imageDataOnly = base64Image.Substring(commaIndex + 1);

                    if (headerPart.Contains("image/"))
                    {
                        var mimeStart = headerPart.IndexOf("image/");
                        var mimeEnd = headerPart.IndexOf(';', mimeStart);
                        if (mimeEnd > mimeStart)
                        {
                            contentType = headerPart.Substring(mimeStart, mimeEnd - mimeStart);
                        }
                    }
                }
            }

            // Convert.FromBase64String throws on malformed data. Callers catch that and fall back
            // to the original image.
            var imageBytes = Convert.FromBase64String(imageDataOnly);
            using (var image = new MagickImage(imageBytes))
            {
                var originalWidth = (int)image.Width;
                var originalHeight = (int)image.Height;

                if (originalWidth <= maxDimension && originalHeight <= maxDimension)
                {
                    return base64Image;
                }

                // One factor, the smaller of the two ratios, keeps the aspect ratio. For example,
                // 1600×900 with a maximum of 400 gives factor 0.25 and a 400×225 result. The
                // integer casts round down.
                var scaleFactor = Math.Min((double)maxDimension / originalWidth, (double)maxDimension / originalHeight);
                var newWidth = (int)(originalWidth * scaleFactor);
                var newHeight = (int)(originalHeight * scaleFactor);

                image.Resize((uint)newWidth, (uint)newHeight);
                // Quality 90 is set before ToByteArray, so it applies to the encoded output.
                image.Quality = 90;

                var scaledBytes = image.ToByteArray();
                var scaledBase64 = Convert.ToBase64String(scaledBytes);

                return $"data:{contentType};base64,{scaledBase64}";
            }
        }

        /// <summary>
        /// Defaults for a project whose file has no stored details: the author is the
        /// operating-system user name, the date is local time, and the location is empty. Both
        /// flags are on, so the name follows the file name and the date follows system settings.
        /// </summary>
        public ProjectDetailsDto GetProjectDetailsOnNewProject(string projectName, string comments)
        {
            ProjectDetailsDto projectDetails = new ProjectDetailsDto
            {
                Author = Environment.UserName,
                Comments = comments,
                Date = DateTime.Now,
                Location = string.Empty,
                ProjectName = projectName,
                SetDateUsingSystemSettings = true,
                UseFileNameAsProjectName = true
            };
            return projectDetails;
        }

        /// <summary>
        /// Builds the DTO from the stored entry, including its image and description. The path must
        /// be registered in the user projects list, because the stored entry's fields are read
        /// without a null check. The DTO is null when the file itself no longer exists.
        /// </summary>
        public ProjectsDTO GetProject(string filePath)
        {
            var project = _userprojects.GetProject(filePath);
            return GetProject(filePath, project.Description, project.AccessedDate, project.IsExampleProject, project.ImageData);
        }

        public string GetProjectsSortBy()
        {
            return _userprojects.GetProjectsSortBy();
        }

        public string GetProjectsOrderBy()
        {
            return _userprojects.GetProjectsOrderBy();
        }

        /// <summary>
        /// The parameters come in the order orderBy then sortBy. A null or empty value leaves the
        /// stored setting unchanged.
        /// </summary>
        public void SetRecentProjectsSortByAndOrderBy(string orderBy, string sortBy)
        {
            if (!string.IsNullOrEmpty(orderBy))
            {
                _userprojects.SetProjectsOrderBy(orderBy);
            }

            if (!string.IsNullOrEmpty(sortBy))
            {
                _userprojects.SetProjectsSortBy(sortBy);
            }
        }

        /// <summary>
        /// Keeps every saved preset and adds the current product defaults for any unit product that
        /// has no saved preset for the same array, tagged with that array's mechanical id. For
        /// example, if m1 saved products A and B and the defaults list A, B and C, then only C is
        /// added for m1. Each mechanical id is processed once, using the first group it appears in.
        /// A null input returns the saved list, or an empty list when that is null too.
        /// </summary>
        private List<PresetAndCircuitGroupingModel> MergePresetsWithCurrentDefaults(
            List<PresetAndCircuitGroupingModel> savedPresets,
            List<SystemGroupDTO> systemGroups)
        {
            if (savedPresets == null || systemGroups == null)
            {
                return savedPresets ?? new List<PresetAndCircuitGroupingModel>();
            }

            var mergedPresets = new List<PresetAndCircuitGroupingModel>(savedPresets);

            var savedPresetsByMechId = savedPresets
                .GroupBy(p => p.UniqueMechanicalId)
                .ToDictionary(g => g.Key, g => g.ToList());
            var processedMechanicalIds = new HashSet<string>();

            foreach (var systemGroup in systemGroups)
            {
                if (systemGroup.LoudSpeakerDTO == null)
                {
                    continue;
                }

                foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
                {
                    var uniqueMechanicalId = loudSpeaker.UniqueMechanicalId;

                    if (string.IsNullOrEmpty(uniqueMechanicalId) || processedMechanicalIds.Contains(uniqueMechanicalId))
                    {
                        continue;
                    }

                    processedMechanicalIds.Add(uniqueMechanicalId);

                    // The current defaults are fetched per array from the system id and
                    // configuration, so presets added to a product after the file was saved appear
                    // on load.
                    var currentPresets = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(
                        systemGroup.LoudSpeakerSystemId,
                        systemGroup.Configuration,
                        false);

                    if (currentPresets == null || !currentPresets.Any())
                    {
                        continue;
                    }

                    savedPresetsByMechId.TryGetValue(uniqueMechanicalId, out var savedPresetForThisArray);
                    var savedProductIds = new HashSet<string>();
                    if (savedPresetForThisArray != null)
                    {
                        foreach (var p in savedPresetForThisArray)
                        {
                            savedProductIds.Add(p.ProductId);
                        }
                    }

                    foreach (var currentPreset in currentPresets)
                    {
                        if (!savedProductIds.Contains(currentPreset.ProductId))
                        {
                            PresetAndCircuitGroupingModel newPreset = new PresetAndCircuitGroupingModel
                            {
                                ProductId = currentPreset.ProductId,
                                SpeakerName = currentPreset.SpeakerName,
                                Preset = currentPreset.Preset,
                                CircuitGroup = currentPreset.CircuitGroup,
                                PossibleCircuitGrouping = currentPreset.PossibleCircuitGrouping,
                                PossiblePresets = currentPreset.PossiblePresets,
                                PossiblePresetsIds = currentPreset.PossiblePresetsIds,
                                UniqueMechanicalId = uniqueMechanicalId,
                                AmplificationMode = currentPreset.AmplificationMode,
                                PossibleAmplificationModes = currentPreset.PossibleAmplificationModes,
                                AcousticUnitType = currentPreset.AcousticUnitType
                            };
                            mergedPresets.Add(newPreset);
                        }
                    }
                }
            }

            return mergedPresets;
        }

        #endregion


    }
}
