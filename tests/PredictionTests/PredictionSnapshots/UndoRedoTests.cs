/*
 * Exercises UndoRedo, built on a service provider that holds the venue and acoustic undo-redo
 * services, with history kept per tab id. Each snapshot stores a venue state and an action name.
 * Undo and Redo hand back the restored state and the undo and redo item lists, newest first.
 */
using Microsoft.Extensions.DependencyInjection;
using PredictionDTO.FEResponse;
using PredictionSnapshots;
using PredictionSnapshots.Interfaces;
using PredictionSnapshots.PredictionUndoRedo;
using Xunit;

namespace PredictionTests.PredictionSnapshots;

public class UndoRedoTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test starts with an empty history.
    /// </summary>
    private readonly IUndoRedo _undoRedo = new UndoRedo(new ServiceCollection()
        .AddSingleton<IVenueUndoRedo, VenueUndoRedo>()
        .AddSingleton<IAcousticUndoRedo, AcousticUndoRedo>()
        .BuildServiceProvider());

    /// <summary>
    /// Each venue state is told apart by the single plane key in PlaneErrors.
    /// </summary>
    private static VenueUndoRedoData Venue(string planeId) =>
        new() { PlaneErrors = { [planeId] = new List<string>() } };

    [Fact]
    public void UndoAndRedoWalkTheHistoryAndANewActionDropsTheRedoBranch()
    {
        // The base snapshot does not show as an undo item; only named actions do.
        _undoRedo.CreateBaseSnapShot(Venue("base"), "1");
        _undoRedo.CreateNewSnapshot(Venue("a"), "Add A", "1");
        var state = _undoRedo.CreateNewSnapshot(Venue("b"), "Add B", "1");
        Assert.Equal(new[] { "Add B", "Add A" }, state.UndoItems);

        Assert.True(_undoRedo.Undo("1", 0, out VenueUndoRedoData data, out state));
        Assert.Equal("a", data.PlaneErrors.Keys.Single());
        Assert.Equal(new[] { "Add A" }, state.UndoItems);
        Assert.Equal(new[] { "Add B" }, state.RedoItems);

        Assert.True(_undoRedo.Redo("1", 0, out data, out state));
        Assert.Equal("b", data.PlaneErrors.Keys.Single());
        Assert.False(state.RedoEnabled);

        // Undoing "Add B" and then adding C drops B from the redo list, leaving the history as C,
        // then A.
        _undoRedo.Undo("1", 0, out data, out _);
        state = _undoRedo.CreateNewSnapshot(Venue("c"), "Add C", "1");
        Assert.Equal(new[] { "Add C", "Add A" }, state.UndoItems);
        Assert.Empty(state.RedoItems);
        // Tab "2" has no history, so undo is disabled there.
        Assert.False(_undoRedo.GetUndoRedoDetailsForActiveTab("2").UndoEnabled);
    }

    [Fact]
    public void HistoryListsAtMostOneHundredActionsAndUndoStopsThere()
    {
        _undoRedo.CreateBaseSnapShot(Venue("base"), "1");
        UndoRedoStateDTO state = null;
        // After 102 actions the list holds 100 items, Action 102 down to Action 3, so the two
        // oldest are pushed out.
        for (int i = 1; i <= 102; i++)
        {
            state = _undoRedo.CreateNewSnapshot(Venue("p" + i), "Action " + i, "1");
        }
        Assert.Equal(100, state.UndoItems.Count);
        Assert.Equal("Action 3", state.UndoItems[^1]);

        // Exactly 100 undos succeed. After that, undo is disabled and a further Undo returns
        // false.
        for (int i = 0; i < 100; i++)
        {
            Assert.True(_undoRedo.Undo("1", 0, out VenueUndoRedoData _, out state));
        }
        Assert.False(state.UndoEnabled);
        Assert.False(_undoRedo.Undo("1", 0, out VenueUndoRedoData _, out _));
    }
}
