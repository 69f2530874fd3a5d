// Does the host's part for Bmamas: creates the script and raises its ticks, while standard input
// plays the game through the stand-in in stubs/, one command a line (README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

// Printed for any line that matches no command or fails to parse, so bad input never ends the
// loop.
const string usage = "usage: at X Y Z | tick N | state N | ped I combat|injured|dead";
// The hash whose Function.Returns entry the state command sets. The tests use the same value for
// their State hash.
const Hash state = (Hash)2822294085854325189L;
// Makes float.Parse read '.' as the decimal point on any machine locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

Bmamas script = new Bmamas();
// Holds the last known locked flag for each door position. It survives the clearing of
// Function.Calls after each print, so doors set in earlier ticks are still listed.
Dictionary<string, bool> doors = new Dictionary<string, bool>();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        if (words.Length == 4 && words[0] == "at")
        {
            Game.Player.Character.Position = new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
        }
        else if (words.Length == 2 && words[0] == "tick")
        {
            // A count of zero or less raises no tick but still prints the world.
            for (int i = int.Parse(words[1]); i > 0; i--)
            {
                script.RaiseTick();
            }
            printWorld();
        }
        else if (words.Length == 2 && words[0] == "state")
        {
            Function.Returns[state] = int.Parse(words[1]);
        }
        else if (words.Length == 3 && words[0] == "ped" && words[2] == "combat")
        {
            // An index outside World.Peds, negative ones included, throws
            // ArgumentOutOfRangeException, which the catch turns into the usage message.
            World.Peds[int.Parse(words[1])].IsInCombat = true;
        }
        else if (words.Length == 3 && words[0] == "ped" && words[2] == "injured")
        {
            World.Peds[int.Parse(words[1])].IsInjured = true;
        }
        else if (words.Length == 3 && words[0] == "ped" && words[2] == "dead")
        {
            World.Peds[int.Parse(words[1])].IsDead = true;
        }
        else
        {
            Console.WriteLine(usage);
        }
    }
    catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentOutOfRangeException)
    {
        // Other exceptions end the program. For example, 'tick 99999999999' overflows int and
        // lands here.
        Console.WriteLine(usage);
    }
}

void printWorld()
{
    for (int i = 0; i < World.Peds.Count; i++)
    {
        Ped ped = World.Peds[i];
        Console.WriteLine($"ped {i}: model {(uint)ped.Model} at {ped.Position}, {ped.Task.Doing ?? "idle"}, "
            + $"{ped.Weapons.Weapon?.ToString() ?? "unarmed"} {ped.Weapons.Ammo}{(ped.IsNoLongerNeeded ? ", no longer needed" : "")}");
    }
    // Door calls carry the position in arguments 1 to 3 and the locked flag in argument 4. A later
    // call for the same position overwrites an earlier one.
    foreach ((Hash hash, object[] args) in Function.Calls.Where(c => c.hash == Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE))
    {
        doors[$"{args[1]} {args[2]} {args[3]}"] = (bool)args[4];
    }
    foreach (KeyValuePair<string, bool> door in doors)
    {
        Console.WriteLine($"door at {door.Key}: {(door.Value ? "locked" : "unlocked")}");
    }
    foreach (string ticker in Notification.Tickers)
    {
        Console.WriteLine("ticker: " + ticker);
    }
    // Identical calls are counted together, so a native called with the same arguments on each of
    // four ticks prints once, with x4.
    foreach (IGrouping<string, string> call in Function.Calls
        .Where(c => c.hash != Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE)
        .Select(c => $"{(ulong)c.hash}({string.Join(", ", c.args)})")
        .GroupBy(c => c))
    {
        Console.WriteLine($"native {call.Key} x{call.Count()}");
    }
    Function.Calls.Clear();
    Notification.Tickers.Clear();
}
