/*
 * Loads a saved project file into a SaveProjectModel, whatever version it was saved with. ReadFile
 * gets plain JSON from DecryptFile and reads only the version first. It then either deserializes
 * the current model directly or passes the text to the adapter returned by
 * GetPredecitionVersionAdapter. ResetAcoustics empties a model's acoustic collections and keeps
 * its other data.
 */
using Newtonsoft.Json;
using PredictionDTO.Projects;
using PredictionSystems;
using PredictionVersionManager.Interface;
using PredictionVersionManager.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Utilities;

namespace PredictionVersionManager
{
    public class ProjectFileVersionService
    {
        /// <summary>
        /// Any exception is logged and swallowed. The caller gets null if deserialization did not
        /// finish, or the model built so far if the failure came later.
        /// </summary>
        public SaveProjectModel ReadFile(string filePath, out bool isArrayOrderWrong)
        {
            isArrayOrderWrong = false;
            SaveProjectModel saveProjectModel = null;
            try
            {
                string versionModel = DecryptFile(filePath);

                var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };
                // Deserializing into VersionInfo reads only the version property, so the right
                // model shape is known before the full parse.
                var version = JsonConvert.DeserializeObject<VersionInfo>(versionModel, settings).Version;
                if (version >= new Version("3.1.0.0"))
                {
                    saveProjectModel = JsonConvert.DeserializeObject<SaveProjectModel>(versionModel, settings);
                }
                else if (version >= new Version("2.0.0.0"))
                {
                    saveProjectModel = GetPredecitionVersionAdapter(version).GetSaveProjectModelWithTags(versionModel, settings);
                }
                else
                {
                    saveProjectModel = GetPredecitionVersionAdapter(version).GetSaveProjectModel(versionModel, settings);
                }
                // This check covers both adapter paths below 3.0.0.0. A 3.0.x file is parsed by
                // the adapter but keeps its saved group methods and a false flag.
                if (version < new Version("3.0.0.0"))
                {
                    isArrayOrderWrong = true;
                    foreach (var systemGroup in saveProjectModel.SystemGroups)
                    {
                        // Only groups with two or more loudspeakers get the automatic method;
                        // single-speaker groups keep their saved method.
                        if (systemGroup.LoudSpeakerDTO.Count > 1)
                        {
                            systemGroup.Method = EnumHelper.GetEnumDescription(Utilities.SystemGroupConstants.Method.Auto);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
            return saveProjectModel;
        }

        private static void ResetAcoustics(SaveProjectModel saveProjectModel)
        {
            // SPLSettings must already be non-null, because only its five sub-objects are replaced
            // with fresh defaults.
            saveProjectModel.AcousticUnitCircuitGroupModel = [];
            saveProjectModel.ArrayFrames = [];
            saveProjectModel.ArrayInputsToME = [];
            saveProjectModel.AutoSplayPoints = [];
            saveProjectModel.FiltersData = [];
            saveProjectModel.PresetAndCircuitGroup = [];
            saveProjectModel.ProbesData = [];
            saveProjectModel.SystemGroups = [];
            saveProjectModel.SystemGroupsIdLinkedList = new LinkedList<string>();
            saveProjectModel.SplvsDistanceSettings = [];
            saveProjectModel.SPLSettings.DelaySpreadSettings = new PredictionDTO.AcousticsDTO.SPLSettingsDTO();
            saveProjectModel.SPLSettings.DirectSPLSettingsDTO = new PredictionDTO.AcousticsDTO.SPLSettingsDTO();
            saveProjectModel.SPLSettings.Meldavel2dMappingSettings = new PredictionDTO.AcousticsDTO.SPLSettingsDTO();
            saveProjectModel.SPLSettings.MapPlanes2d = new PredictionDTO.AcousticsDTO.PlanesSPLOptionsDTO();
            saveProjectModel.SPLSettings.MapPlanes3d = new PredictionDTO.AcousticsDTO.PlanesSPLOptionsDTO();
        }

        private IPredecitionVersionAdapter GetPredecitionVersionAdapter(Version version)
        {
            if (version.Equals(new Version("1.0.0.0")))
            {
                return new PredecitionVersionAdapter1_0_0_0();
            }
            else if (version < new Version("3.1.0.0"))
            {
                return new PredecitionVersionAdapter1_0_0_0();
            }
            return null;
        }

        private string DecryptFile(string filePath)
        {
            string fileData = File.ReadAllText(filePath);
            // An encryption version of 0 means the file is stored as plain text and is returned as
            // read. Any other value selects the scheme Hasher uses on the extracted payload.
            var versionNumber = EncryptDecryptHelper.GetEncryptVersion(fileData);
            return versionNumber == 0 ? fileData : Hasher.DecryptStringData(EncryptDecryptHelper.GetEncryptedData(fileData), versionNumber);
        }
    }
}
