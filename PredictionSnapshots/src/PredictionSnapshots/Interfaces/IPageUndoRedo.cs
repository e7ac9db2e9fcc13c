namespace PredictionSnapshots.Interfaces;

/// <summary>
/// Venue-page ("1") history, resolved by UndoRedo.
/// </summary>
public interface IVenueUndoRedo : IUndoRedo
{
}

/// <summary>
/// Acoustics-page ("2", "3") history, resolved by UndoRedo.
/// </summary>
public interface IAcousticUndoRedo : IUndoRedo
{
}
