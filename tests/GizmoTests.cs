/*
 * Checks the gizmos CompPrimalCombat shows: the four bar commands a drafted colonist gets, the
 * god-mode dev buttons and the widths at which the bars are drawn. A raider of another faction and
 * an undrafted colonist get none.
 */
using System.Linq;
using RimWorld;
using Verse;
using Xunit;
using static PrimalCombat.Tests.TestGame;

namespace PrimalCombat.Tests
{
    public class GizmoTests
    {
        [Fact]
        public void ADraftedColonistSeesFourTranslatedBarsDrawnToTheirFill()
        {
            Pawn colonist = NewGame(Faction.OfPlayer);
            Pawn raider = Spawn(new Faction("Raiders"));
            Pawn undrafted = Spawn(Faction.OfPlayer);
            undrafted.Drafted = false;
            colonist.GetComp<CompPrimalCombat>().staminaBar = 0.5f;

            var bars = colonist.GetGizmos().Cast<Command_PrimalBar>().ToList();
            Assert.Equal(new[] { "Stamina Lv.0", "Dash", "Berserker", "Deadeye" }, bars.Select(b => b.defaultLabel));
            Assert.Empty(raider.GetGizmos());
            Assert.Empty(undrafted.GetGizmos());
            // drawnBoxes is static and keeps earlier draws, so it is emptied before this grid is
            // drawn.
            Widgets.drawnBoxes.Clear();
            GizmoGridDrawer.DrawGizmoGrid(bars, 0f);
            // Only the boxes 7 high are bars. The 34.5 follows stamina's label order and is half
            // of the 69 track, matching its 0.5 fill.
            Assert.Equal(new[] { 69f, 34.5f, 69f, 69f, 69f, 69f },
                Widgets.drawnBoxes.Where(b => b.rect.height == 7f).Select(b => b.rect.width));
        }

        [Fact]
        public void DevButtonsShowOnlyInGodModeAndEachDoesItsAct()
        {
            Pawn pawn = NewGame(Faction.OfPlayer);
            var comp = pawn.GetComp<CompPrimalCombat>();
            // Without god mode, only the four bars show.
            Assert.Equal(4, pawn.GetGizmos().Count());
            DebugSettings.godMode = true;
            // Dash is pressed first, so the reset below has a running cooldown and an open window
            // to clear.
            Button(pawn, "Dash").ProcessInput();

            Button(pawn, "DEV: Fill Stamina").ProcessInput();
            Assert.Equal(1f, comp.staminaBar);
            Button(pawn, "DEV: Empty Stamina").ProcessInput();
            Assert.Equal(0f, comp.staminaBar);
            Button(pawn, "DEV: Fill Berserker").ProcessInput();
            Assert.Equal(1f, comp.berserkerBar);
            Button(pawn, "DEV: Empty Berserker").ProcessInput();
            Assert.Equal(0f, comp.berserkerBar);
            Button(pawn, "DEV: Fill Deadeye").ProcessInput();
            Assert.Equal(1f, comp.deadeyeBar);
            Button(pawn, "DEV: Empty Deadeye").ProcessInput();
            Assert.Equal(0f, comp.deadeyeBar);
            Button(pawn, "DEV: Reset Dash Cooldown").ProcessInput();
            Assert.True(comp.DashReady && !comp.dashBlockActive);
            Button(pawn, "DEV: Max Dash Mastery").ProcessInput();
            Assert.Equal(20, comp.DashLevel);
            Button(pawn, "DEV: Trigger Survival Instinct").ProcessInput();
            Assert.True(pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_SurvivalInstinct));
        }
    }
}
