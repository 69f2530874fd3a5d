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

    // One generator for every spawn: generators made in the same moment share a time seed, so the
    // peds of one pass would all draw the same model.
    private static readonly Random rnd = new Random();

    public delegate void PedInitActions(Ped p);
    public SpawnedPed(PedHash[] hashOptions, Vector3 pos, float heading, PedInitActions actions)
    {
        // hashOptions must be non-empty or Next(0, 0) yields 0 and indexing throws.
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
