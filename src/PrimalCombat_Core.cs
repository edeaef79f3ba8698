/*
 * Hooks CompPrimalCombat into the game through Harmony patches. The melee dodge stat gets the
 * comp's dash bonus, capped at 0.50. A TakeDamage prefix uses up an armed dash block to cancel one
 * hit, and a postfix sends each hit that dealt damage to comp callbacks. Ranged hits credit the
 * shooter, while melee hits credit both the target and the attacking pawn. Each successful shot
 * then uses up Deadeye through the Verb_Shoot postfix. PrimalCombatDefOf holds the hediff defs
 * these parts refer to.
 */
using System.Linq;
using UnityEngine;
using Verse;
using RimWorld;
using HarmonyLib;

namespace PrimalCombat
{
    // Referencias a defs de hediff — evita Verse.DefDatabase inline en todo el codigo
    [DefOf]
    public static class PrimalCombatDefOf
    {
        /// <summary>
        /// The game's DefOf binding fills each field with the HediffDef whose defName matches the
        /// field name.
        /// </summary>
        public static HediffDef PC_SurvivalInstinct;
        public static HediffDef PC_Berserker;
        public static HediffDef PC_Deadeye;
        public static HediffDef PC_DashBurst;
        public static HediffDef PC_Exhausted;

        static PrimalCombatDefOf() { }
    }

    // Bonificacion de esquiva — Dash + Survival Instinct
    [HarmonyPatch(typeof(StatWorker), "GetValueUnfinalized")]
    public static class Patch_DodgeStat
    {
        /// <summary>
        /// Upper bound used when the dash bonus is added.
        /// </summary>
        private const float VanillaDodgeCap = 0.50f;

        public static void Postfix(StatWorker __instance, StatRequest req, ref float __result)
        {
            // Solo actuar en la estadistica de esquiva melee
            if (Traverse.Create(__instance).Field<StatDef>("stat").Value?.defName != "MeleeDodgeChance") return;

            if (!(req.Thing is Pawn pawn)) return;

            var comp = pawn.GetComp<CompPrimalCombat>();
            if (comp == null) return;

            float bonus = comp.DashDodgeBonus;
            // With no bonus the vanilla result is left untouched, so the cap is applied only while
            // a bonus is in effect. Example: 0.30 + 0.25 gives min(0.55, 0.50) = 0.50; a base
            // already above the cap is kept.
            if (bonus <= 0f) return;

            // Aplica el bonus limitado al cap vanilla del 50%
            __result = Mathf.Max(__result, Mathf.Min(__result + bonus, VanillaDodgeCap));
        }
    }

    // Prefix/Postfix sobre TakeDamage — captura hits recibidos y dados
    [HarmonyPatch(typeof(Thing), nameof(Thing.TakeDamage))]
    public static class Patch_TakeDamage
    {
        // Prefix: si el bloqueo del Dash esta activo, cancela el ataque
        public static bool Prefix(Thing __instance, DamageInfo dinfo, ref DamageWorker.DamageResult __result)
        {
            // Things other than pawns always run the original TakeDamage.
            if (!(__instance is Pawn target)) return true;

            var comp = target.GetComp<CompPrimalCombat>();
            if (comp == null || !comp.dashBlockActive) return true;

            // Dash bloqueo — cancela el ataque sin aplicar dano
            comp.dashBlockActive = false;
            comp.NotifyDashBlocked();
            // Returning false skips the original. The empty result gives callers a non-null value
            // with zero damage, so the Postfix, which Harmony still runs, exits at its damage
            // check.
            __result = new DamageWorker.DamageResult();
            return false;
        }

        public static void Postfix(Thing __instance, DamageInfo dinfo, DamageWorker.DamageResult __result)
        {
            // Blocked hits and hits that dealt no damage end here, so no charge is granted for
            // them.
            if (__result == null || __result.totalDamageDealt <= 0f) return;

            if (!(__instance is Pawn target)) return;

            // A melee hit always carries a weapon (an unarmed attack carries the attacker's own
            // def); damage with none, such as fire or an explosion, is neither ranged nor melee.
            bool isRanged = dinfo.Weapon?.IsRangedWeapon ?? false;

            if (isRanged)
            {
                // Hit a distancia — Deadeye charge en el atacante
                var shooter = GetShooterPawn(dinfo);
                // Either the shooter or its comp may be null, and in that case nothing is
                // credited.
                shooter?.GetComp<CompPrimalCombat>()?.OnRangedHit();
            }
            else if (dinfo.Weapon != null)
            {
                // Hit melee recibido
                target.GetComp<CompPrimalCombat>()?.OnMeleeHitReceived();

                // Hit melee dado
                if (dinfo.Instigator is Pawn attacker)
                    attacker.GetComp<CompPrimalCombat>()?.OnMeleeHitGiven();
            }
        }

        // El instigator del bullet es el pawn que disparo via reflection
        private static Pawn GetShooterPawn(DamageInfo dinfo)
        {
            if (dinfo.Instigator is Pawn directPawn) return directPawn;
            if (dinfo.Instigator != null)
            {
                // When the instigator is not a pawn, a field named launcher on its runtime type is
                // read by reflection. If the field is missing or does not hold a Pawn, the result
                // is null.
                var launcherField = AccessTools.Field(dinfo.Instigator.GetType(), "launcher");
                if (launcherField != null)
                    return launcherField.GetValue(dinfo.Instigator) as Pawn;
            }
            return null;
        }
    }

    // Postfix sobre Verb_Shoot para consumir carga de Deadeye post-disparo
    [HarmonyPatch(typeof(Verb_Shoot), "TryCastShot")]
    public static class Patch_VerbShoot
    {
        public static void Postfix(Verb_Shoot __instance, bool __result)
        {
            // Only casts that returned true use up a Deadeye shot.
            if (!__result) return;

            var pawn = __instance.CasterPawn;
            // A verb with no caster pawn, such as one on a turret, is ignored.
            if (pawn == null) return;

            var comp = pawn.GetComp<CompPrimalCombat>();
            if (comp == null) return;

            comp.ConsumeDeadeyeShot();
        }
    }
}
