/*
 * Checks how combat hits charge the Berserker and Deadeye bars of CompPrimalCombat and what a full
 * bar does. Each test starts a fresh game, spawns a player colonist and a raider, then deals hits
 * or starts rifle casts and reads the comps, hediffs and gizmo labels.
 */
using RimWorld;
using Verse;
using Xunit;
using static PrimalCombat.Tests.TestGame;

namespace PrimalCombat.Tests
{
    public class ChargeTests
    {
        [Fact]
        public void MeleeHitsFillBothBarsAndOnlyANonPlayerPawnGoesBerserkByItself()
        {
            Pawn colonist = NewGame(Faction.OfPlayer);
            Pawn raider = Spawn(new Faction("Raiders"));
            var comp = colonist.GetComp<CompPrimalCombat>();
            // Each round the two pawns hit each other for 1. After 21 rounds the colonist's bar
            // reads exactly 1f, so it holds no charge above full.
            for (int i = 0; i < 21; i++)
            {
                colonist.TakeDamage(new DamageInfo(1f, raider, raider.def));
                raider.TakeDamage(new DamageInfo(1f, colonist, colonist.def));
            }

            Assert.True(raider.GetComp<CompPrimalCombat>().berserkerActive);
            Assert.True(raider.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_Berserker));
            Assert.Equal(1f, comp.berserkerBar);
            Assert.False(comp.berserkerActive);
            // A player pawn with a full bar waits for this press; only after it do the hediff and
            // the 5s label appear.
            Button(colonist, "Berserker ready").ProcessInput();
            Assert.True(colonist.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_Berserker));
            Assert.Equal("Berserker (5s)", Button(colonist, "Berserker").defaultLabel);
        }

        [Fact]
        public void RangedHitsCreditTheShooterAndEachShotInDeadeyeUsesOne()
        {
            Pawn colonist = NewGame(Faction.OfPlayer);
            Pawn raider = Spawn(new Faction("Raiders"));
            var comp = colonist.GetComp<CompPrimalCombat>();
            var rifle = new Verb_Shoot { caster = colonist, equipmentDef = Def("Gun_Rifle") };
            // Ten 1-damage rifle hits give the shooter 0.5, so each hit is worth 0.05.
            for (int i = 0; i < 10; i++)
                raider.TakeDamage(new DamageInfo(1f, colonist, Def("Gun_Rifle")));
            Assert.Equal(0.5f, comp.deadeyeBar, 4);
            for (int i = 0; i < 11; i++)
                rifle.TryStartCastOn(raider);
            // Casts at the raider leave both of its bars at zero, so the target is credited
            // nothing.
            Assert.Equal(0f, raider.GetComp<CompPrimalCombat>().deadeyeBar + raider.GetComp<CompPrimalCombat>().berserkerBar);

            Button(colonist, "Deadeye ready").ProcessInput();
            // Deadeye starts with three shots. Two casts leave 2, and the two later raider casts
            // each use one, so this cast at an unspawned, factionless pawn uses none.
            rifle.TryStartCastOn(PawnGenerator.GeneratePawn(Def("Human"), null));
            rifle.TryStartCastOn(raider);
            Assert.Equal("Deadeye (2 shots, 60s)", Button(colonist, "Deadeye").defaultLabel);
            rifle.TryStartCastOn(raider);
            rifle.TryStartCastOn(raider);
            Ticks(1);
            Assert.False(colonist.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_Deadeye));
        }

        [Fact]
        public void AHitThatDealsNoDamageOrCarriesNoWeaponChargesNothing()
        {
            Pawn colonist = NewGame(Faction.OfPlayer);
            Pawn raider = Spawn(new Faction("Raiders"));
            colonist.TakeDamage(new DamageInfo(0f, raider, raider.def));
            colonist.TakeDamage(new DamageInfo(5f, raider));
            Assert.Equal(0f, colonist.GetComp<CompPrimalCombat>().berserkerBar);
            Assert.Equal(0f, raider.GetComp<CompPrimalCombat>().berserkerBar);
        }
    }
}
