using System;
using System.IO;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrimalCombat.Tests
{
    // Loads the mod folder (the repo root) once, as the game does at startup, and starts games on it.
    public static class TestGame
    {
        public static readonly string LoadLog;

        static TestGame()
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            ModLoader.LoadMod(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../..")));
            Console.SetOut(console);
            LoadLog = log.ToString();
        }

        public static ThingDef Def(string defName) => DefDatabase<ThingDef>.GetNamed(defName);

        // A new game with one drafted Human pawn of the faction spawned on the map.
        public static Pawn NewGame(Faction faction, int skillLevel = 0, int gameStartAbsTick = 0)
        {
            Find.NewGame(gameStartAbsTick);
            DebugSettings.godMode = false;
            Rand.Seed = 1;
            return Spawn(faction, skillLevel);
        }

        public static Pawn Spawn(Faction faction, int skillLevel = 0)
        {
            Pawn pawn = PawnGenerator.GeneratePawn(Def("Human"), faction, "Pawn" + Find.CurrentMap.things.Count);
            pawn.skills.skills.ForEach(s => s.Level = skillLevel);
            pawn.Drafted = true;
            Find.CurrentMap.Spawn(pawn, new Vector3(Find.CurrentMap.things.Count, 0f, 0f));
            return pawn;
        }

        // The pawn's gizmo whose label starts with the text, as the player sees it.
        public static Command_Action Button(Pawn pawn, string label) =>
            pawn.GetGizmos().OfType<Command_Action>().First(g => g.defaultLabel.StartsWith(label));

        public static void Ticks(int count)
        {
            for (int i = 0; i < count; i++)
                Find.TickManager.DoSingleTick();
        }
    }
}
