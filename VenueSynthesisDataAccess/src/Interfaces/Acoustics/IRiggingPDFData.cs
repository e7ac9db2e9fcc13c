/*
 * Declares rigging PDF data with an Initialize taking system group ids, a matching Uninitialize,
 * and getters that take no ids.
 */
using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IRiggingPDFData
    {
        bool Initialize(List<string> systemGroupIds);

        void Uninitialize();

        List<SystemGroupDTO> GetAllSystemGroups();

        List<LoudSpeakerDTO> GetSystemGroupArrays();

        SystemGroupDTO GetSystemGroup();

        LoudSpeakerDTO GetFirstSystemGroupArray();
    }
}
