/*
 * Declares the values a PDF generator reads about an array. These include elevations, sight
 * angles, error, load and stability messages, subwoofer layout strings and layout flags. It
 * extends IArraysInfoDataAccess. Most getters take no argument, so which array they describe is
 * not chosen per call.
 */
using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IPDFGeneratorDataAccess : IArraysInfoDataAccess
    {
        float GetArrayElevationToBottom();

        float GetArrayHighestPointElevation();

        double GetBottomBoxSightAngle();

        double GetTopBoxSightAngle();

        string GetErrorMessage();

        string GetInvalidCGMessage();

        string GetLoadError();

        string GetLoadMessage();

        string GetMessage();

        /// <summary>
        /// Returns a list, unlike the other message getters, which each return one string.
        /// </summary>
        List<string> GetStabilityMessage();

        string GetCoverageAngle();

        string GetNumContainers();

        string GetNumSubsPerContainer();

        string GetSubwooferArrayLength();

        bool IsHorizontalOrientation();

        bool IsSpacingCtoC();

        List<LoudSpeakerDTO> GetAllSystemGroupArrays();

        /// <summary>
        /// One of the few members here that takes an id.
        /// </summary>
        string GetSystemTypeByArrayId(string generatedLoudSpeakerId);

        string GetPickPoint();

        string GetPullBack();

        string GetArrayId();

        bool IsLayoutAuto();
    }
}
