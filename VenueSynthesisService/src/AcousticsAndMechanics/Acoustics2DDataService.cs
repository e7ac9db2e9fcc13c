/*
 * Keeps per-array 2D acoustics results in memory, keyed by array id, in a concurrent dictionary
 * whose values are mutable cache objects. An entry exists only after AddUpdate2DPlanesAndRaysData
 * stores planes-and-rays data for that id. The SPL OD and probe setters fill fields on that
 * existing entry and return false without storing anything when it is absent. The Try getters copy
 * fields from the entry and report through their bool whether there was data. Clearing can drop
 * whole entries or null out single SPL OD fields.
 */
using PredictionDTO.AcousticsDTO;
using VenueSynthesisService.Interfaces;
using VenueSynthesisDataAccess.Acoustics2D;
using System.Collections.Concurrent;

namespace VenueSynthesisService.AcousticsAndMechanics;


public class Acoustics2DDataService : IAcoustics2DDataService
{
    /// <summary>
    /// One cache object per array id; the dictionary makes adding and removing entries thread-safe,
    /// but the SPL OD and probe fields on an entry are changed in place without locking.
    /// </summary>
    private ConcurrentDictionary<string, Acoustics2DACEResponseDataCache> _spl2DDataCollection = new ConcurrentDictionary<string, Acoustics2DACEResponseDataCache>();

    public void ClearAll2DData(List<string> arrayIds)
    {
        // An empty list means every array is cleared; otherwise only the listed ids are removed,
        // and ids with no entry are ignored.
        if (arrayIds.Count == 0)
        {
            _spl2DDataCollection.Clear();
        }
        else
        {
            foreach (var item in arrayIds)
            {
                _spl2DDataCollection.TryRemove(item, out _);
            }
        }
    }

    public bool TryGet2DPlanesAndRaysData(string arrayId, 
        out Acoustic2DPlanesToFE? acoustic2DPlanesToFE)
    {
        bool result = false;
        acoustic2DPlanesToFE = null;

        // Returns true whenever the id has an entry, since every entry is created from
        // planes-and-rays data.
        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse))
        {
            result = true;
            acoustic2DPlanesToFE = acoustics2DACEResponse.Acoustics2DAceResponse;
        }
        return result;
    }
    public bool TryGetSPLODFreqRangeData(string arrayId,
        out SplOdResponseToFE? splOdAceResponseRange)
    {
        bool result = false;
        splOdAceResponseRange = null;

        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse) &&
            acoustics2DACEResponse.SplOdAceRangeResponse != null)
        {
            result = true;
            splOdAceResponseRange = acoustics2DACEResponse.SplOdAceRangeResponse;
        }

        return result;
    }
    public bool TryGetSPLODIndFrequencies(string arrayId,
        out SplOdResponseToFE? splOdAceResponseIndFrequencies)
    {
        bool result = false;
        splOdAceResponseIndFrequencies = null;

        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse) &&
            acoustics2DACEResponse.SplOdAceIndFrequenciesResponse != null)
        {
            result = true;
            splOdAceResponseIndFrequencies = acoustics2DACEResponse.SplOdAceIndFrequenciesResponse;
        }

        return result;
    }
    public bool TryGetProbesData(string arrayId,
        IEnumerable<string> probeIds,
        out ProbesACEResponse? probesACEResponse)
    {
        bool result = false;
        probesACEResponse = null;

        // The result is a new object that shares F and the per-probe lists with the cache, not
        // copies. For example, if the cache holds probes "a" and "b" and the request is ["b",
        // "c"], FRF holds only "b" and the method returns true.
        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse) &&
            acoustics2DACEResponse.ProbesACEResponse != null)
        {
            probesACEResponse = new ProbesACEResponse();
            probesACEResponse.F = acoustics2DACEResponse.ProbesACEResponse.F;
            Dictionary<string, List<double>> containers = new Dictionary<string, List<double>>();

            foreach (var probeId in probeIds)
            {
                if (acoustics2DACEResponse.ProbesACEResponse.FRF.TryGetValue(probeId, out List<double>? frfVar))
                {
                    // Dictionary.Add throws if probeIds repeats an id that matched.
                    containers.Add(probeId, frfVar);
                }
            }
            probesACEResponse.FRF = containers;

            // When no requested probe matched, the out value is still set, with an empty FRF, but
            // the method returns false.
            if (probesACEResponse.FRF.Count > 0)
            {
                result = true;
            }
        }

        return result;
    }

    public bool AddUpdate2DPlanesAndRaysData(string arrayId, Acoustic2DPlanesToFE acoustic2DPlanesToFE)
    {
        // Replacing the entry discards any SPL OD and probe data stored for the old one, so those
        // setters must run again after this call.
        _spl2DDataCollection.TryRemove(arrayId, out _);

        // The result is TryAdd's: false if an entry for the id is present again by the time it
        // runs.
        return _spl2DDataCollection.TryAdd(arrayId, new Acoustics2DACEResponseDataCache(acoustic2DPlanesToFE));
    }

    public bool AddUpdateSPLODFreqRangeData(string arrayId, SplOdResponseToFE splOdAceResponseRange)
    {
        bool result = false;

        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse))
        {
            result = true;

            acoustics2DACEResponse.SplOdAceRangeResponse = splOdAceResponseRange;
        }

        return result;
    }

    public bool AddUpdateSPLODIndFrequencies(string arrayId, SplOdResponseToFE splOdAceResponseIndFrequencies)
    {
        bool result = false;

        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse))
        {
            result = true;

            acoustics2DACEResponse.SplOdAceIndFrequenciesResponse = splOdAceResponseIndFrequencies;
        }

        return result;
    }
    public bool AddUpdateProbesData(string arrayId, ProbesACEResponse probesACEResponse)
    {
        bool result = false;

        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse))
        {
            result = true;

            // The probe container is created on first use, so later calls merge into it.
            if (acoustics2DACEResponse.ProbesACEResponse == null)
            {
                acoustics2DACEResponse.ProbesACEResponse = new ProbesACEResponse();
            }

            // F is overwritten, while FRF is merged by probe id: matching ids get the new list,
            // new ids are added, and ids missing from the input keep their old lists.
            acoustics2DACEResponse.ProbesACEResponse.F = probesACEResponse.F;

            foreach (var item in probesACEResponse.FRF)
            {
                if (acoustics2DACEResponse.ProbesACEResponse.FRF.ContainsKey(item.Key))
                {
                    acoustics2DACEResponse.ProbesACEResponse.FRF[item.Key] = item.Value;
                }
                else
                {
                    acoustics2DACEResponse.ProbesACEResponse.FRF.Add(item.Key, item.Value);
                }
            }
        }

        return result;
    }

    public void ClearSPLODFreqRangeData(string arrayId)
    {
        // Nothing happens when the id has no entry.
        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse))
        {
            acoustics2DACEResponse.SplOdAceRangeResponse = null;
        }
    }
    public void ClearSPLODIndFrequencies(string arrayId)
    {
        if (_spl2DDataCollection.TryGetValue(arrayId, out Acoustics2DACEResponseDataCache? acoustics2DACEResponse))
        {
            acoustics2DACEResponse.SplOdAceIndFrequenciesResponse = null;
        }
    }
}
