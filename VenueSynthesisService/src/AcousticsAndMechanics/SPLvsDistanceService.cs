/*
 * Reads and stores SPL-versus-distance settings per array and turns them into calculation input.
 * Settings are either a frequency range or a set of individual frequencies, chosen by
 * FrequencyType, and GetAceInput and the set transaction both branch on it. Where no array id is
 * given, the active array id held by ISPLService is used.
 */
using Infrastructure;
using PredictionDTO.AcousticsDTO;
using System;
using System.Collections.Generic;
using System.Reflection;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisService.Interfaces;
using Utilities;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	public class SPLvsDistanceService : ISPLvsDistanceService
	{
		private readonly ISplodDataAccess _splodDataAccess;
		private readonly ISPLService _splService;

		/// <summary>
		/// Ids of the four default individual frequencies built by GetDefaultFrequenciesData.
		/// </summary>
		private const string FREQUENCY1 = "freq_1";
		private const string FREQUENCY2 = "freq_2";
		private const string FREQUENCY3 = "freq_3";
		private const string FREQUENCY4 = "freq_4";

		public SPLvsDistanceService(ISplodDataAccess splodDataAccess,
			ISPLService splService)
		{
			_splodDataAccess = splodDataAccess;
			_splService = splService;
		}

		public SPLvsDistanceAceInput GetAceInput(string systemGroupArrayId, out List<SplodFrequency> splodFrequencies)
		{
			// For the individual type only enabled frequencies are passed on, each also returned
			// with its id; e.g. with the defaults, 1000 and 4000 go through and 8000 and 12500 are
			// dropped. For the range type Frequencies stays empty, splodFrequencies stays null and
			// only the min and max bounds carry the request.
			splodFrequencies = null;
			SPLvsDistanceAceInput aceInput = null;
			var splvsDistanceSettingsDTO = _splodDataAccess.GetSplvsDistanceSettings(systemGroupArrayId);
			var frequencies = new List<double>();

			if (splvsDistanceSettingsDTO.FrequencyType.Equals((int)SPLvsDistanceFrequencyType.InduvidualFrequency))
			{
				splodFrequencies = new List<SplodFrequency>();
				foreach (var frequency in splvsDistanceSettingsDTO.Frequencies)
				{
					if (frequency.IsEnabled)
					{
						frequencies.Add(frequency.Value);
						splodFrequencies.Add(new SplodFrequency { Id = frequency.Id, Value = frequency.Value });
					}
				}
			}
			aceInput = new SPLvsDistanceAceInput
			{
				FrequencyType = splvsDistanceSettingsDTO.FrequencyType,
				MinFrequency = splvsDistanceSettingsDTO.MinFrequency,
				MaxFrequency = splvsDistanceSettingsDTO.MaxFrequency,
				Frequencies = frequencies
			};

			return aceInput;
		}

		public SPLvsDistanceSettingsDTO GetSplvsDistanceSettings()
		{
			// The active array id can be null, for instance after ResetSPLSettings, and is passed
			// on as is.
			var systemGroupArrayId = _splService.GetActiveSystemGroupArrayId();
			var splvsDistanceSettingsDTO = GetSplvsDistanceSettings(systemGroupArrayId);
			return splvsDistanceSettingsDTO;
		}

		public SPLvsDistanceSettingsDTO GetSplvsDistanceSettings(string systemGroupArrayId)
		{
			return _splodDataAccess.GetSplvsDistanceSettings(systemGroupArrayId);
		}

		public List<SplodIndividualFrequnciesOutParams> SetSplvsDistanceSettingsByFrequencyTypeTransaction(SPLvsDistanceSettingsDTO splvsDistanceSettingsDTO)
		{
			var outParams = new List<SplodIndividualFrequnciesOutParams>();
			try
			{
				// A null or empty id in the DTO falls back to the active array, and the chosen id
				// is written back into the caller's DTO before saving.
				var systemGroupArrayId = 
					(!string.IsNullOrEmpty(splvsDistanceSettingsDTO.SystemGroupArrayId))? splvsDistanceSettingsDTO.SystemGroupArrayId: _splService.GetActiveSystemGroupArrayId();

				splvsDistanceSettingsDTO.SystemGroupArrayId = systemGroupArrayId;

				if (splvsDistanceSettingsDTO.FrequencyType.Equals(
						(int)SPLvsDistanceFrequencyType.FrequencyRange))
				{
					_splodDataAccess.SetFrequencyRangeSettings(splvsDistanceSettingsDTO);
				}
				else
				{
					// Only the individual-frequency path produces out parameters; the range path
					// and any logged exception return an empty list.
					outParams = _splodDataAccess.SetInduvidualFrequencySettings(splvsDistanceSettingsDTO);
				}
			}
			catch (System.Exception exception)
			{
				PredictionLogger.Error(exception,"Exception in " + MethodBase.GetCurrentMethod()?.Name);
			}

			return outParams;
		}

		public void SetSplvsDistanceSettings(SPLvsDistanceSettingsDTO splvsDistanceSettings)
		{
			_splodDataAccess.SetSplvsDistanceSettings(splvsDistanceSettings);
		}

		public SPLvsDistanceSettingsDTO GetDefaultFrequenciesData()
		{
			// Defaults to the range type from 1000 to 12500, and also fills the four individual
			// frequencies with only the first two enabled.
			var splvsDistanceSettingsDTO = new SPLvsDistanceSettingsDTO();
			splvsDistanceSettingsDTO.FrequencyType = (int)SPLvsDistanceFrequencyType.FrequencyRange;
			splvsDistanceSettingsDTO.MinFrequency = 1000;
			splvsDistanceSettingsDTO.MaxFrequency = 12500;

			var defaultFrequency = new List<SPLvsDistanceFrequency>
			{
				new SPLvsDistanceFrequency
				{
					Id = FREQUENCY1, IsEnabled = true, Value = 1000
				},
				new SPLvsDistanceFrequency
				{
					Id = FREQUENCY2, IsEnabled = true, Value = 4000
				},
				new SPLvsDistanceFrequency
				{
					Id = FREQUENCY3, IsEnabled = false, Value = 8000
				},
				new SPLvsDistanceFrequency
				{
					Id = FREQUENCY4, IsEnabled = false, Value = 12500
				}
			};
			splvsDistanceSettingsDTO.Frequencies.AddRange(defaultFrequency);
			return splvsDistanceSettingsDTO;
		}

		public int GetFrequencyType(string systemGroupArrayId)
		{
			return _splodDataAccess.GetFrequencyType(systemGroupArrayId);
		}
	}
}
