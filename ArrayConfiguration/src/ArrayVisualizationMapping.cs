/*
 * Builds an in-memory map from array system id to a visualization system, which lists the units
 * (speakers, array frames or base plates) drawn for that system. The constructor first loads
 * systems from a JSON file, then adds one entry for each array system of every enabled series
 * returned by the acoustics API. The lookup methods only read that map, and nothing changes it
 * after construction.
 */
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System.Linq;
using System.Collections.Generic;
using Utilities;
using System.IO;

namespace ArrayConfiguration
{
    public class ArrayVisualizationMapping : IArrayVisualizationMapping
    {
        private readonly IPredictionAccousticsAPIs _predictionAccousticsAPIs;
        /// <summary>
        /// Keyed by system id; holds the file-defined systems plus those built from the API.
        /// </summary>
        private Dictionary<string, ArrayVisualizationSystem> arraySystemsMap = new Dictionary<string, ArrayVisualizationSystem>();
        /// <summary>
        /// Product ids of every acoustic unit and accessory met while reading the API, with
        /// duplicates kept.
        /// </summary>
        private List<string> _allAccessories = new List<string>();

        public ArrayVisualizationMapping(IPredictionAccousticsAPIs predictionAccousticsAPIs)
        {
            _predictionAccousticsAPIs = predictionAccousticsAPIs;
            // The file is read first, so an API system whose id is already in the file is skipped
            // and the file entry wins.
            ReadArrayVisualizationFile();
            ReadPredictionSystems();
        }

        private void ReadPredictionSystems()
        {
            var arraySeries = _predictionAccousticsAPIs.GetArraySeries();

            foreach (var key in arraySeries.Keys)
            {
                // Series that are not enabled contribute no systems at all.
                if (arraySeries[key].Enabled == true)
                {
                    var arraySystems = arraySeries[key].ArraySystems;
                    foreach (var arraySys in arraySystems)
                    {
                        ArrayVisualizationSystem visualizationSys = new ArrayVisualizationSystem()
                        { Id = arraySys.Key };

                        // The first unit of each system is the array system key itself, typed as a
                        // speaker.
                        visualizationSys.Units.Add(new ArrayVisualizationUnit() { Id = arraySys.Key, Type = "Speaker" });

                        foreach (var data in arraySys.Value)
                        {
                            var allUnits = _predictionAccousticsAPIs.GetAllAcousticUnitsOfArray(data.ArrayID, data.ArrayConfiguration);

                            foreach (var unit in allUnits)
                            {
                                _allAccessories.Add(unit.ProductId);
                                visualizationSys.Units.Add(new ArrayVisualizationUnit() { Id = unit.ProductId, Type = "Speaker" });
                            }

                            // Only suspended and ground-stack systems get an accessory type; for
                            // any other kind, accessories are added with an empty type.
                            var accessoryType = string.Empty;
                            if (data is SuspendedSystem)
                            {
                                accessoryType = "ArrayFrame";
                            }
                            else if (data is GroundStackSystem)
                            {
                                accessoryType = "BasePlate";
                            }

                            foreach (var accessory in data.AllAccessories)
                            {
                                visualizationSys.Units.Add(new ArrayVisualizationUnit() { Id = accessory, Type = accessoryType });
                            }

                            _allAccessories.AddRange(data.AllAccessories);
                        }

                        // Which units count as duplicates depends on how ArrayVisualizationUnit
                        // defines equality.
                        visualizationSys.Units = visualizationSys.Units.Distinct().ToList();

                        // An id may repeat across series; only the first system built for it is
                        // kept.
                        if (!arraySystemsMap.ContainsKey(arraySys.Key))
                        {
                            arraySystemsMap.Add(arraySys.Key, visualizationSys);
                        }
                    }
                }

            }
        }

        private void Scan3dFolderAgainstAllAccessories()
        {
            _allAccessories = _allAccessories.Distinct().ToList();
            // Define the folder containing your 3D model files
            string webAppFolder = FilePathHelper.GetWebAppPath();
            string assetFolderPath3d = Path.Combine(webAppFolder, "assets/3d/");

            // Get a list of file names without extension
            List<string> fileNames = new List<string>();

            DirectoryInfo dirInfo = new DirectoryInfo(assetFolderPath3d);
            FileInfo[] fileInfo = dirInfo.GetFiles();
            foreach (FileInfo file in fileInfo)
            {
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file.FullName);
                fileNames.Add(fileNameWithoutExtension);
            }


            fileNames = fileNames.Distinct().ToList();
            List<string> uniqueItemInFolder = new List<string>();
            foreach (var item in fileNames)
            {
                if (!_allAccessories.Contains(item))
                {
                    uniqueItemInFolder.Add(item);
                }
            }
        }

        private void ReadArrayVisualizationFile()
        {
            string arrayVisualizationFilePath = FilePathHelper.GetArrayVisualizationFilePath();
            string jsonFilePath = Path.Combine(arrayVisualizationFilePath, "DefaultArrayVisualization.json");

            // If the file is absent the map starts empty, and the default-system lookups find
            // nothing.
            if (File.Exists(jsonFilePath))
            {
                string fileData = File.ReadAllText(jsonFilePath);
                var arraySystems = JsonConvert.DeserializeObject<ArrayVisualizationModel>(fileData);

                foreach (var sys in arraySystems.ArraySystems)
                {
                    // Dictionary.Add throws ArgumentException if the file lists the same id twice.
                    arraySystemsMap.Add(sys.Id, sys);
                }

            }
        }

        public List<ArrayVisualizationSystem> GetArraySystems()
        {
            return arraySystemsMap.Values.ToList();
        }

        public ArrayVisualizationSystem GetArraySystem(string arrayId)
        {
            ArrayVisualizationSystem arraySystem = null;
            // Returns null for a null or empty id and for any id not in the map.
            if (!string.IsNullOrEmpty(arrayId) && arraySystemsMap.ContainsKey(arrayId))
            {
                arraySystem = arraySystemsMap[arrayId];
            }

            return arraySystem;
        }

        public ArrayVisualizationSystem GetDefaultArraySystem()
        {
            // Depends on the JSON file defining a system with id "Default_System"; otherwise this
            // returns null.
            return GetArraySystem("Default_System");
        }

        public string GetDefaultUnitID(string unitType)
        {
            // Throws KeyNotFoundException when "Default_System" is missing, and
            // NullReferenceException when it has no unit whose type matches exactly
            // (case-sensitive), because Find then returns null.
            return arraySystemsMap["Default_System"].Units.Find(x => x.Type.Equals(unitType)).Id;
        }
    }

    public class ArrayVisualizationModel
    {
        /// <summary>
        /// The JSON file's top-level "systems" array maps to this list.
        /// </summary>
        [JsonProperty("systems")]
        public List<ArrayVisualizationSystem> ArraySystems { get; set; }
    }
}
