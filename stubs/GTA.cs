// A plain stand-in for the game host's script API, namespace GTA: only the members src/ calls,
// over an in-memory world. Not the game: whoever plays it (a test, the example) sets what the
// game would.
using System;
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
    public enum PedHash : uint
    {
    }

    public enum WeaponHash : uint
    {
        Pistol
    }

    [Flags]
    public enum AnimationFlags
    {
        Loop = 1
    }

    public abstract class Script
    {
        public event EventHandler Tick;

        public int Interval { get; set; }

        /// <summary>What the host does every Interval.</summary>
        public void RaiseTick()
        {
            this.Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Ped
    {
        public Ped(PedHash model, Vector3 position)
        {
            this.Model = model;
            this.Position = position;
        }

        public PedHash Model { get; }
        public Vector3 Position { get; set; }
        public bool IsInCombat { get; set; }
        public bool IsInjured { get; set; }
        public bool IsDead { get; set; }
        public bool IsNoLongerNeeded { get; private set; }
        public TaskInvoker Task { get; } = new TaskInvoker();
        public WeaponCollection Weapons { get; } = new WeaponCollection();

        public bool Exists()
        {
            return World.Peds.Contains(this);
        }

        public void Delete()
        {
            World.Peds.Remove(this);
        }

        public void MarkAsNoLongerNeeded()
        {
            this.IsNoLongerNeeded = true;
        }
    }

    /// <summary>Records what the ped was last told to do.</summary>
    public class TaskInvoker
    {
        public string Doing { get; private set; }

        public void StartScenarioInPlace(string name, int delay, bool playEnterAnim)
        {
            this.Doing = "scenario " + name;
        }

        public void PlayAnimation(string dictionary, string name, float speed, int duration, AnimationFlags flags)
        {
            this.Doing = $"animation {dictionary} {name} {flags}";
        }
    }

    public class WeaponCollection
    {
        public WeaponHash? Weapon { get; private set; }
        public int Ammo { get; private set; }

        public void Give(WeaponHash weapon, int ammo, bool equipNow, bool isAmmoLoaded)
        {
            this.Weapon = weapon;
            this.Ammo = ammo;
        }
    }

    public static class World
    {
        /// <summary>The peds that exist, in the order they were created.</summary>
        public static List<Ped> Peds { get; } = new List<Ped>();

        /// <summary>How many peds the world holds; past it CreatePed fails and returns null.</summary>
        public static int PedLimit { get; set; } = int.MaxValue;

        public static Ped CreatePed(PedHash model, Vector3 position, float heading)
        {
            if (Peds.Count >= PedLimit)
            {
                return null;
            }
            Ped ped = new Ped(model, position);
            Peds.Add(ped);
            return ped;
        }
    }

    public class Player
    {
        /// <summary>The player's ped; the host sets its Position.</summary>
        public Ped Character { get; } = new Ped(0, new Vector3());
    }

    public static class Game
    {
        public static Player Player { get; } = new Player();
    }
}
