/*
 * Caches headroom results in memory per active tab, then per output Id. UpdateHeadroomData fills a
 * tab, the getters read it back, ResetHeadroomData zeroes stored values in place and
 * ClearHeadroomData empties everything; no locking guards the shared dictionary.
 */
using PredictionDTO.Ucf;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	public class HeadroomService : IHeadroomService
	{
		private readonly Dictionary<string, Dictionary<string, NewLoadArraysAceOutput>> _headroomBySpl = new();

		public void UpdateHeadroomData(string activeTab, List<NewLoadArraysAceOutput> loadArraysOutput)
		{
			// An existing tab is upserted, so outputs missing from the new list stay cached; a new
			// tab is built with Add, which throws on a repeated Id within the list.
			if (_headroomBySpl.TryGetValue(activeTab, out var headroomByGroupArray))
			{
				foreach (var output in loadArraysOutput)
				{
					if (headroomByGroupArray.ContainsKey(output.Id))
					{
						headroomByGroupArray[output.Id] = output;
					}
					else
					{
						headroomByGroupArray.Add(output.Id, output);
					}
				}
			}
			else
			{
				Dictionary<string, NewLoadArraysAceOutput> dic = [];
				foreach (var output in loadArraysOutput)
				{
					dic.Add(output.Id, output);
				}
				
				_headroomBySpl.Add(activeTab, dic);
			}
		}

		public List<NewLoadArraysAceOutput> GetHeadroomData(string activeTab, IEnumerable<string> systemGroupArrayIds)
		{
			var output = new List<NewLoadArraysAceOutput>();
			if (_headroomBySpl.TryGetValue(activeTab, out var headroomByGroupArray))
			{
				// Results follow the order of systemGroupArrayIds; unknown ids or an unknown tab
				// are skipped rather than raising, giving a shorter or empty list.
				foreach (var id in systemGroupArrayIds)
				{
					if (headroomByGroupArray.TryGetValue(id, out var headroomData))
					{
						output.Add(headroomData);
					}
				}
			}

			return output;
		}

		public void ClearHeadroomData()
		{
			_headroomBySpl.Clear();
		}

		public void ResetHeadroomData(string activeTab, IEnumerable<string> systemGroupArrayIds)
		{
			if (_headroomBySpl.TryGetValue(activeTab, out var headroomByGroupArray))
			{
				foreach (var id in systemGroupArrayIds)
				{
					if (headroomByGroupArray.TryGetValue(id, out var output))
					{
						// Keys are copied to a list first so writing the zeroes does not disturb
						// the key enumeration.
						output.UnitsAce.ForEach(x => x.HeadroomValues.Keys.ToList().ForEach(key => x.HeadroomValues[key] = 0));
					}
				}
			}
		}

		public bool IsResetHeadroomRequired(string activeTab, string systemGroupArrayId)
		{
			var resetHeadroomRequired = false;
			if (_headroomBySpl.TryGetValue(activeTab, out var headroomByGroupArray) 
			    && headroomByGroupArray.TryGetValue(systemGroupArrayId, out var arrayAceOutput))
			{
				foreach (var unitAceOutput in arrayAceOutput.UnitsAce)
				{
					// One negative value in any unit is enough, e.g. values 3 and -0.5 give true.
					if (unitAceOutput.HeadroomValues.Values.Any(value => value < 0))
					{
						resetHeadroomRequired = true;
						break;
					}
				}
			}

			return resetHeadroomRequired;
		}
	}
}
