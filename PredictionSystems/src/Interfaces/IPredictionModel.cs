/*
 * Exposes a settable NewPredicitonSystems instance through the PredictionSystems property.
 */
namespace PredictionSystems.Interfaces
{
    public interface IPredictionModel
    {
        NewPredicitonSystems PredictionSystems { get; set; }
    }
}
