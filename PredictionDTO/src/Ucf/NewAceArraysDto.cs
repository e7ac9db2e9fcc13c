/*
 * NewACEArrayDTO bundles an array id with its LoadArraysAceInput and NewLoadArraysAceOutput, and
 * NewAceArraysDto holds a list of these under the "Arrays" key. Cloning the container clones each
 * array, which in turn clones its input and output through their own Clone methods.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
	public class NewACEArrayDTO : ICloneable
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		public LoadArraysAceInput AceInput { get; set; } = new LoadArraysAceInput();

		public NewLoadArraysAceOutput AceOutput { get; set; } = new NewLoadArraysAceOutput();

		public object Clone()
		{
			return new NewACEArrayDTO
			{
				Id = Id,
				AceInput = (LoadArraysAceInput)AceInput.Clone(),
				AceOutput = (NewLoadArraysAceOutput)AceOutput.Clone()
			};
		}
	}

	public class NewAceArraysDto : ICloneable
	{
		[JsonProperty("Arrays")]
		public List<NewACEArrayDTO> Arrays { get; set; } = new List<NewACEArrayDTO>();

		public object Clone()
		{
			return new NewAceArraysDto
			{
				Arrays = Arrays.ConvertAll(x => (NewACEArrayDTO)x.Clone())
			};
		}
	}
}
