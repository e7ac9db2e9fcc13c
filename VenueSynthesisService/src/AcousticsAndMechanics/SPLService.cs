/*
 * Holds the SPL view state (active mode, a tab per mode, the 3D mapping flag and the active array)
 * in the static AcousticStateSettings, so every instance and caller shares the same values. Mode
 * checks compare against the exact string "3D"; any other mode, including a differently cased one,
 * is handled as 2D. It also reads the direct SPL, delay spread and MELDAVEL mapping settings and
 * converts them to an SPLSettingsACE, and reads and writes 2D ray shadowing.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.AcousticsDTO;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisService.Interfaces;
using Utilities;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	public class SPLService : ISPLService
	{
		private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
		private readonly IDirectSPLDataAccess _directSPLSettings;
		private readonly IDelaySpreadDataAccess _delaySpreadSplSettings; 
		private readonly IMeldavelMappingDataAccess _meldavelMappingDataAccess; 
		private readonly IAcoustics2DCommonSettingsDataAccess _acoustic2dCommonSettingsDataAccess; 

		public SPLService(ILoudspeakersDataAccess loudspeakersDataAccess,
			IDirectSPLDataAccess directSPLSettings,
			IDelaySpreadDataAccess delaySpreadSplSettings,
			IMeldavelMappingDataAccess meldavelMappingDataAccess,
			IAcoustics2DCommonSettingsDataAccess acoustic2dCommonSettings)
		{
			_loudspeakersDataAccess = loudspeakersDataAccess;
			_directSPLSettings = directSPLSettings;
			_delaySpreadSplSettings = delaySpreadSplSettings;
			_meldavelMappingDataAccess = meldavelMappingDataAccess;
			_acoustic2dCommonSettingsDataAccess = acoustic2dCommonSettings;
		}

		public void SetMappingTransaction(SPLMappingDTO splMappingDTO)
		{
			// The tab is stored for the mode named in the DTO, not the current active mode, so a
			// 2D tab set while in 3D is kept for later.
			if (splMappingDTO.ActiveMode.Equals("3D"))
			{
				AcousticStateSettings.ThreeDActiveTab = splMappingDTO.ActivePanel;
			}
			else
			{
				AcousticStateSettings.TwoDActiveTab = splMappingDTO.ActivePanel;
			}
		}

		public SPLMappingDTO GetMapping(bool isMeldavel)
		{
			var splMapping = new SPLMappingDTO
			{
				ActiveMode = AcousticStateSettings.ActiveMode
			};
			if ( AcousticStateSettings.ActiveMode.Equals("3D"))
			{
				splMapping.IsMapped = AcousticStateSettings.Is3dMappingOn;
				// With 3D mapping off "quickspl" is reported, but the stored 3D tab is kept and
				// returns once mapping is switched back on.
				splMapping.ActivePanel = ( AcousticStateSettings.Is3dMappingOn) ?  AcousticStateSettings.ThreeDActiveTab :
					 "quickspl";
			}
			else
			{
				// In 2D, MELDAVEL always reports the MELDAVEL mapping panel and the saved 2D tab is ignored;
				// ray shadowing is read only in 2D.
				splMapping.ActivePanel = isMeldavel ?  "dswmapping" : 
					 AcousticStateSettings.TwoDActiveTab;
				// IsMapped is not set on this path, so it keeps the DTO's default.
				splMapping.RayShadowing = _acoustic2dCommonSettingsDataAccess.GetRaysShadowing();
			}
			return splMapping;
		}

		public void ResetSPLSettings()
		{
			 // Restores defaults: 3D mode, coverage tab, mapping off, and no active array or MELDAVEL
			 // group.
			 AcousticStateSettings.Is3dMappingOn = false;
			 AcousticStateSettings.ActiveMode = "3D";
			 AcousticStateSettings.ThreeDActiveTab = "coverage";
			 // The 2D tab becomes "none" and the delay optimizer is switched off as well.
			 AcousticStateSettings.TwoDActiveTab = "None".ToLower();
			 AcousticStateSettings.ActiveSystemGroupArrayId = null;
			 AcousticStateSettings.ActiveMeldavelSystemGroupId = null;
			 AcousticStateSettings.IsDelayOptimizer = false;
		}

		public void SetActiveModeTransaction(string activeMode)
		{
			 AcousticStateSettings.ActiveMode = activeMode;
		}

		/// <summary>
		/// Only the 3D mapping flag is stored; the event args always ask not to clear SPL and carry
		/// every system group array id.
		/// </summary>
		public void SetIsMappedTransaction(SPLMappingDTO splMapping, out SPLEventArgs splEventArgs)
		{
			splEventArgs = new SPLEventArgs() { IsClearSpl = false };
			AcousticStateSettings.Is3dMappingOn = splMapping.IsMapped;
			splEventArgs.SystemGroupArrayIds =
				_loudspeakersDataAccess.GetAllSystemGroupArrayIds();
		}

		public string GetActiveMode()
		{
			return  AcousticStateSettings.ActiveMode;
		}

		public void SetActiveSystemGroupArrayId(string systemGroupArrayId)
		{
			 AcousticStateSettings.ActiveSystemGroupArrayId = systemGroupArrayId;
		}

		public string GetActiveSystemGroupArrayId()
		{
			return  AcousticStateSettings.ActiveSystemGroupArrayId;
		}

		public bool GetIsMapped()
		{
			return  AcousticStateSettings.Is3dMappingOn;
		}

		public string GetActiveTab()
		{
			string activePanel;
			var activeMode =  AcousticStateSettings.ActiveMode;

			if (activeMode == "3D")
			{
				activePanel =  AcousticStateSettings.ThreeDActiveTab;
			}
			else
			{
				activePanel =  AcousticStateSettings.TwoDActiveTab;
			}

			return activePanel;
		}

		/// <summary>
		/// Trigger values other than the three handled leave the DTO null, as does a store
		/// returning null; either way null is returned rather than an empty settings object.
		/// </summary>
		public SPLSettingsACE GetSPLSettingsACE(DirectSPLTrigger directSPLTrigger)
		{
			SPLSettingsDTO splSettingsDto = null;
			switch (directSPLTrigger)
			{
				case DirectSPLTrigger.DirectSpl:
					splSettingsDto = _directSPLSettings.GetDirectSPLSettings();
					break;
				case DirectSPLTrigger.DelaySpread:
					splSettingsDto = _delaySpreadSplSettings.GetDelaySpreadSettings();
					break;
				case DirectSPLTrigger.MeldavelMapping:
					splSettingsDto = _meldavelMappingDataAccess.GetMeldavelMappingSettings();
					break;
			}

			SPLSettingsACE splSettingsAce = null;
			if (splSettingsDto != null)
			{
				splSettingsAce = new SPLSettingsACE
				{
					SignalType = splSettingsDto.SignalType,
					CenterFrequency = splSettingsDto.CenterFrequency,
					Gain = splSettingsDto.Gain,
					WeightedType = splSettingsDto.WeightedType,
				};
			}

			return splSettingsAce;
		}

		public void SetRayShadowing(bool value)
		{
			_acoustic2dCommonSettingsDataAccess.SetRaysShadowing(value);
		} 
	}
}
