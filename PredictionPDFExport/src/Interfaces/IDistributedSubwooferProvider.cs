/*
 * Supplies the data for distributed subwoofer pages. Most values come back as ready-made strings,
 * alongside flags for the spacing type, the unit system and the layout mode, and the list of
 * loudspeakers.
 */
using System;
using System.Collections.Generic;
using PredictionDTO.ArrayTemplate;

namespace PredictionPDFExport.Interfaces
{
    interface IDistributedSubwooferProvider
    {
        string GetGroupName();

        string GetNumberOfBoxes();

        string GetOrientation();

        string GetNumContainers();

        string GetNumSubsPerContainer();

        string GetSubwooferArrayLength();

        string GetSpacing();

        bool IsSpacingCtoC();

        List<LoudSpeakerDTO> GetAllSystemGroupArrays();

        String GetSystemTypeByArrayId(string generatedLoudSpeakerId);

        String GetMELDAVELView();

        bool IsImperial();

        /// <summary>
        /// Takes a number that has already been formatted as text and returns it with a length unit
        /// added.
        /// </summary>
        string AppendLengthUnits(string value);

        Double GetHAngleUI(Double loudSpeakerHAngle);

        string GetSpacingMethod();

        bool IsLayoutAuto();
    }
}
