/*
 * Holds one acoustics undo/redo state, an acoustics DTO plus mechanical errors keyed by string,
 * and Clone builds a new instance of it.
 */
using PredictionDTO.UndoRedoDTO;
using PredictionMechanicalConfiguration;
using System;
using System.Collections.Generic;

namespace PredictionSnapshots.PredictionUndoRedo;


public class AcousticUndoRedoData :ICloneable
{
    public AcousticsDTO AcousticsData { get; set; }

    public Dictionary<string, ArrayErrors> MechanicalErrors { get; set; }

    public object Clone()
    {
        // deep copy
        AcousticUndoRedoData data = new AcousticUndoRedoData();
        data.MechanicalErrors = new Dictionary<string, ArrayErrors>();

        data.AcousticsData = (AcousticsDTO)AcousticsData.Clone();

        // Entries go into a new dictionary, so adding or removing keys on the copy leaves the
        // original's keys untouched.
        foreach (KeyValuePair<string, ArrayErrors> item in MechanicalErrors)
        {
            data.MechanicalErrors.Add(item.Key, item.Value);
        }
       

        return data;
    }
}
