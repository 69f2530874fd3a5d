using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using Xunit;

// The stand-in's world is static, so tests that use it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives a real Bmamas as the host would: set the player's position, raise ticks, read the world.</summary>
public class BmamasTests
{
    /// <summary>
    /// Positions used by the tests: outside is away from the club, and inBoundary is within the
    /// boundary but not the interior. inInterior makes the script leave the doors alone, and
    /// atEntry triggers the closed notice while the doors are locked.
    /// </summary>
    static readonly Vector3 outside = new Vector3(0f, 0f, 30f);
    static readonly Vector3 inBoundary = new Vector3(-1400f, -560f, 30f);
    static readonly Vector3 inInterior = new Vector3(-1390f, -590f, 30f);
    static readonly Vector3 atEntry = new Vector3(-1388.475f, -586.365f, 30f);
    const Hash LockSound = (Hash)4752278595253525216L;
    const Hash TroubleCall = (Hash)8815058788752046232L;
    const Hash State = (Hash)2822294085854325189L;

    private readonly Bmamas script;

    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test. The script
    /// is created only after the player is placed outside.
    /// </summary>
    public BmamasTests()
    {
        World.Peds.Clear();
        World.PedLimit = int.MaxValue;
        Function.Calls.Clear();
        Function.Returns.Clear();
        Notification.Tickers.Clear();
        Game.Player.Character.Position = outside;
        this.script = new Bmamas();
    }

    /// <summary>Four ticks, so the boundary, checked every fourth tick, is checked once.</summary>
    private void run(Vector3 at)
    {
        Game.Player.Character.Position = at;
        for (int i = 0; i < 4; i++)
        {
            this.script.RaiseTick();
        }
    }

    /// <summary>
    /// Gives the argument arrays of every recorded call with this hash, in call order, since
    /// Function.Calls was last cleared.
    /// </summary>
    private List<object[]> calls(Hash hash)
    {
        return Function.Calls.Where(c => c.hash == hash).Select(c => c.args).ToList();
    }

    /// <summary>
    /// The two doors are set one after the other, so the last two door calls must agree. This
    /// throws if fewer than two have been recorded.
    /// </summary>
    private bool doorsLocked()
    {
        List<object[]> doors = this.calls(Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE);
        Assert.Equal(doors[doors.Count - 1][4], doors[doors.Count - 2][4]);
        return (bool)doors[doors.Count - 1][4];
    }

    [Fact]
    public void EnteringSpawnsGuardsAndDjAndReEnteringRefillsOnlyGoneSlots()
    {
        // Slots fill in order: four guards at indexes 0 to 3, then the DJ at index 4.
        this.run(inBoundary);

        Assert.Equal(5, World.Peds.Count);
        Assert.Equal(new[]
        {
            new Vector3(-1387.313f, -585.0936f, 29.16124f),
            new Vector3(-1396.135f, -597.2775f, 29.23331f),
            new Vector3(-1390.919f, -611.915f, 29.16157f),
            new Vector3(-1381.331f, -620.1325f, 29.93445f)
        }, World.Peds.Take(4).Select(p => p.Position));
        Assert.All(World.Peds.Take(4), guard =>
        {
            Assert.Contains(guard.Model, new[] { (PedHash)2681481517u, (PedHash)1376128402u });
            Assert.Equal("scenario WORLD_HUMAN_CLUB_GUARD_STAND", guard.Task.Doing);
            Assert.Equal(WeaponHash.Pistol, guard.Weapons.Weapon);
            Assert.Equal(100, guard.Weapons.Ammo);
        });
        Ped dj = World.Peds[4];
        Assert.Equal((PedHash)2972453492u, dj.Model);
        Assert.Equal(new Vector3(-1381.322f, -616.2022f, 30.85992f), dj.Position);
        Assert.Equal("animation anim@amb@nightclub@djs@tale_of_us@ new_tou_sync_a_cc Loop", dj.Task.Doing);

        // Deleting guard 0 frees only its slot. The refilled ped is appended, so the kept peds
        // shift to indexes 0 to 3 and the newcomer at index 4 has slot 0's position.
        List<Ped> kept = World.Peds.Skip(1).ToList();
        World.Peds[0].Delete();
        this.run(outside);
        this.run(inBoundary);

        Assert.Equal(5, World.Peds.Count);
        Assert.Equal(kept, World.Peds.Take(4));
        Assert.Equal(new Vector3(-1387.313f, -585.0936f, 29.16124f), World.Peds[4].Position);
    }

    [Fact]
    public void SlotsWhosePedFailedToSpawnBreakNoTickAndAreRetriedOnReEntry()
    {
        // With a limit of 3, CreatePed returns null for the fourth guard and the DJ. The three
        // guards still work, and trouble from one of them locks the doors.
        World.PedLimit = 3;
        this.run(inBoundary);
        World.Peds[1].IsInCombat = true;
        this.run(inBoundary);
        Assert.True(this.doorsLocked());

        this.run(outside);
        Assert.All(World.Peds, p => Assert.True(p.IsNoLongerNeeded));
        Assert.False(this.doorsLocked());

        // On re-entry only the empty slot is retried, so the fourth guard appears at index 3 with
        // its own position.
        World.PedLimit = 4;
        this.run(inBoundary);
        Assert.Equal(new Vector3(-1381.331f, -620.1325f, 29.93445f), World.Peds[3].Position);

        Function.Returns[State] = 35;
        this.run(inBoundary);
        Assert.Empty(World.Peds);
    }

