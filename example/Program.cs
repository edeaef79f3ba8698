// The start: plays the game's part for the mod through the stand-in in stubs/, and no more.
using System;
using System.IO;
using System.Linq;
using PrimalCombat;
using RimWorld;
using UnityEngine;
using Verse;

Console.WriteLine("== The game loads the mod folder");
// Four folders up from the build output; LoadMod reads Assemblies, Defs and
// Languages/English/Keyed under it, and textures are looked up there later.
ModLoader.LoadMod(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../..")));

Console.WriteLine("== A new game: a drafted colonist and a raider on the map, god mode on");
Find.NewGame();
Rand.Seed = 7;
ThingDef human = DefDatabase<ThingDef>.GetNamed("Human");
Pawn colonist = PawnGenerator.GeneratePawn(human, Faction.OfPlayer, "Ana");
Pawn raider = PawnGenerator.GeneratePawn(human, new Faction("Raiders"), "Raider");
colonist.Drafted = true;
foreach (Pawn pawn in new[] { colonist, raider })
{
    pawn.skills.skills.ForEach(s => s.Level = 12);
    Find.CurrentMap.Spawn(pawn, new Vector3(pawn == colonist ? 10f : 12f, 0f, 10f));
}
DebugSettings.godMode = true;
var comp = colonist.GetComp<CompPrimalCombat>();
// Asks the comps for their gizmos again on each call, so it sees the current buttons; First throws
// if no Command_Action label starts with the text.
Command_Action Button(string label) => colonist.GetGizmos().OfType<Command_Action>().First(g => g.defaultLabel.StartsWith(label));

Console.WriteLine("== They trade melee hits and rifle shots");
ThingDef rifle = DefDatabase<ThingDef>.GetNamed("Gun_Rifle");
var colonistShot = new Verb_Shoot { caster = colonist, equipmentDef = rifle };
var raiderShot = new Verb_Shoot { caster = raider, equipmentDef = rifle };
// Ticks before hitting, so damage from tick t is first seen at tick t+1. Each side takes 40
// one-point hits and 26 ten-point shots (1200 / 45 = 26.7). Unless patches change them, that is
// 300 severity, so pain sums to 3.00 and is capped at 1.00.
for (int tick = 1; tick <= 1200; tick++)
{
    Find.TickManager.DoSingleTick();
    if (tick % 30 == 0)
    {
        raider.TakeDamage(new DamageInfo(1f, colonist, colonist.def));
        colonist.TakeDamage(new DamageInfo(1f, raider, raider.def));
    }
    if (tick % 45 == 0)
    {
        colonistShot.TryStartCastOn(raider);
        raiderShot.TryStartCastOn(colonist);
    }
}
Console.WriteLine($"Ana: berserker {comp.berserkerBar:F2}, deadeye {comp.deadeyeBar:F2}, pain {colonist.health.hediffSet.PainTotal:F2}");

Console.WriteLine("== DEV buttons, the berserker button, then Dash and a hit inside its window");
Button("DEV: Fill Stamina").ProcessInput();
Button("DEV: Reset Dash Cooldown").ProcessInput();
Button("DEV: Max Dash Mastery").ProcessInput();
if (comp.berserkerBar >= 1f) Button("Berserker ready").ProcessInput();
Button("Dash").ProcessInput();
DamageWorker.DamageResult blocked = colonist.TakeDamage(new DamageInfo(5f, raider, raider.def));
Console.WriteLine($"Hit inside the dash window dealt {blocked.totalDamageDealt} damage");
for (int tick = 0; tick < 200; tick++)
    Find.TickManager.DoSingleTick();

Console.WriteLine("== Ana's gizmos, drawn");
foreach (Command_Action gizmo in colonist.GetGizmos().Cast<Command_Action>())
    Console.WriteLine($"{gizmo.defaultLabel} | disabled: {gizmo.Disabled} {gizmo.disabledReason}");
GizmoGridDrawer.DrawGizmoGrid(colonist.GetGizmos(), 0f);
Console.WriteLine($"Ana's melee dodge chance: {colonist.GetStatValue(StatDefOf.MeleeDodgeChance):F2} (base {StatDefOf.MeleeDodgeChance.defaultBaseValue:F2})");

Console.WriteLine("== Save Ana's comp and load it into a new pawn");
string save = Scribe.SaveThing(colonist);
Console.WriteLine(save);
Pawn loaded = PawnGenerator.GeneratePawn(human, Faction.OfPlayer, "Loaded");
// A pawn made from the same def gets the same comps, so each comp reads its own values back;
// values missing from the save load as their defaults.
Scribe.LoadThing(loaded, save);
var loadedComp = loaded.GetComp<CompPrimalCombat>();
Console.WriteLine($"Loaded: dash level {loadedComp.DashLevel}, stamina {loadedComp.staminaBar:F2}, berserker active {loadedComp.berserkerActive}");
