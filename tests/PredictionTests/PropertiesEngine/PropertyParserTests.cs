/*
 * Tests PropertyParser, which turns a JSON template of nested "obj" entries into a PropertyModel,
 * and the view-model builder that merges several selected models. The template has a root holding
 * a "general" composite, which holds a numeric width with an explicit id and a text color without
 * one. The tests cover paths and ids, rejection of broken templates, conflict marking when two
 * clones differ, and parsing of every template JSON under Backend/Metadata/Asset Properties.
 */
using System.Runtime.CompilerServices;
using PropertiesEngine;
using Xunit;

namespace PredictionTests.PropertiesEngine
{
    public class PropertyParserTests
    {
        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, and three folders up
        /// from its directory is taken as the repository root.
        /// </summary>
        private static string RepoRoot([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "../../.."));

        private const string Template = @"{ ""kind"": ""obj"", ""name"": ""root"", ""values"": [
            { ""kind"": ""obj"", ""name"": ""general"", ""title"": ""General"", ""values"": [
                { ""id"": ""width"", ""name"": ""width"", ""type"": ""number"", ""min"": 0, ""max"": 10 },
                { ""name"": ""color"", ""type"": ""text"" } ] } ] }";

        [Fact]
        public void DeserializePropertiesJson_BuildsTree_WithStablePathIds()
        {
            var model = PropertyParser.DeserializePropertiesJson(Template).ResultValue;

            var general = model.GetCompositeProperty("general");
            // The composite's id is listed among the root's composite children, and its path is
            // built from names, root downward.
            Assert.Contains(general.Id, model.RootProperty.CompositePropertyChildren);
            Assert.Equal("/general", general.Path);
            Assert.Equal(10, model.GetProperty("width").Max);
            // color has no id in the template, so one is generated. A second parse gives the same
            // id, so generated ids are stable across parses.
            var color = model.Properties.Values.Single(x => x.Name == "color");
            Assert.Equal("/general/color", color.Path);
            Assert.Equal(color.Id, PropertyParser.DeserializePropertiesJson(Template).ResultValue.Properties.Values.Single(x => x.Name == "color").Id);
            // Properties keep the template order: the explicit id "width" comes first, then
            // color's generated id.
            Assert.Equal(new[] { "width", color.Id }, general.Properties);
        }

        /// <summary>
        /// The cases are a root without values, a value without a name, and text that is not JSON.
        /// Each returns a failed result with the InvalidPropertyJsonFile code instead of throwing.
        /// </summary>
        [Theory]
        [InlineData(@"{ ""kind"": ""obj"", ""name"": ""root"" }")]
        [InlineData(@"{ ""kind"": ""obj"", ""values"": [ { ""type"": ""text"" } ] }")]
        [InlineData("{ not json")]
        public void DeserializePropertiesJson_BrokenTemplate_GivesError(string json)
        {
            var result = PropertyParser.DeserializePropertiesJson(json);

            Assert.False(result.IsSuccess);
            Assert.Equal(nameof(PropertyParserErrorTypes.InvalidPropertyJsonFile), result.Error.Code);
        }

        [Theory]
        [InlineData("2", "2", false)]
        [InlineData("2", "3", true)]
        public void ViewModel_MarksValuesThatDifferAcrossSelection(string first, string second, bool conflict)
        {
            var model = PropertyParser.DeserializePropertiesJson(Template).ResultValue;
            // The clone plays a second selected object whose width is set apart from the first.
            var other = (PropertyModel)model.Clone();
            model.GetProperty("width").Value = first;
            other.GetProperty("width").Value = second;

            // All properties of both models go in with a count of 2. Equal widths show the shared
            // value, while differing widths are marked as a conflict with a null value.
            var items = PropertySystemViewModelBuilder.ConstructPropertyViewModelTree(
                model.Properties.Values.Concat(other.Properties.Values).ToList(), model, 2).ResultValue;

            var general = (CompositePropertyItemModel)Assert.Single(items);
            Assert.Equal("General", general.Title);
            var width = (PropertyItemModel)general.Values.First(x => x.Id == "width");
            Assert.Equal(conflict, width.IsConflict);
            Assert.Equal(conflict ? null : first, width.Value);
        }

        [Fact]
        public void ShippedTemplates_AllParse()
        {
            // This reads real files on disk, so it fails if the folder is empty or missing.
            var files = Directory.GetFiles(Path.Combine(RepoRoot(), "Backend/Metadata/Asset Properties"), "*.json");

            Assert.NotEmpty(files);
            Assert.All(files, f => Assert.True(PropertyParser.DeserializePropertiesJson(File.ReadAllText(f)).IsSuccess, f));
        }
    }
}