    [Fact]
    public void LeavingReleasesEveryTrackedPedAndClearsTrouble()
    {
        this.run(inBoundary);
        World.Peds[0].IsInCombat = true;
        this.run(inBoundary);
        Assert.True(this.doorsLocked());

        this.run(outside);

        Assert.All(World.Peds, p => Assert.True(p.IsNoLongerNeeded));
        Assert.False(this.doorsLocked());
    }

    [Fact]
    public void TroubleFromAGuardLatchesUntilReEntryAndTheDjRaisesNone()
    {
        this.run(inBoundary);
        // A dead DJ leaves the doors unlocked, while an injured guard locks them. Clearing the
        // injury keeps them locked until the player leaves and enters again.
        World.Peds[4].IsDead = true;
        this.run(inBoundary);
        Assert.False(this.doorsLocked());

        World.Peds[2].IsInjured = true;
        this.run(inBoundary);
        Assert.True(this.doorsLocked());

        World.Peds[2].IsInjured = false;
        this.run(inBoundary);
        Assert.True(this.doorsLocked());

        this.run(outside);
        this.run(inBoundary);
        Assert.False(this.doorsLocked());
    }

    [Fact]
    public void DoorsFollowTroubleOutsideTheInteriorAndSoundOncePerLock()
    {
        this.run(inBoundary);
        Assert.False(this.doorsLocked());
        World.Peds[3].IsDead = true;
        this.run(inBoundary);
        this.run(inBoundary);

        Assert.True(this.doorsLocked());
        // The last two door calls lock two different positions with the same arguments otherwise.
        // Two runs with trouble still record the lock sound once.
        List<object[]> doors = this.calls(Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE);
        Assert.Equal(new object[] { 4163671155u, -1389.21f, -587.6f, 30.22f, true, 0, 0 }, doors[doors.Count - 2]);
        Assert.Equal(new object[] { 4163671155u, -1387.51f, -586.54f, 30.22f, true, 0, 0 }, doors[doors.Count - 1]);
        Assert.Equal(new[] { new object[] { 107778 } }, this.calls(LockSound));

        Function.Calls.Clear();
        this.run(inInterior);
        Assert.Empty(this.calls(Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE));

        // Function.Calls was cleared before the interior run, so the single lock sound checked
        // below belongs to the second lock.
        World.Peds[3].IsDead = false;
        this.run(outside);
        this.run(inBoundary);
        Assert.False(this.doorsLocked());
        World.Peds[0].IsInCombat = true;
        this.run(inBoundary);
        Assert.Equal(new[] { new object[] { 107778 } }, this.calls(LockSound));
    }

    [Fact]
    public void ClosedNoticeShowsOncePerEntryWhileLocked()
    {
        // No notice appears while unlocked. Once locked, two runs at the entry post it once, and
        // going back to inBoundary lets it show again.
        this.run(inBoundary);
        this.run(atEntry);
        Assert.Empty(Notification.Tickers);

        this.run(inBoundary);
        World.Peds[1].IsInCombat = true;
        this.run(inBoundary);
        this.run(atEntry);
        this.run(atEntry);
        Assert.Equal(new[] { "The club is currently closed." }, Notification.Tickers);

        this.run(inBoundary);
        this.run(atEntry);
        Assert.Equal(2, Notification.Tickers.Count);
    }

    [Fact]
    public void TroubleCallsItsNativeWithZeroOnEveryTick()
    {
        this.run(inBoundary);
        Assert.Empty(this.calls(TroubleCall));

        // From the tick after trouble, the trouble native is called with 0f on each tick, so four
        // ticks give four calls.
        World.Peds[0].IsDead = true;
        this.run(inBoundary);
        Function.Calls.Clear();
        this.run(inBoundary);

        Assert.Equal(Enumerable.Repeat(new object[] { 0f }, 4), this.calls(TroubleCall));
    }

    [Fact]
    public void NonZeroStateSkipsTheTickAndStateThirtyFiveDeletesTrackedPeds()
    {
        this.run(inBoundary);
        // A State value of 2 makes leaving do nothing: no ped is released and the only native
        // called is the State query. A value of 35 deletes the tracked peds even from outside.
        Function.Returns[State] = 2;
        Function.Calls.Clear();
        this.run(outside);

        Assert.Equal(5, World.Peds.Count);
        Assert.False(World.Peds[0].IsNoLongerNeeded);
        Assert.All(Function.Calls, c => Assert.Equal(State, c.hash));

        Function.Returns[State] = 35;
        this.run(outside);
        Assert.Empty(World.Peds);
    }
}
