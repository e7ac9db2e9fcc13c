/*
 * Supplies display strings for a distributed-subwoofer section. Most calls go straight to the data
 * access, and lengths are formatted through the base AppendLengthUnits. Cabinet count and
 * orientation are per-array values, collapsed into one shared value or a "Multiple" marker when
 * the arrays differ. Spacing details are suppressed when the container count is "1". The MELDAVEL
 * view comes from the injected ArrayImages.
 */
using System.Collections.Generic;
using System.Linq;
using CommonSgfEnums;
using Infrastructure;
using PredictionDTO.ArrayTemplate;
using PredictionPDFExport.Interfaces;
using PredictionSystems;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace PredictionPDFExport.Providers
{
    class DistributedSubwooferProvider : AbstractProvider, IDistributedSubwooferProvider
    {
        readonly ArrayImages _arrayImages;
        public DistributedSubwooferProvider(IPDFGeneratorDataAccess pdfGeneratorDataAccess,
          ISolrozoManager solrozoManager,
          ArrayImages arrayImages)
            : base(pdfGeneratorDataAccess, solrozoManager)
        {
            _arrayImages = arrayImages;
        }

        public string GetNumContainers()
        {
            return _pdfGeneratorDataAccess.GetNumContainers();
        }

        public override string GetNumberOfBoxes()
        {
            List<LoudSpeakerDTO> systemGroupArray = _pdfGeneratorDataAccess.GetAllSystemGroupArrays();
            // Takes the first array's cabinet count as the reference, so the list must hold at
            // least one array. With counts 4, 4, 4 the result is "4"; with counts 4, 2 it is
            // "Multiple".
            int firstPositionNoOfCabinet = systemGroupArray.FirstOrDefault().NoOfCabinets;
            bool isAllSamePositionNoOfCabinet = systemGroupArray.All(t => t.NoOfCabinets == firstPositionNoOfCabinet);
            if (isAllSamePositionNoOfCabinet)
            {
                return firstPositionNoOfCabinet.ToString();
            }
            return "Multiple";
        }

        public string GetNumSubsPerContainer()
        {
            return _pdfGeneratorDataAccess.GetNumSubsPerContainer();
        }

        public string GetSpacing()
        {
            // Compares the container count as text, so only the exact string "1" hides the
            // spacing; any other string, including an empty one, goes on to parse the spacing.
            if (GetNumContainers() != "1")
            {
                return AppendLengthUnits(_pdfGeneratorDataAccess.GetSpacing());
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetSpacingMethod()
        {
            if (GetNumContainers() != "1")
            {
                return _pdfGeneratorDataAccess.GetSpacingMethod();
            }
            return string.Empty;
        }

        public string GetSubwooferArrayLength()
        {
            string result = _pdfGeneratorDataAccess.GetSubwooferArrayLength();
            return !string.IsNullOrEmpty(result) ? AppendLengthUnits(result) : string.Empty;
        }

        public string GetOrientation()
        {
            List<LoudSpeakerDTO> systemGroupArray = _pdfGeneratorDataAccess.GetAllSystemGroupArrays();
            // Same first-element reference check as GetNumberOfBoxes. The enum's description text
            // is returned, with SubWooferOrientation.Multiple used when the arrays disagree.
            SubWooferOrientation firstPositionOrientation = systemGroupArray.FirstOrDefault().Orientation;
            bool isAllSamePositionOrientation = systemGroupArray.All(t => t.Orientation == firstPositionOrientation);
            if (isAllSamePositionOrientation)
            {
                return EnumHelper.GetEnumDescription(firstPositionOrientation);
            }
            else
            {
                return EnumHelper.GetEnumDescription(SubWooferOrientation.Multiple);
            }
        }

        public bool IsSpacingCtoC()
        {
            return _pdfGeneratorDataAccess.IsSpacingCtoC();
        }

        public List<LoudSpeakerDTO> GetAllSystemGroupArrays()
        {
            return _pdfGeneratorDataAccess.GetAllSystemGroupArrays();
        }

        public string GetSystemTypeByArrayId(string generatedLoudSpeakerId)
        {
            return _pdfGeneratorDataAccess.GetSystemTypeByArrayId(generatedLoudSpeakerId);
        }

        public string GetMELDAVELView()
        {
            // Null-conditional, so the result is null when no ArrayImages instance was supplied.
            return _arrayImages?.MELDAVELView;
        }

        public bool IsLayoutAuto()
        {
            return _pdfGeneratorDataAccess.IsLayoutAuto();
        }
    }
}
