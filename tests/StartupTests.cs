/*
 * Checks what loading the mod leaves behind, using the console output captured while it loaded.
 */
using System.Linq;
using RimWorld;
using Verse;
using Xunit;
using static PrimalCombat.Tests.TestGame;

namespace PrimalCombat.Tests
{
    public class StartupTests
    {
        [Fact]
        public void LoadingTheModBindsDefsPatchesAndInjectsTheCompIntoHumanlikeDefsOnce()
        {
            // The log lines are matched word for word, so changing the mod's messages breaks these
            // checks.
            Assert.Contains("[PrimalCombat] Harmony patches aplicados.", LoadLog);
            Assert.Contains("[PrimalCombat] CompPrimalCombat inyectado en 1 ThingDefs humanoides.", LoadLog);
            Assert.DoesNotContain("[error]", LoadLog);
            Assert.Equal("PC_Exhausted", PrimalCombatDefOf.PC_Exhausted.defName);
            Assert.All(new[] { PrimalCombatDefOf.PC_SurvivalInstinct, PrimalCombatDefOf.PC_Berserker,
                PrimalCombatDefOf.PC_Deadeye, PrimalCombatDefOf.PC_DashBurst }, Assert.NotNull);
            // Single proves the comp went into Human once. The log counts one humanlike def, and
            // Muffalo gets no comp.
            Assert.Single(Def("Human").comps.OfType<CompProperties_PrimalCombat>());
            Assert.Empty(Def("Muffalo").comps);

            Pawn pawn = NewGame(Faction.OfPlayer);
            Assert.NotNull(pawn.GetComp<CompPrimalCombat>());
        }
    }
}
