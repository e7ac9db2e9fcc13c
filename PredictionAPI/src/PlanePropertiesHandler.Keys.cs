/*
 * Protected string constants of the partial PlanePropertiesHandler, so derived handlers can use
 * the same keys; as consts they are fixed at compile time and copied into every place that uses
 * them.
 */
namespace PredictionAPI
{
    /// <summary>
    /// Ids and names of the "Plane"/"SOPlane" template items (Backend/Metadata/Asset Properties) and
    /// the texts the plane panel shows.
    /// </summary>
    public partial class PlanePropertiesHandler
    {
        protected const string PlaneNameAsset = "planeName";
        protected const string PlaneTypeAsset = "planeType";
        protected const string ListeningHeightAsset = "ListeningHeight";
        protected const string IsMappedProperty = "includeInMapping";
        /// <summary>
        /// Each shape parameter has two ids: the value item, such as "rectangleLength", and a
        /// separate item ending in "Name" for its label.
        /// </summary>
        protected const string RectangleLength = "rectangleLength";
        protected const string RectangleLengthName = "rectangleLengthName";
        protected const string RectangleBreadth = "rectangleBreadth";
        protected const string RectangleBreadthName = "rectangleBreadthName";
        protected const string NoOfSides = "noOfSides";
        protected const string NoOfSidesName = "noOfSidesName";
        protected const string PolygonRadius = "polygonRadius";
        protected const string PolygonRadiusName = "polygonRadiusName";
        /// <summary>
        /// Position ids here are "positionX", "positionY" and "positionZ", unlike the "posX",
        /// "posY" and "posZ" keys that the Spathead template uses.
        /// </summary>
        protected const string PositionX = "positionX";
        protected const string PositionY = "positionY";
        protected const string PositionZ = "positionZ";
        protected const string PositionLabel = "positionLabel";
        protected const string AngleLabel = "angleLabel";
        protected const string VertexIndexLabel = "vertexIndexLabel";
        protected const string VenueDrawingInvertColorsAsset = "imageInvertColors";
        protected const string VenueDrawingOpacityAsset = "imageOpacity";
        /// <summary>
        /// PlaneGeneralSessionAsset and VenueDrawingSessionAsset hold section ids, like the other
        /// "...Section" constants around them.
        /// </summary>
        protected const string PlaneGeneralSessionAsset = "planeGeneralSection";
        protected const string PlaneTypeSubSection = "planeTypeSubSection";
        protected const string RectangleParameterSection = "rectangleParameterSection";
        protected const string PolygonParameterSection = "polygonParameterSection";
        protected const string AnglesSectionAsset = "anglesSection";
        protected const string DynamicCornersAsset = "dynamicCorners";
        protected const string VenueDrawingSessionAsset = "venueDrawingSection";
        /// <summary>
        /// Same "ft" string that SpatHeadPropertiesHandler writes as the position unit after
        /// converting to feet.
        /// </summary>
        protected const string FeetUnit = "ft";
        protected const string CornerTitle = "Corner";
        protected const string TYPE = "Type";
        protected const string MULTIPLEPLANES = "Multiple Planes";
        protected const string MULTIPLEIMAGES = "Multiple Images";
    }
}
