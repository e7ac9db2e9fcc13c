/*
 * Unit tests for LoudspeakersDataAccess and related classes that run over one in-memory
 * AcousticsAndMechanicsData per test instance. Each test seeds the data object's dictionaries
 * directly, calls the access methods, and reads the state back through the same access object.
 * AddGroup builds a fixed group of two arrays whose circuit layout the mute, solo and rigging
 * tests depend on. The tests pin the linked-list reordering, array mute state derived from
 * cabinets, circuit-wide muting, solo and unsolo, circuit merging, rigging group filtering and
 * mechanical unit id allocation.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using Utilities;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Acoustics;
using VenueSynthesisDataAccess.Acoustics.Loudspeakers;
using Xunit;

namespace PredictionTests.VenueSynthesisDataAccess;

public class SystemGroupsTests
{
    /// <summary>
    /// The tests write straight into this object's dictionaries, and the access object reads and
    /// changes the same instance, which is passed as its last constructor argument.
    /// </summary>
    private readonly AcousticsAndMechanicsData _data = new();
    private readonly LoudspeakersDataAccess _access;

    public SystemGroupsTests()
    {
        // Only the data object is supplied here; the other four constructor arguments are null.
        _access = new LoudspeakersDataAccess(null, null, null, null, _data);
    }

    /// <summary>
    /// Positions count in the list after the id is taken out. Moving A to 2 turns B,C,D into
    /// B,C,A,D. A position past the end, such as 9, appends the id. An unknown id returns false and
    /// leaves A,B,C,D unchanged.
    /// </summary>
    [Theory]
    [InlineData("C", 0, true, "C,A,B,D")]
    [InlineData("A", 2, true, "B,C,A,D")]
    [InlineData("A", 9, true, "B,C,D,A")]
    [InlineData("X", 1, false, "A,B,C,D")]
    public void MoveSystemGroup_PlacesIdAtNewPosition(string id, int position, bool moved, string order)
    {
        // Adding the ids in turn builds the starting order A,B,C,D.
        foreach (var g in new[] { "A", "B", "C", "D" }) _access.AddSystemGroupIdToLinkList(g);

        Assert.Equal(moved, _access.MoveSystemGroup(id, position));
        Assert.Equal(order, string.Join(",", _access.GetSystemGroupsIdLinkedList()));
    }

    // Array "a": cabinets a1, a2 on circuit 1 and a3 on circuit 2; array "b": cabinet b1; both in group "sg_1".
    private void AddGroup()
    {
        var group = new SystemGroupDTO { SystemGroupId = "sg_1", IsMute = ButtonState.Off };
        // Each tuple pairs an array id with its cabinet ids.
        foreach (var (id, cabinets) in new[] { ("a", new[] { "a1", "a2", "a3" }), ("b", new[] { "b1" }) })
        {
            group.LoudSpeakerDTO.Add(new LoudSpeakerDTO { GeneratedLoudSpeakerId = id, UniqueMechanicalId = "m_" + id, SystemGroupId = "sg_1" });
            // Mute and solo state is keyed by array id, while circuit info is keyed by the
            // mechanical id "m_" + array id, so lookups have to cross from one key to the other.
            _data.CabinetsMuteSoloState[id] = cabinets.Select(c => new AcousticUnitMuteSoloStateModel { AcousticUnitId = c, LoudSpeakerId = id }).ToList();
            // Only a3 is on circuit 2; a1, a2 and b1 are on circuit 1 of their own arrays.
            _data.CircuitGroupInfo["m_" + id] = cabinets.Select(c => new AcousticUnitCircuitGroupModel { AcousticUnitId = c, UniqueMechanicalId = "m_" + id, CircuitId = c == "a3" ? 2 : 1 }).ToList();
        }
        _data.SystemGroups["sg_1"] = group;
    }

    /// <summary>
    /// Single throws if the cabinet is missing or listed twice, so the test fails rather than
    /// reading a wrong entry.
    /// </summary>
    private bool Muted(string array, string cabinet) => _access.GetCabinetsMuteSoloState(array).Single(c => c.AcousticUnitId == cabinet).IsMute;

    /// <summary>
    /// An empty cabinet list gives Off, all muted gives On, none muted gives Off, and a split gives
    /// Mixed.
    /// </summary>
    [Theory]
    [InlineData(new bool[0], ButtonState.Off)]
    [InlineData(new[] { true, true }, ButtonState.On)]
    [InlineData(new[] { false, false }, ButtonState.Off)]
    [InlineData(new[] { true, false }, ButtonState.Mixed)]
    public void ArrayMuteState_FollowsItsCabinets(bool[] cabinetsMuted, ButtonState expected)
    {
        // The cabinet ids c0, c1 and so on carry no LoudSpeakerId, so only the IsMute values
        // decide the result.
        _data.CabinetsMuteSoloState["a"] = cabinetsMuted.Select((m, i) => new AcousticUnitMuteSoloStateModel { AcousticUnitId = "c" + i, IsMute = m }).ToList();

        Assert.Equal(expected, _access.GetArrayMuteStateFromCabinets("a"));
    }

    [Fact]
    public void MutingACabinet_MutesItsWholeCircuitOnly()
    {
        AddGroup();

        // Muting a1 also mutes a2 because both are on circuit 1, while a3 on circuit 2 stays
        // unmuted. The response lists only the two changed cabinets, and 2 of 3 muted makes the
        // array Mixed.
        var responses = _access.CabinetsOperation(new CabinetOperationsRequestDto { LoudSpeakerId = "a", AcousticUnitId = "a1", OperationType = CabinetOperationType.Mute, State = true }, out var solo);

        Assert.True(Muted("a", "a1") && Muted("a", "a2"));
        Assert.False(Muted("a", "a3"));
        Assert.Equal(new[] { "a1", "a2" }, responses.Single().CabinetsMuteState.Keys.OrderBy(k => k));
        Assert.Equal(ButtonState.Mixed, solo.ArrayMuteState["a"]);
    }

    [Fact]
    public void MergingPartOfALaterCircuit_KeepsEveryCircuitIdApart()
    {
        // Starting circuits: c1 on 1, c2 and c3 sharing 2, c4 on 3.
        var circuits = new[] { ("c1", 1), ("c2", 2), ("c3", 2), ("c4", 3) };
        _data.CircuitGroupInfo["m_x"] = circuits.Select(c => new AcousticUnitCircuitGroupModel { AcousticUnitId = c.Item1, UniqueMechanicalId = "m_x", CircuitId = c.Item2 }).ToList();

        // Merging c1 and c2 moves c2 onto circuit 1. c3 keeps 2, which it no longer shares with
        // c2, and c4 keeps 3, so no id ends up used by two groups.
        _access.Add("m_x", ["c1", "c2"]);

        Assert.Equal("c1:1,c2:1,c3:2,c4:3", string.Join(",", _access.GetCircuitGroupInfo("m_x").OrderBy(c => c.AcousticUnitId).Select(c => $"{c.AcousticUnitId}:{c.CircuitId}")));
    }

    [Fact]
    public void SoloThenUnsoloCabinet_RestoresThePreviousMuteState()
    {
        AddGroup();
        var request = new CabinetOperationsRequestDto { LoudSpeakerId = "a", AcousticUnitId = "a3", OperationType = CabinetOperationType.Solo, State = true };

        _access.CabinetsOperation(request, out _);

        // The solo is recorded as the pair (array, cabinet).
        Assert.Equal(("a", "a3"), _access.GetSoloedCabinetInfo());
        // Soloing a3 mutes every other cabinet in the group, including array b, and b's
        // array-level mute becomes On.
        Assert.True(Muted("a", "a1") && Muted("a", "a2") && Muted("b", "b1"));
        Assert.False(Muted("a", "a3"));
        Assert.Equal(ButtonState.On, _access.GetLoudspeaker("b").LoudSpeakerProperties.IsMute);

        // The same request with State false undoes the solo.
        request.State = false;
        _access.CabinetsOperation(request, out _);

        // The recorded solo resets to a pair of nulls, and every cabinet goes back to its state
        // before the solo, which here was unmuted.
        Assert.Equal(((string)null, (string)null), _access.GetSoloedCabinetInfo());
        Assert.False(Muted("a", "a1") || Muted("a", "a2") || Muted("b", "b1"));
        Assert.Equal(ButtonState.Off, _access.GetLoudspeaker("b").LoudSpeakerProperties.IsMute);
    }

    [Fact]
    public void RiggingData_ListsTheShownGroupsAndSkipsAnIdWithNoSystemGroup()
    {
        AddGroup();
        // sg_2 exists but is hidden.
        _data.SystemGroups["sg_2"] = new SystemGroupDTO { SystemGroupId = "sg_2", IsHidden = ButtonState.On };
        var rigging = new RiggingPDFData(_access);

        // sg_9 has no system group, yet Initialize still succeeds. Only sg_1 is listed, because
        // sg_9 is skipped and sg_2 is hidden.
        Assert.True(rigging.Initialize(["sg_1", "sg_9", "sg_2"]));
        Assert.Equal("sg_1", rigging.GetSystemGroup().SystemGroupId);
        // Array a comes first because AddGroup adds it before b.
        Assert.Equal("a", rigging.GetFirstSystemGroupArray().GeneratedLoudSpeakerId);
        Assert.Equal(["sg_1"], rigging.GetAllSystemGroups().Select(g => g.SystemGroupId));
    }

    [Fact]
    public void AddingARiggingUnitAfterADeletion_TakesAnIdNotInUse()
    {
        // Units 1 and 3 exist, so there is a gap at 2. With two units, a count-based id would be
        // mechunit_3, which is already taken. The expected id is mechunit_4, one above the highest
        // suffix in use.
        _data.MechanicalUnitInputToME["m_x"] = new[] { ("mechunit_1", "p1"), ("mechunit_3", "p3") }.Select(u => new MechanicalUnitsInputToME { MechanicalUnitId = u.Item1, UniqueMechanicalId = "m_x", ParentProductId = u.Item2 }).ToList();

        var id = new MechanicalConfigurationDataAccess(null, null, _access).AddOrUpdateMechanicalUnit("m_x", "rig", "p4", 1, out _);

        Assert.Equal("mechunit_4", id);
    }
}
