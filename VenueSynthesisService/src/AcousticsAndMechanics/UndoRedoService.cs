/*
 * Records and restores undo/redo snapshots for two kinds of page state kept in an IUndoRedo store
 * keyed by page-type strings. Venue state, for page "1", is the ThreeJs data, a cloned tree view
 * repository and the global plane errors. Acoustic state, for pages "2" and "3", is the acoustics
 * data and the global mechanical errors. Undo and redo fetch a snapshot from the store, copy it
 * into the caller's UndoRedoData, reset the matching errors in GlobalErrorTray, and then clear and
 * rebuild storage through the venue or acoustics service. Their results are reported as "SUCCESS"
 * or "FAILURE" strings, and exceptions are logged rather than thrown.
 */
using PredictionDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.UndoRedoDTO;
using PredictionDTO.Venue;
using PredictionMechanicalConfiguration;
using PredictionSnapshots.Interfaces;
using PredictionSnapshots.PredictionUndoRedo;
using System;
using System.Collections.Generic;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public class UndoRedoService : IUndoRedoService
    {
        private readonly IVenueService _venueService;
        private readonly IAcousticsService _acousticsService;
        /// <summary>
        /// This class only builds the data the store keeps and applies the data it hands back.
        /// </summary>
        private readonly IUndoRedo _undoRedo;
        public UndoRedoService(IVenueService venueService, IAcousticsService acousticsService, IUndoRedo undoRedo)
        {
            _venueService = venueService;
            _acousticsService = acousticsService;
            _undoRedo = undoRedo;
        }

        /// <summary>
        /// Passes the page type straight to the store; the default empty string is also what
        /// CreateUndoRedoBaseSnapshot uses.
        /// </summary>
        public void ClearUndoRedo(string pageType = "")
        {
            _undoRedo.ClearUndoRedoSnapshot(pageType);
        }

        public void CreateUndoRedoBaseSnapshot()
        {
            // Clearing first lets the base snapshots below start a new history: one for venue page
            // "1", then one for acoustics page "2". Page "3" gets no base snapshot here.
            _undoRedo.ClearUndoRedoSnapshot("");
            CreateBaseSnapshotForVenue();
            CreateBaseSnapshotForAcoustic();
        }

        private void CreateBaseSnapshotForAcoustic()
        {
            _undoRedo.CreateBaseSnapShot(GetAcousticUndoRedoData(), "2");
        }

        private void CreateBaseSnapshotForVenue()
        {
            _undoRedo.CreateBaseSnapShot(GetVenueUndoRedoData(), "1");
        }

        private VenueUndoRedoData GetVenueUndoRedoData()
        {
            VenueUndoRedoData venueUndoRedoData = new VenueUndoRedoData
            {
                ThreeJs = _venueService.GetThreeJsDataFromVenue(),
                VenueTreeViewItemsRepository = GetClonedTreeviewRepository(_venueService.GetTreeViewItemsRepository()),
                PlaneErrors = GlobalErrorTray.GetPlaneErrors()
            };
            return venueUndoRedoData;
        }

        private Dictionary<string, LinkedList<TreeViewItem>> GetClonedTreeviewRepository(Dictionary<string, LinkedList<TreeViewItem>> dictionary)
        {
            // Builds a new dictionary with the same keys and new linked lists holding each item's
            // Clone() in the same order, so later changes to the live lists do not reach the
            // snapshot. An empty repository yields an empty dictionary.
            Dictionary<string, LinkedList<TreeViewItem>> venueItemsRepository = new Dictionary<string, LinkedList<TreeViewItem>>();
            foreach (var node in dictionary)
            {
                LinkedList<TreeViewItem> clonedValues = new LinkedList<TreeViewItem>();

                foreach (var linkedValue in node.Value)
                {
                    clonedValues.AddLast((TreeViewItem)linkedValue.Clone());
                }
                venueItemsRepository.Add(node.Key, clonedValues);
            }
            return venueItemsRepository;
        }

        private AcousticUndoRedoData GetAcousticUndoRedoData()
        {
            AcousticUndoRedoData acousticUndoRedoData = new AcousticUndoRedoData
            {
                AcousticsData = _acousticsService.GetAcousticsData(),
                MechanicalErrors = GlobalErrorTray.GetMechanicalErrors()
            };
            return acousticUndoRedoData;
        }

        public UndoRedoStateDTO CreateNewSnapshot(string pageType, string userAction)
        {
            UndoRedoStateDTO undoRedoStateDTO = null;
            // Only "1" takes venue data; every other page type, including "3", null or unknown
            // values, takes an acoustics snapshot.
            if ("1" == pageType)
            {
                undoRedoStateDTO = _undoRedo.CreateNewSnapshot(GetVenueUndoRedoData(), userAction, pageType);
            }
            else
            {
                undoRedoStateDTO = _undoRedo.CreateNewSnapshot(GetAcousticUndoRedoData(), userAction, pageType);
            }
            return undoRedoStateDTO;
        }

        public string RedoTransaction(UndoRedoData undoRedoData, int customActionIndex)
        {
            // Stays "FAILURE" when the page type is not "1", "2" or "3", when the store reports no
            // redo, which leaves undoRedoData untouched, or when any step throws.
            string result = "FAILURE";
            try
            {
                UndoRedoStateDTO undoRedoStateDTO = null;
                if (undoRedoData.PageType == "1")
                {
                    VenueUndoRedoData venueData = new();
                    // The store fills venueData and undoRedoStateDTO through out; they are read
                    // only when it reports success.
                    bool isSuccess = _undoRedo.Redo(undoRedoData.PageType, customActionIndex, out venueData, out undoRedoStateDTO);
                    if (isSuccess)
                    {
                        undoRedoData.ThreeJsData = venueData.ThreeJs;
                        undoRedoData.VenueTreeViewItemsRepository = venueData.VenueTreeViewItemsRepository;
                        GlobalErrorTray.ResetPlaneErrorsOnUndoRedo(venueData.PlaneErrors);
                        undoRedoData.UndoRedoStateDTO = undoRedoStateDTO;
                        // Storage is cleared and rebuilt from the snapshot. If this throws,
                        // "FAILURE" is returned.
                        UpdateVenueDB(undoRedoData.ThreeJsData, undoRedoData.VenueTreeViewItemsRepository);
                        result = "SUCCESS";
                    }
                }
                else if (undoRedoData.PageType == "2" || undoRedoData.PageType == "3")
                {
                    // Pages "2" and "3" share the acoustic snapshot shape and the same restore
                    // steps.
                    AcousticUndoRedoData acousticData = new();
                    bool isSuccess = _undoRedo.Redo(undoRedoData.PageType, customActionIndex, out acousticData, out undoRedoStateDTO);
                    if (isSuccess)
                    {
                        undoRedoData.AcousticsData = acousticData.AcousticsData;
                        // The error tray is reset before storage is rebuilt, so if UpdateAcoustics
                        // throws, the tray and undoRedoData already hold the snapshot's values
                        // while "FAILURE" is returned.
                        GlobalErrorTray.ResetMechanicalErrorsOnUndoRedo(acousticData.MechanicalErrors);
                        undoRedoData.UndoRedoStateDTO = undoRedoStateDTO;
                        UpdateAcousticsDB(undoRedoData.AcousticsData);
                        result = "SUCCESS";
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged and not rethrown.
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }

            return result;
        }

        public string Undo(UndoRedoData undoRedoData, int customActionIndex)
        {
            // Follows RedoTransaction step for step but calls the store's Undo, with the same
            // failure cases.
            string result = "FAILURE";
            try
            {
                UndoRedoStateDTO undoRedoStateDTO = null;
                if (undoRedoData.PageType == "1")
                {
                    VenueUndoRedoData venueData = new();
                    bool isSuccess = _undoRedo.Undo(undoRedoData.PageType, customActionIndex, out venueData, out undoRedoStateDTO);
                    if (isSuccess)
                    {
                        undoRedoData.ThreeJsData = venueData.ThreeJs;
                        undoRedoData.VenueTreeViewItemsRepository = venueData.VenueTreeViewItemsRepository;
                        GlobalErrorTray.ResetPlaneErrorsOnUndoRedo(venueData.PlaneErrors);
                        undoRedoData.UndoRedoStateDTO = undoRedoStateDTO;
                        UpdateVenueDB(undoRedoData.ThreeJsData, undoRedoData.VenueTreeViewItemsRepository);
                        result = "SUCCESS";
                    }
                }
                else if (undoRedoData.PageType == "2" || undoRedoData.PageType == "3")
                {
                    AcousticUndoRedoData acousticData = new();
                    bool isSuccess = _undoRedo.Undo(undoRedoData.PageType, customActionIndex, out acousticData, out undoRedoStateDTO);
                    if (isSuccess)
                    {
                        undoRedoData.AcousticsData = acousticData.AcousticsData;
                        GlobalErrorTray.ResetMechanicalErrorsOnUndoRedo(acousticData.MechanicalErrors);
                        undoRedoData.UndoRedoStateDTO = undoRedoStateDTO;
                        UpdateAcousticsDB(undoRedoData.AcousticsData);
                        result = "SUCCESS";
                    }
                }
            }
            catch (System.Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }
            return result;
        }

        private void UpdateAcousticsDB(AcousticsDTO acousticsDTO)
        {
            // Existing acoustics are cleared first, and then the snapshot's data is written.
            _acousticsService.ClearAcoustics();
            _acousticsService.UpdateAcoustics(acousticsDTO);
        }

        private void UpdateVenueDB(ThreeJs threeJs, Dictionary<string, LinkedList<TreeViewItem>> venueTreeViewItemsRepository)
        {
            // Venue storage is cleared first, then rebuilt from the snapshot's ThreeJs data and
            // tree view repository.
            _venueService.ClearVenue();
            _venueService.CreateVenue(threeJs, venueTreeViewItemsRepository);
        }

        public UndoRedoStateDTO GetUndoRedoDetailsForActiveTab(string pageType)
        {
            return _undoRedo.GetUndoRedoDetailsForActiveTab(pageType);
        }

        public UndoRedoData GetCurrentSnapshot()
        {
            // Reads the store's current venue ("1") and acoustics ("2") snapshots; page "3" is not
            // read.
            _undoRedo.GetCurrentSnapshot("1", out VenueUndoRedoData venueUndoRedoData);
            _undoRedo.GetCurrentSnapshot("2", out AcousticUndoRedoData acousticUndoRedoData);
            // The null-conditionals leave a field null when its snapshot is missing; the first
            // argument is always string.Empty and the third always null.
            UndoRedoData undoRedoData = new(
                string.Empty,
                venueUndoRedoData?.ThreeJs,
                null,
                acousticUndoRedoData?.AcousticsData
                );
            return undoRedoData;
        }
    }
}
