/*
 * Provides the fixed set of acoustics export formats. The constructor builds three entries, two
 * with Includes set to true and the SoundPLAN entry with it set to false. The getter returns that
 * same list instance on every call, so a caller that changes the list changes what every later
 * call sees.
 */
using PredictionDTO.AcousticsDTO;
using VenueSynthesisService.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisService.AcousticsAndMechanics;


public class AcousticsExport : IAcousticsExport
{
    readonly List<AcousticExportOptionsDTO> _acousticsSupportedExportFormats = new List<AcousticExportOptionsDTO>();

    public AcousticsExport()
    {
        //Initializing export of acoustics files supported formats while constructing an object.
        _acousticsSupportedExportFormats.Add(new AcousticExportOptionsDTO() { Id = "dxf_export", Label = "3D Loudspeaker Files", Includes = true });
        _acousticsSupportedExportFormats.Add(new AcousticExportOptionsDTO() { Id = "ease_export", Label = "EASE Files", Includes = true });
        _acousticsSupportedExportFormats.Add(new AcousticExportOptionsDTO() { Id = "soundplane_export", Label = "SoundPLAN Files", Includes = false });
    }
    public List<AcousticExportOptionsDTO> GetAcousticsSupportedExportFormats()
    {
        return _acousticsSupportedExportFormats;
    }

}
