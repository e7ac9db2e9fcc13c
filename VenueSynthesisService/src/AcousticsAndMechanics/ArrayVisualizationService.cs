/*
 * Builds the response that tells a client which 3D model, material and texture files exist for an
 * array system. GetVisualizationFiles looks the array up through the injected mapping and, if it
 * is found, ConstructArrayFilesDTO checks the web app's assets/3d folder on disk for each unit's
 * .mtl and .obj files and texture subfolder, filling one VisualizationFiles entry per unit.
 * Existence checks use the absolute path from FilePathHelper, while the paths sent back are
 * relative to the web app root. GetTexturesPath separately reports whether the textures folder
 * exists.
 */
using PredictionDTO.ArrayTemplate;
using Utilities;
using Infrastructure.Interfaces;
using VenueSynthesisService.Interfaces;
using PredictionDTO.FEResponse;
using PredictionSystems;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Array Visualization service providing methods for visualization 
    /// </summary>
    public class ArrayVisualizationService : IArrayVisualizationService
    {
        private readonly IArrayVisualizationMapping _arraySystemMapping;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayVisualizationService"/> class.
        /// </summary>
        /// <param name="arraySystemMapping">The array system mappings</param>
        public ArrayVisualizationService(IArrayVisualizationMapping arraySystemMapping)
        {
            _arraySystemMapping = arraySystemMapping;
        }

        /// <summary>
        /// To get the various files for visualization
        /// </summary>
        /// <param name="arrayId">Product Id</param>
        /// <returns>VisualizationFilesDTO</returns>
        public VisualizationFilesDto? GetVisualizationFiles(string arrayId)
        {
            // An unknown array ID gives a null mapping result, and the caller then gets null
            // rather than an empty DTO.
            ArrayVisualizationSystem? arraySystem = _arraySystemMapping.GetArraySystem(arrayId);

            VisualizationFilesDto? visualizationFilesDTO = null;
            if (arraySystem != null)
            {
                List<ArrayVisualizationUnit>? units = arraySystem.Units;
                visualizationFilesDTO = ConstructArrayFilesDTO(arrayId, units);
            }

            return visualizationFilesDTO;
        }

        /// <summary>
        /// For each unit the checks run in a fixed order: the unit's own .mtl, then its .obj, then
        /// a fallback. At most one of MaterialFileName or ObjectFileName comes from the unit's own
        /// files, so a unit that has both files is reported by its material alone.
        /// </summary>
        private VisualizationFilesDto ConstructArrayFilesDTO(string arrayId, List<ArrayVisualizationUnit> arraySystemUnits)
        {
            string webAPPPath = FilePathHelper.GetWebAppPath();
            string objectsPath = Path.Combine(webAPPPath, "assets/3d/");
            string texturesPath = Path.Combine(webAPPPath, @"assets/3d/textures");
            VisualizationFilesDto response = new VisualizationFilesDto();
            response.ID = arrayId;
            if (Directory.Exists(objectsPath))
            {
                // Both properties get the same relative folder. They stay unset when the folder is
                // missing, but the per-unit checks below still run against that path and find
                // nothing.
                response.ObjectFilePath = response.MaterialFilePath = "assets/3d/";
            }

            if (Directory.Exists(texturesPath))
            {
                List<string>? textureFiles = GetTextureFiles(texturesPath);
                // Only file names are sent, comma-separated: files a.png and b.jpg give
                // "a.png,b.jpg", and an empty folder gives an empty string.
                response.TextureFileNames = string.Join(',', textureFiles);
            }

            foreach (ArrayVisualizationUnit unit in arraySystemUnits)
            {
                string materialFilePath = Path.Combine(objectsPath, unit.Id + ".mtl");
                string objectFilePath = Path.Combine(objectsPath, unit.Id + ".obj");
                VisualizationFiles visualizationFile = new VisualizationFiles();
                if (File.Exists(materialFilePath))
                {
                    visualizationFile.MaterialFileName = unit.Id;
                }
                else if (File.Exists(objectFilePath))
                {
                    visualizationFile.ObjectFileName = unit.Id;
                }
                else
                {
                    // The Default_System array gets no fallback, so its units without files have
                    // neither name set. For other arrays, a Speaker uses the material of the
                    // mapping's default unit for its type if that .mtl exists, and any other unit
                    // type gets an empty material name.
                    if (!arrayId.Equals("Default_System"))
                    {
                        if (unit.Type == "Speaker")
                        {
                            var defaultUnitID = _arraySystemMapping.GetDefaultUnitID(unit.Type);
                            if (File.Exists(Path.Combine(objectsPath, defaultUnitID + ".mtl")))
                            {
                                visualizationFile.MaterialFileName = defaultUnitID;
                            }
                        }
                        else
                        {
                            visualizationFile.MaterialFileName = string.Empty;
                        }
                    }

                }

                // A unit has textures only if a subfolder named after its ID exists. The client
                // receives the shared textures folder, not that subfolder.
                if (Directory.Exists(Path.Combine(texturesPath, unit.Id)))
                {
                    visualizationFile.TextureFilesPath = @"assets/3d/textures/";
                }
                // Entries are keyed by unit ID, so two units with the same ID in one system make
                // Add throw.
                response.VisualizationFiles.Add(unit.Id, visualizationFile);
            }

            return response;
        }

        private List<string> GetTextureFiles(string texturesPath)
        {
            List<string> textureFiles = new List<string>();
            // Only top-level files are listed, so the per-unit texture subfolders and their
            // contents are not included.
            string[] filePaths = Directory.GetFiles(texturesPath);
            foreach (string file in filePaths)
            {
                textureFiles.Add(Path.GetFileName(file));
            }

            return textureFiles;
        }

        /// <summary>
        /// Method to get texture path
        /// </summary>
        /// <returns>TexturesPathResponseDTO</returns>
        public TexturesPathResponseDTO GetTexturesPath()
        {
            string ResponseStatus = "SUCCESS";
            string webAPPPath = FilePathHelper.GetWebAppPath();

            string texturesPath = @"assets/3d/textures";

            string texturesActulPath = Path.Combine(webAPPPath, texturesPath);

            // A missing folder gives an empty path and FAILURE instead of throwing; the status
            // goes in the DTO's third argument.
            if (!Directory.Exists(texturesActulPath))
            {
                texturesPath = string.Empty;
                ResponseStatus = "FAILURE";
            }

            TexturesPathResponseDTO response = new TexturesPathResponseDTO(texturesPath, "prediction.geometry.texturespath", ResponseStatus, "");

            return response;
        }
    }
}
