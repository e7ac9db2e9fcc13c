/*
 * Tests ArrayVisualizationMapping with a DispatchProxy fake of IPredictionAccousticsAPIs that
 * answers calls from a table keyed by method name. The mapping should list an enabled series'
 * speakers and frames, each frame once, and leave out systems of disabled series.
 */
using System.Reflection;
using ArrayConfiguration;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Xunit;

namespace PredictionTests.ArrayConfiguration
{
    /// <summary>
    /// Answers each call of an interface from a table by method name (out parameters by
    /// "name:index"), else with the return type's default.
    /// </summary>
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// Method name, or "name:index" for an out parameter, mapped to the value handed back.
        /// </summary>
        public Dictionary<string, object> Values;

        public static T Of<T>(Dictionary<string, object> values)
        {
            var fake = DispatchProxy.Create<T, Fake>();
            ((Fake)(object)fake).Values = values;
            return fake;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            // Every out parameter is set, to null when the table has no "name:index" entry.
            for (int i = 0; i < args.Length; i++)
                if (parameters[i].IsOut) args[i] = Values.GetValueOrDefault(method.Name + ":" + i);
            if (Values.TryGetValue(method.Name, out var value)) return value;
            // Unlisted methods return the default: a zeroed value for value types, null for
            // reference types and void.
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    public class ArrayVisualizationMappingTests
    {
        [Fact]
        public void Systems_ListTheirSpeakersAndFramesOnce()
        {
            // Both systems carry the same accessory "Frame".
            var arrays = new List<ArraySystemBase>
            {
                new SuspendedSystem { ArrayID = "A", AllAccessories = new List<string> { "Frame" } },
                new SuspendedSystem { ArrayID = "B", AllAccessories = new List<string> { "Frame" } },
            };
            var apis = Fake.Of<IPredictionAccousticsAPIs>(new Dictionary<string, object>
            {
                ["GetArraySeries"] = new Dictionary<string, ArraySeries>
                {
                    ["on"] = new ArraySeries { Enabled = true, ArraySystems = { ["VTX"] = arrays } },
                    ["off"] = new ArraySeries { Enabled = false, ArraySystems = { ["OLD"] = arrays } },
                },
                ["GetAllAcousticUnitsOfArray"] = new List<ArrayAcousticUnit> { new ArrayAcousticUnit { ProductId = "A12" } },
            });

            var mapping = new ArrayVisualizationMapping(apis);

            var units = mapping.GetArraySystem("VTX").Units;
            // Expected order: the series' own speaker, the acoustic unit A12, then Frame once
            // although two systems carry it.
            Assert.Equal(new[] { "VTX:Speaker", "A12:Speaker", "Frame:ArrayFrame" }, units.Select(x => x.Id + ":" + x.Type));
            // OLD belongs to a disabled series, so no system is found.
            Assert.Null(mapping.GetArraySystem("OLD"));
        }
    }
}
