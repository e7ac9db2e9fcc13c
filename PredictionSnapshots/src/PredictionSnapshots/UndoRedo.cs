/*
 * Routes each undo/redo call to a page-specific implementation resolved from the service provider
 * on every call. Page type "1" and any unrecognized value go to IVenueUndoRedo, while "2" and "3"
 * go to IAcousticUndoRedo. Each public method forwards its arguments unchanged and returns the
 * implementation's result. When the service is not registered, GetService yields null and the
 * method does nothing, leaving false, null or default outputs.
 */
using Microsoft.Extensions.DependencyInjection;
using PredictionDTO.FEResponse;
using PredictionSnapshots.Interfaces;
using PredictionSnapshots.PredictionUndoRedo;
using System;
using System.Collections.Generic;
using Utilities;

namespace PredictionSnapshots;

public class UndoRedo : IUndoRedo
{
    private readonly IServiceProvider _serviceProvider;

    public UndoRedo(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void ClearUndoRedoSnapshot(string pageType = Constants.STR_EMPTY)
    {
        IUndoRedo undoRedo;
        // A non-empty page type clears only its own implementation. An empty one clears pages "1"
        // and "2", which together reach both the venue and acoustic implementations.
        if(!String.IsNullOrEmpty(pageType))
        {
            undoRedo = GetUndoRedoType(pageType);
            undoRedo?.ClearUndoRedoSnapshot(pageType);
        }
        else
        {
            List<string> pages = new List<string> {"1","2"};
            foreach (var page in pages)
            {
                undoRedo = GetUndoRedoType(page);
                undoRedo?.ClearUndoRedoSnapshot(page);
            }
        }
    }

    private IUndoRedo GetUndoRedoType(string pageType)
    {
        IUndoRedo undoRedo;

        switch (pageType)
        {
            case "1":
                undoRedo = _serviceProvider.GetService<IVenueUndoRedo>();
                break;

            case "2":
            case "3":
                undoRedo = _serviceProvider.GetService<IAcousticUndoRedo>();
                break;

            // Unknown or empty page types fall back to venue undo/redo instead of returning null.
            default:
                undoRedo = _serviceProvider.GetService<IVenueUndoRedo>();
                break;
        }

        return undoRedo;
    }

    public void CreateBaseSnapShot<T>(T data, string pageType)
    {
        IUndoRedo undoRedo = GetUndoRedoType(pageType);
        undoRedo?.CreateBaseSnapShot(data, pageType);
    }

    public UndoRedoStateDTO CreateNewSnapshot<T>(T obj, string userAction, string pageType)
    {
        // Stays null when no implementation is registered, so callers must handle a null state.
        UndoRedoStateDTO undoRedoStateDTO = null;
        IUndoRedo undoRedo = GetUndoRedoType(pageType);

        if(undoRedo != null)
        {
            undoRedoStateDTO = undoRedo.CreateNewSnapshot(obj, userAction, pageType);
        }

        return undoRedoStateDTO;
    }

    public UndoRedoStateDTO GetUndoRedoDetailsForActiveTab(string pageType)
    {
        UndoRedoStateDTO undoRedoStateDTO = null;
        IUndoRedo undoRedo = GetUndoRedoType(pageType);

        if (undoRedo != null)
        {
            undoRedoStateDTO = undoRedo.GetUndoRedoDetailsForActiveTab(pageType);
        }

        return undoRedoStateDTO;
    }

    public bool Redo<T>(string pageType, int customActionIndex, out T data, out UndoRedoStateDTO undoRedoStateDTO)
    {
        bool result = false;
        // The out parameters are set first because C# requires them to be assigned on every path,
        // including when no implementation resolves.
        data = default;
        undoRedoStateDTO = null;

        IUndoRedo undoRedo = GetUndoRedoType(pageType);

        if (undoRedo != null)
        {
            result = undoRedo.Redo(pageType, customActionIndex, out data, out undoRedoStateDTO );
        }

        return result;
    }

    public bool Undo<T>(string pageType, int customActionIndex, out T data, out UndoRedoStateDTO undoRedoStateDTO)
    {
        bool result = false;
        data = default;
        undoRedoStateDTO = null;

        IUndoRedo undoRedo = GetUndoRedoType(pageType);

        if (undoRedo != null)
        {
            result = undoRedo.Undo(pageType, customActionIndex, out data, out undoRedoStateDTO);
        }

        return result;
    }

    public void GetCurrentSnapshot<T>(string pageType, out T data)
    {
        // data stays default when nothing resolves. Otherwise the implementation overwrites it,
        // with null when no snapshot is stored at its current position.
        data = default;

        IUndoRedo undoRedo = GetUndoRedoType(pageType);

        if (undoRedo != null)
        {
            undoRedo.GetCurrentSnapshot(pageType, out data);
        }
    }
}
