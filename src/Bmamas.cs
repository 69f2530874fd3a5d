/*
 * Keeps a club area running each tick: three boxes turned to the club's heading track whether the
 * player is in the outer boundary, the interior or the entrance. Entering the boundary spawns four
 * bouncers and a DJ into trackedPeds, keyed by position. Leaving releases them, and while the
 * player is inside, checkTrouble sets isTrouble once any bouncer fights, is hurt or dies. Outside
 * the interior box, the two entry doors lock when isTrouble is set and unlock otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using ExtensionMethods;

public class Bmamas : Script
{
    /// <summary>
    /// Counts only ticks that pass the state check in onTick and is reset once past 5000.
    /// </summary>
    private int tickCounter = 0;

    /// <summary>
    /// One edge flag per box, passed by ref to handleEnterExit so that it can tell entering and
    /// leaving from staying.
    /// </summary>
    private bool hasEnteredBoundary = false;
    private bool hasEnteredInterior = false;
    private bool hasEnteredDoor = false;

    /// <summary>
    /// Once set, it stays set until the boundary is entered or left again, and checkTrouble returns
    /// early while it holds.
    /// </summary>
    private bool isTrouble = false;
    /// <summary>
    /// The last lock state applied: setEntryLocked compares against it, so its extra call runs only
    /// on a change to locked.
    /// </summary>
    private bool isEntryLocked = false;

    Vector3 boundaryMinPos = new Vector3(-1433f, -737f, 0f);
    Vector3 boundaryMaxPos = new Vector3(-1388f, -421f, 100f);
    RotatedBox boundaryBox = null;

    Vector3 interiorMinPos = new Vector3(-1389.86f, -644.02f, 25f);
    Vector3 interiorMaxPos = new Vector3(-1383.10f, -583.19f, 42f);
    RotatedBox interiorBox = null;

    Vector3 entryMinPos = new Vector3(-1389.12f, -587.52f, 27);
    Vector3 entryMaxPos = new Vector3(-1387.83f, -585.21f, 33);
    RotatedBox entryBox = null;

    Vector3 door1Pos = new Vector3(-1389.21f, -587.6f, 30.22f);
    Vector3 door2Pos = new Vector3(-1387.51f, -586.54f, 30.22f);

    (Vector3 pos, float heading)[] PedPositionsBouncer = new (Vector3, float)[]
    {
        (new Vector3(-1387.313f, -585.0936f, 29.16124f), 0f),
        (new Vector3(-1396.135f, -597.2775f, 29.23331f), -140f),
        (new Vector3(-1390.919f, -611.915f, 29.16157f), 90f),
        (new Vector3(-1381.331f, -620.1325f, 29.93445f), 90f)
    };

    PedHash[] PedHashesBouncer = new PedHash[] { 
        (PedHash)2681481517u, 
        (PedHash)1376128402u
    };

    /// <summary>
    /// Keyed by the spawn position's ToString, so each spot holds at most one ped, and checkTrouble
    /// and handlePedSpawn must build the key the same way.
    /// </summary>
    Dictionary<string, SpawnedPed> trackedPeds = new Dictionary<string, SpawnedPed>();

    public Bmamas()
    {
        this.Tick += onTick;
        this.Interval = 1;

        // The club's heading of -147.1 degrees, in the radians that RotatedBox takes.
        float yawRadians = -147.1f * (float)Math.PI / 180f;
        boundaryBox = new RotatedBox(boundaryMinPos, boundaryMaxPos, yawRadians);
        interiorBox = new RotatedBox(interiorMinPos, interiorMaxPos, yawRadians);
        entryBox = new RotatedBox(entryMinPos, entryMaxPos, yawRadians);
    }

    /* TROUBLE HANDLING*/

    private void checkTrouble()
    {
        if (this.isTrouble)
        {
            return;
        }
        // Only bouncer spots are checked, so the DJ never raises trouble; an unspawned spot counts
        // as calm.
        this.isTrouble = PedPositionsBouncer.Any(spawn =>
        {
            if (!trackedPeds.ContainsKey(spawn.pos.ToString()))
            {
                return false;
            }
            Ped p = trackedPeds[spawn.pos.ToString()].getPed();
            // A slot whose ped failed to spawn holds null and raises no trouble.
            return p != null && (p.IsInCombat || p.IsInjured || p.IsDead);
        });
    }

    /* DOORS HANDLING */

    private void setEntryLocked(bool locked)
    {
        // Both door states are sent on every call, even when nothing changed; only the bookkeeping
        // below is skipped then.
        Function.Call(
            Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE,
            4163671155u,
            door1Pos.X, door1Pos.Y, door1Pos.Z,
            locked,
            0,
            0
        );
        Function.Call(
            Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE,
            4163671155u,
            door2Pos.X, door2Pos.Y, door2Pos.Z,
            locked,
            0,
            0
        );

        if (this.isEntryLocked == locked)
        {
            return;
        }

        if (locked)
        {
            // Reached once per change from unlocked to locked, because the equal-state case
            // returned above.
            Function.Call((Hash)4752278595253525216L, 107778);
        }

        this.isEntryLocked = locked;
    }

    /* BUILDING AREA HANDLING */

    private bool isPlayerInBox(RotatedBox box)
    {
        Vector3 playerPos = Game.Player.Character.Position;
        return box.Contains(playerPos);
    }

    /* PED HANDLING */

    private void handlePedSpawn(PedHash[] hashOptions, Vector3 pos, float heading, SpawnedPed.PedInitActions actions)
    {
        // Respawns only for an empty slot, a ped that failed to spawn or one that no longer exists,
        // so re-entering keeps live peds.
        if (!trackedPeds.ContainsKey(pos.ToString()) || trackedPeds[pos.ToString()].getPed()?.Exists() != true)
        {
            trackedPeds[pos.ToString()] = new SpawnedPed(hashOptions, pos, heading, actions);
        }
    }

    /// <summary>
    /// On the tick containment flips, onEnter or onExit fires and the flag is updated. whileEntered
    /// or whileExited then runs on every call, so an entry tick runs onEnter and then whileEntered.
    /// </summary>
    private void handleEnterExit(
        ref bool hasEntered,
        RotatedBox box,
        Action onEnter = null,
        Action onExit = null,
        Action whileEntered = null,
        Action whileExited = null)
    {
        bool isInside = isPlayerInBox(box);

        if (!hasEntered && isInside)
        {
            onEnter?.Invoke();
            hasEntered = true;
        }
        else if (hasEntered && !isInside)
        {
            onExit?.Invoke();
            hasEntered = false;
        }

        // Check ongoing state
        if (isInside)
        {
            whileEntered?.Invoke();
        }
        else
        {
            whileExited?.Invoke();
        }
    }


    /* TICKS, CLEARING, CONFIG */

    private void onTick(object sender, EventArgs e)
    {
        if (this.tickCounter > 5000)
        {
            this.tickCounter = 0;
        }

        int currentState = Function.Call<int>((Hash)2822294085854325189L);
        // Clearing the dictionary after deleting the peds makes the next boundary entry spawn
        // every ped afresh.
        if (currentState == 35 && this.trackedPeds.Count > 0)
        {
            // A slot whose ped failed to spawn holds null and has nothing to delete.
            foreach (KeyValuePair<string, SpawnedPed> entry in this.trackedPeds)
            {
                entry.Value.getPed()?.Delete();
            }
            this.trackedPeds.Clear();
        }

        // The rest of the tick, the counter included, runs only when this call returns 0.
        if (Function.Call<int>((Hash)2822294085854325189L) != 0)
        {
            return;
        }

        this.tickCounter++;

        // Boundary & peds
        if (this.tickCounter % 4 == 0)
        {
            this.handleEnterExit(ref hasEnteredBoundary, boundaryBox,
                onEnter: () => {
                    // Entry clears isTrouble before spawning, and whileEntered then checks it
                    // again on the same tick.
                    this.isTrouble = false;
                    foreach ((Vector3 pos, float heading) in PedPositionsBouncer)
                    {
                        this.handlePedSpawn(PedHashesBouncer, pos, heading, (ped) => { 
                            ped.Task.StartScenarioInPlace("WORLD_HUMAN_CLUB_GUARD_STAND", 0, true);
                            ped.Weapons.Give(WeaponHash.Pistol, 100, false, true);
                        });
                    }
                    /* DJ */
                    this.handlePedSpawn(new PedHash[] { (PedHash)2972453492u }, new Vector3(-1381.322f, -616.2022f, 30.85992f), 90f, (ped) => {
                        ped.Task.PlayAnimation("anim@amb@nightclub@djs@tale_of_us@", "new_tou_sync_a_cc", -1f, -1, AnimationFlags.Loop);
                    });
                },
                onExit: () => {
                    // Peds are released to the game but kept in trackedPeds, so on re-entry
                    // handlePedSpawn keeps those that still exist.
                    foreach (KeyValuePair<string, SpawnedPed> entry in this.trackedPeds)
                    {
                        entry.Value.getPed()?.MarkAsNoLongerNeeded();
                    }
                    this.isTrouble = false;
                },
                whileEntered: () => {
                    this.checkTrouble();
                }
            );
        }

        // Lock Entries
        if (this.tickCounter % 1 == 0)
        {
            // Any count % 1 is 0, so these checks run on every counted tick.
            this.handleEnterExit(ref hasEnteredInterior, interiorBox,
                whileExited: () => {
                    if (this.isTrouble)
                    {
                        this.setEntryLocked(true);
                    } else
                    {
                        this.setEntryLocked(false);
                    }
                }
            );
            this.handleEnterExit(ref hasEnteredDoor, entryBox,
                onEnter: () => {
                    // The notice reads isEntryLocked, which changes only while the player is
                    // outside the interior box.
                    if (this.isEntryLocked)
                    {
                        Notification.PostTicker("The club is currently closed.", true, true);
                    }
                }
            );

            if (this.isTrouble)
            {
                Function.Call((Hash)8815058788752046232L, 0f);
            }
        }
    }
}
