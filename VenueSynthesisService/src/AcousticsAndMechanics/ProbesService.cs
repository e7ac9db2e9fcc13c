/*
 * Adds, updates, enables and removes measurement probes per array and per plane through the probes
 * data access, and keeps each array's average probe in step. The Transaction methods log any
 * exception with the method name and swallow it; those returning a DTO give back the one they were
 * passed. Single-probe and by-plane removal end in DisableAverageProbe, and removal by plane also
 * clears auto-splay points and brackets its work with the shared RemoveProbesSignal.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.AcousticsDTO;
using System;
using System.Collections.Generic;
using System.Reflection;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisService.Interfaces;
using Utilities;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	public class ProbesService : IProbesService
	{
		private readonly IProbesDataAccess _probesData;
		private readonly IAutoSplayDataAccess _autoSplayData;
		private readonly ISignallingEvents _signallingEvents;
		/// <summary>
		/// At or below this count an array's average probe is turned off; e.g. removing a probe so
		/// that 2 remain disables it.
		/// </summary>
		private const int MinProbesCount = 2;

		public ProbesService(IProbesDataAccess probesData, IAutoSplayDataAccess autoSplayData,
			ISignallingEvents signallingEvents)
		{
			_probesData = probesData;
			_autoSplayData = autoSplayData;
			_signallingEvents = signallingEvents;
		}

		public MarkersDTO AddProbeTransaction(MarkersDTO probesDTO)
		{
			try
			{
				_probesData.AddProbe(probesDTO);
			}
			catch (System.Exception exception)
			{
				PredictionLogger.Error(exception,"Exception in " + MethodBase.GetCurrentMethod()?.Name);
			}
			return probesDTO;
		}

		/// <summary>
		/// The same DTO from GetDefaultAverageProbe is reused for every id, with only
		/// SystemGroupArrayID changed before each add.
		/// </summary>
		public void AddAverageProbe(List<string> systemGroupArrayIds)
		{
			var averageProbe = GetDefaultAverageProbe();
			foreach (var systemGroupArrayId in systemGroupArrayIds)
			{
				averageProbe.SystemGroupArrayID = systemGroupArrayId;
				AddAverageProbe(averageProbe);
			}
		}

		public void AddAverageProbe(MarkersDTO probesDTO)
		{
			_probesData.AddProbe(probesDTO);
		}

		/// <summary>
		/// Builds a fresh probe set holding one disabled receiver with id "rec_avg" and no array
		/// id; callers set SystemGroupArrayID.
		/// </summary>
		public MarkersDTO GetDefaultAverageProbe()
		{
			MarkersDTO probesDTO = new MarkersDTO
			{
				Receivers = new List<Receiver>()
				{
					new Receiver()
					{
						ID = "rec_avg",
						IsEnabled = false
					} 
				}
			};
			return probesDTO;
		}

		public MarkersDTO GetAverageProbe(string systemGroupArrayId)
		{
			return _probesData.GetAverageProbe(systemGroupArrayId);
		}

		public void EnableProbeTransaction(MarkersDTO probesDTO)
		{
			try
			{
				EnableProbe(probesDTO);
			}
			catch (System.Exception exception)
			{
				PredictionLogger.Error(exception,"Exception in " + MethodBase.GetCurrentMethod()?.Name);
			}
		}

		private void EnableProbe(MarkersDTO probesDTO)
		{
			_probesData.EnableProbe(probesDTO);
		}

		/// <summary>
		/// With isApiCall true only probes are removed and the arrays' auto-splay points stay; the
		/// average probe is not revisited on this path.
		/// </summary>
		public void RemoveAllProbesOnArrayTransaction(List<string> systemGroupArrayIds, bool isApiCall = false)
		{
			try
			{
				_probesData.RemoveAllProbesOnArray(systemGroupArrayIds);
				//api must have auto splay
				if (!isApiCall)
				{
					_autoSplayData.RemoveAutoSplayPointsOnArray(systemGroupArrayIds);
				}
			}
			catch (System.Exception exception)
			{
				PredictionLogger.Error(exception,"Exception in " + MethodBase.GetCurrentMethod()?.Name);
			}
		}

		public void RemoveAllProbesOnPlane(IEnumerable<string> planeIds)
		{
			try
			{
				// Reset before any removal and Set in the finally block, so the signal is set
				// again whether the removal succeeds or throws.
				_signallingEvents.RemoveProbesSignal.Reset();
				// The data access reports which arrays lost probes, and only those arrays have
				// their average probe checked.
				var impactedSystemGroupArrayIds = _probesData.RemoveAllProbesOnPlane(planeIds);
				_autoSplayData.RemoveAutoSplayPointsOnPlane(planeIds);
				foreach (var arrayId in impactedSystemGroupArrayIds)
				{
					DisableAverageProbe(arrayId);
				}
			}
			catch (System.Exception exception)
			{
				PredictionLogger.Error(exception,"Exception in " + MethodBase.GetCurrentMethod()?.Name);
			}
			finally
			{
				_signallingEvents.RemoveProbesSignal.Set();
			}
		}

		public void RemoveAllProbesOnPlaneTransaction(IEnumerable<string> planeIds)
		{
			try
			{
				RemoveAllProbesOnPlane(planeIds);
			}
			catch (System.Exception exception)
			{
				PredictionLogger.Error(exception,"Exception in " + MethodBase.GetCurrentMethod()?.Name);
			}
		}

		public void RemoveProbeTransaction(MarkersDTO probesDTO)
		{
			try
			{
				_probesData.RemoveProbe(probesDTO);
				DisableAverageProbe(probesDTO.SystemGroupArrayID);
			}
			catch (System.Exception exception)
			{
				PredictionLogger.Error(exception,"Exception in " + MethodBase.GetCurrentMethod()?.Name);
			}
		}

		private void DisableAverageProbe(string systemGroupArrayId)
		{
			//check probes count
			var probesCount = GetProbesCount(systemGroupArrayId);
			if (probesCount <= MinProbesCount)
			{
				var averageProbe = GetAverageProbe(systemGroupArrayId);
				// Only the first receiver is checked, and the average probe is written back
				// through EnableProbe only when it changes from enabled to disabled.
				var receiver = averageProbe.Receivers[0];
				if (receiver.IsEnabled)
				{
					receiver.IsEnabled = false;
					EnableProbe(averageProbe);
				}
			}
		}

		public MarkersDTO UpdateProbeTransaction(MarkersDTO probesDTO)
		{
			try
			{
				_probesData.UpdateProbe(probesDTO);
			}
			catch (System.Exception exception)
			{
				PredictionLogger.Error(exception,"Exception in " + MethodBase.GetCurrentMethod()?.Name);
			}
			return probesDTO;
		}

		public MarkersDTO GetProbes(string systemGroupArrayId)
		{
			return _probesData.GetProbes(systemGroupArrayId);
		}

		private int GetProbesCount(string systemGroupArrayId)
		{
			return _probesData.GetProbesCount(systemGroupArrayId);
		}

		public void UpdateProbesOnAudiencePlanes(double sittingHeightDelta, double standingHeightDelta)
		{
			_probesData.UpdateProbesOnAudiencePlanes(sittingHeightDelta, standingHeightDelta);
		}
	}
}
