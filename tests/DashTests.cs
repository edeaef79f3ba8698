/*
 * Checks the Dash ability of CompPrimalCombat: what a press costs and grants, how its window
 * absorbs one hit, and how cost, cooldown and dodge chance scale with dash XP. Tests press the
 * gizmo and advance time one game tick at a time.
 */
using RimWorld;
using Verse;
using Xunit;
using static PrimalCombat.Tests.TestGame;

namespace PrimalCombat.Tests
{
    public class DashTests
    {
        [Fact]
        public void TheDashButtonSpendsStaminaAndOpensAWindowThatCancelsOneHitForXp()
        {
            Pawn pawn = NewGame(Faction.OfPlayer);
            Pawn raider = Spawn(new Faction("Raiders"));
            var comp = pawn.GetComp<CompPrimalCombat>();
            Button(pawn, "Dash").ProcessInput();

            Assert.Equal(0.7f, comp.staminaBar, 4);
            Assert.Equal(5f, comp.dashXP);
            Assert.True(pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_DashBurst));
            Assert.Equal("Dash (3s)", Button(pawn, "Dash").defaultLabel);
            // The absorbed hit is worth 15 XP, taking it from 5 to 20. It also charges no
            // Berserker bar, and the next hit deals its full 5.
            Assert.Equal(0f, pawn.TakeDamage(new DamageInfo(5f, raider, raider.def)).totalDamageDealt);
            Assert.Equal(0f, pawn.health.hediffSet.PainTotal);
            Assert.False(pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_DashBurst));
            Assert.Equal(20f, comp.dashXP);
            Assert.Equal(0f, comp.berserkerBar);
            Assert.Equal(0f, raider.GetComp<CompPrimalCombat>().berserkerBar);
            Assert.Equal(5f, pawn.TakeDamage(new DamageInfo(5f, raider, raider.def)).totalDamageDealt);
        }

        [Fact]
        public void CostAndCooldownShrinkWithDashLevel()
        {
            Pawn pawn = NewGame(Faction.OfPlayer, gameStartAbsTick: 5000);
            var comp = pawn.GetComp<CompPrimalCombat>();
            Button(pawn, "Dash").ProcessInput();
            // At level 0 the cooldown is 480 ticks. After 479 of them, one tick is left, and the
            // label rounds it up to 1s.
            Ticks(479);
            Assert.Equal("Dash cooldown (1s)", Button(pawn, "Dash").defaultLabel);
            Assert.True(Button(pawn, "Dash").Disabled);
            Ticks(1);
            // 2000 XP cuts the cost from 0.3 to 0.2 of the bar and the cooldown from 480 to 240
            // ticks.
            comp.dashXP = 2000f;
            comp.staminaBar = 1f;
            Button(pawn, "Dash").ProcessInput();
            Assert.Equal(0.8f, comp.staminaBar, 4);
            Ticks(239);
            Assert.False(comp.DashReady);
            Ticks(1);
            Assert.Equal("Dash", Button(pawn, "Dash").defaultLabel);
            Assert.False(Button(pawn, "Dash").Disabled);
        }

        [Fact]
        public void TheDodgeChanceRisesWithDashLevelUpToFiftyPercent()
        {
            Pawn pawn = NewGame(Faction.OfPlayer);
            var comp = pawn.GetComp<CompPrimalCombat>();
            Assert.Equal(0.05f, pawn.GetStatValue(StatDefOf.MeleeDodgeChance), 4);
            comp.dashXP = 1250f;
            // 1250 XP adds 0.12 to the 0.05 base.
            Assert.Equal(0.17f, pawn.GetStatValue(StatDefOf.MeleeDodgeChance), 4);
            // With a 0.45 base, 0.45 + 0.12 = 0.57 is capped at 0.50. The base is shared static
            // state, so finally restores it for later tests.
            StatDefOf.MeleeDodgeChance.defaultBaseValue = 0.45f;
            try
            {
                Assert.Equal(0.50f, pawn.GetStatValue(StatDefOf.MeleeDodgeChance), 4);
            }
            finally
            {
                StatDefOf.MeleeDodgeChance.defaultBaseValue = 0.05f;
            }
        }
    }
}
