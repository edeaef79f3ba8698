/*
 * Checks what CompPrimalCombat does as ticks pass: exhaustion on an empty stamina bar, the end of
 * each timed effect, regeneration, and Survival Instinct from heavy pain. Sixty ticks make a
 * second, so 300 ticks are the 5s in labels and 3600 the 60s of Deadeye.
 */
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
            // The bar refills during exhaustion, so it ends those 300 ticks a little above zero.
            Assert.InRange(comp.staminaBar, 0.01f, 0.1f);
        }

        [Fact]
        public void TimersEndAndStaminaRegeneratesWhileADeadOrUnspawnedPawnStaysFrozen()
        {
            Pawn pawn = NewGame(Faction.OfPlayer);
            var comp = pawn.GetComp<CompPrimalCombat>();
            DebugSettings.godMode = true;
            Button(pawn, "DEV: Fill Berserker").ProcessInput();
            Button(pawn, "Berserker ready").ProcessInput();
            Button(pawn, "DEV: Fill Deadeye").ProcessInput();
            Button(pawn, "Deadeye ready").ProcessInput();
            // All three effects start at tick 0. The dash window ends at 180, Berserker at 300 and
            // Deadeye at 3600.
            Button(pawn, "Dash").ProcessInput();

            Ticks(180);
            Assert.False(comp.dashBlockActive);
            Assert.False(pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_DashBurst));
            Assert.True(comp.berserkerActive);
            Ticks(120);
            Assert.False(pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_Berserker));
            // From 0.7 after the dash, 300 ticks of regeneration bring stamina to about 0.738.
            Assert.InRange(comp.staminaBar, 0.738f, 0.739f);
            Ticks(3299);
            Assert.True(comp.deadeyeActive);
            Ticks(1);
            Assert.False(pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_Deadeye));

            Button(pawn, "DEV: Reset Dash Cooldown").ProcessInput();
            Button(pawn, "Dash").ProcessInput();
            // Ticks do nothing to a dead pawn or to an unspawned one ticked directly. The window
            // stays open, stamina stays put, and an empty bar brings no exhaustion.
            pawn.Kill();
            Pawn unspawned = PawnGenerator.GeneratePawn(Def("Human"), Faction.OfPlayer);
            unspawned.GetComp<CompPrimalCombat>().staminaBar = 0f;
            float stamina = comp.staminaBar;
            Ticks(300);
            unspawned.Tick();
            Assert.True(comp.dashBlockActive);
            Assert.Equal(stamina, comp.staminaBar);
            Assert.Equal(0f, unspawned.GetComp<CompPrimalCombat>().staminaBar);
            Assert.False(unspawned.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_Exhausted));
        }

        [Fact]
        public void PainAtOrAboveFortyPercentBringsSurvivalInstinctAndLessPainNever()
        {
            // Every skill is 20 on both pawns, so only the damage differs: 41 against 39, either
            // side of the 40% line.
            Pawn hurt = NewGame(Faction.OfPlayer, skillLevel: 20);
            Pawn bruised = Spawn(Faction.OfPlayer, skillLevel: 20);
            hurt.TakeDamage(new DamageInfo(41f));
            bruised.TakeDamage(new DamageInfo(39f));
            bool bruisedGotIt = false;
            // The loop runs up to 3000 ticks and stops once the hurt pawn has the hediff. The
            // bruised pawn is checked on each tick until then, not only at the end.
            for (int i = 0; i < 3000 && !hurt.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_SurvivalInstinct); i++)
            {
                Ticks(1);
                bruisedGotIt |= bruised.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_SurvivalInstinct);
            }
            Assert.True(hurt.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_SurvivalInstinct));
            Assert.False(bruisedGotIt);
        }
    }
}
