using System;
using GTA;
using GTA.Math;

/// <summary>
/// Wraps one created ped; getPed returns null when creation failed, and the init actions then never
/// run.
/// </summary>
public class SpawnedPed
{
    private Ped ped = null;

    public delegate void PedInitActions(Ped p);
    public SpawnedPed(PedHash[] hashOptions, Vector3 pos, float heading, PedInitActions actions)
    {
        // A new Random per call; hashOptions must be non-empty or Next(0, 0) yields 0 and indexing
        // throws.
        Random rnd = new Random();
        PedHash randomHash = hashOptions[rnd.Next(0, hashOptions.Length)];
        ped = World.CreatePed(randomHash, pos, heading);
        if (ped != null)
        {
            actions(this.ped);
        }
    }

    public Ped getPed()
    {
        return this.ped;
    }

}
