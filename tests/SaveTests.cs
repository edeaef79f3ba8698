/*
 * Checks that CompPrimalCombat's saved fields survive a Scribe save and load, and that loading a
 * save without its keys gives the same values as a new pawn.
 */
using RimWorld;
using Verse;
using Xunit;
using static PrimalCombat.Tests.TestGame;

namespace PrimalCombat.Tests
{
    public class SaveTests
    {
        [Fact]
        public void SavedValuesComeBackAndASaveWithoutTheKeysLoadsTheDefaults()
        {
            Pawn pawn = NewGame(Faction.OfPlayer);
            Pawn raider = Spawn(new Faction("Raiders"));
            pawn.TakeDamage(new DamageInfo(1f, raider, raider.def));
            pawn.GetComp<CompPrimalCombat>().deadeyeBar = 1f;
            Button(pawn, "Deadeye ready").ProcessInput();
            Ticks(10);
            Button(pawn, "Dash").ProcessInput();
            string save = Scribe.SaveThing(pawn);
            string fresh = Scribe.SaveThing(PawnGenerator.GeneratePawn(Def("Human"), Faction.OfPlayer));

            Pawn loaded = PawnGenerator.GeneratePawn(Def("Human"), Faction.OfPlayer);
            Scribe.LoadThing(loaded, save);
            var comp = loaded.GetComp<CompPrimalCombat>();
            // Traced: one 1-damage hit gives 0.05 Berserker, Deadeye at activation has 3 shots,
            // and the dash at tick 10 gives 5 XP and leaves 0.7 stamina.
            Assert.Equal(new object[] { 10, true, 10, 5f, 0.7f, 0.05f, true, 3 }, new object[] { comp.dashLastUsedTick,
                comp.dashBlockActive, comp.dashActivatedTick, comp.dashXP, comp.staminaBar, comp.berserkerBar,
                comp.deadeyeActive, comp.deadeyeShotsRemaining });
            // Saving the loaded pawn must give identical text, so no field is lost or altered.
            Assert.Equal(save, Scribe.SaveThing(loaded));
            Scribe.LoadThing(loaded, "<thing />");
            Assert.Equal(fresh, Scribe.SaveThing(loaded));
        }
    }
}
