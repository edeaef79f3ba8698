using RimWorld;
using Verse;
using Xunit;
using static PrimalCombat.Tests.TestGame;

namespace PrimalCombat.Tests
{
    public class TickTests
    {
        [Fact]
        public void AnEmptyBarExhaustsThePawnForFiveSecondsWhileTheBarRegenerates()
        {
            Pawn pawn = NewGame(Faction.OfPlayer);
            var comp = pawn.GetComp<CompPrimalCombat>();
            DebugSettings.godMode = true;
            Button(pawn, "DEV: Empty Stamina").ProcessInput();
            Ticks(1);

            Assert.True(pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_Exhausted));
            Assert.StartsWith("Exhausted (5s)", Button(pawn, "Exhausted").defaultLabel);
            Command_Action dash = Button(pawn, "Dash");
            Assert.True(dash.Disabled);
            Assert.Equal("Exhausted (5s)", dash.disabledReason);

            Ticks(300);
            Assert.False(pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_Exhausted));
            Assert.InRange(comp.staminaBar, 0.01f, 0.1f);
        }
    }
}
