/*
 * Builds developer-only command buttons for one pawn's CompPrimalCombat, and yields none unless
 * god mode is on. Each button's action captures the comp and the pawn. It either writes a comp
 * field directly (a bar to 0 or 1, the dash timestamp and block flag, or the dash XP) or adds the
 * survival hediff, then posts a neutral message naming the pawn. Order values from 89 to 96 keep
 * the buttons in a fixed sequence. Icons try a mod texture first and fall back to the vanilla
 * draft icon.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using UnityEngine;

namespace PrimalCombat
{
    // Gizmos de debug — aparecen solo con godMode activo desde CompPrimalCombat
    public static class PC_DebugActions
    {
        public static IEnumerable<Gizmo> GetDebugGizmos(CompPrimalCombat comp)
        {
            // Because this is an iterator method, the god mode check runs when enumeration starts,
            // not when GetDebugGizmos is called.
            if (!DebugSettings.godMode) yield break;

            // The lambdas below capture comp and pawn, so a button acts on the pawn it was built
            // for even if pressed later.
            var pawn = comp.Pawn;

            // Llenar Stamina
            var fillStamina = new Command_Action();
            fillStamina.defaultLabel = "DEV: Fill Stamina";
            fillStamina.defaultDesc  = "Llena la barra de Stamina al 100%.";
            // Passing false turns off failure reporting, so a missing mod texture returns null and
            // the ?? falls back to the draft icon. The fallback call passes true, so a failure
            // there is reported.
            fillStamina.icon         = ContentFinder<Texture2D>.Get("UI/PC_Dash", false)
                                       ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            fillStamina.action       = () =>
            {
                // Assigns the field directly instead of calling a comp method, so no other comp
                // logic runs here.
                comp.staminaBar = 1f;
                // The false argument keeps the message out of the message history, and the same
                // holds for every button here.
                Messages.Message("[PC] Stamina llenada: " + pawn.LabelShort, MessageTypeDefOf.NeutralEvent, false);
            };
            // Orders rise through the list. The half step 89.5 places Empty Stamina between Fill
            // Stamina (89) and Fill Berserker (90).
            fillStamina.Order = 89f;
            yield return fillStamina;

            var emptyStamina = new Command_Action();
            emptyStamina.defaultLabel = "DEV: Empty Stamina";
            emptyStamina.defaultDesc  = "Vacia la barra de Stamina (activa exhaustion).";
            emptyStamina.icon         = ContentFinder<Texture2D>.Get("UI/PC_Dash", false)
                                        ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            emptyStamina.action       = () =>
            {
                comp.staminaBar = 0f;
                Messages.Message("[PC] Stamina vaciada: " + pawn.LabelShort, MessageTypeDefOf.NeutralEvent, false);
            };
            emptyStamina.Order = 89.5f;
            yield return emptyStamina;

            // Llenar Berserker
            var fillBerserker = new Command_Action();
            fillBerserker.defaultLabel = "DEV: Fill Berserker";
            fillBerserker.defaultDesc  = "Llena la barra de Berserker al 100%.";
            fillBerserker.icon         = ContentFinder<Texture2D>.Get("UI/PC_Berserker", false)
                                         ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            fillBerserker.action       = () =>
            {
                comp.berserkerBar = 1f;
                Messages.Message("[PC] Berserker llenado: " + pawn.LabelShort, MessageTypeDefOf.NeutralEvent, false);
            };
            fillBerserker.Order = 90f;
            yield return fillBerserker;

            // Vaciar Berserker
            var emptyBerserker = new Command_Action();
            emptyBerserker.defaultLabel = "DEV: Empty Berserker";
            emptyBerserker.defaultDesc  = "Vacia la barra de Berserker.";
            emptyBerserker.icon         = ContentFinder<Texture2D>.Get("UI/PC_Berserker", false)
                                          ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            emptyBerserker.action       = () =>
            {
                comp.berserkerBar = 0f;
                Messages.Message("[PC] Berserker vaciado: " + pawn.LabelShort, MessageTypeDefOf.NeutralEvent, false);
            };
            emptyBerserker.Order = 91f;
            yield return emptyBerserker;

            // Llenar Deadeye
            var fillDeadeye = new Command_Action();
            fillDeadeye.defaultLabel = "DEV: Fill Deadeye";
            fillDeadeye.defaultDesc  = "Llena la barra de Deadeye al 100%.";
            fillDeadeye.icon         = ContentFinder<Texture2D>.Get("UI/PC_Deadeye", false)
                                       ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            fillDeadeye.action       = () =>
            {
                comp.deadeyeBar = 1f;
                Messages.Message("[PC] Deadeye llenado: " + pawn.LabelShort, MessageTypeDefOf.NeutralEvent, false);
            };
            fillDeadeye.Order = 92f;
            yield return fillDeadeye;

            // Vaciar Deadeye
            var emptyDeadeye = new Command_Action();
            emptyDeadeye.defaultLabel = "DEV: Empty Deadeye";
            emptyDeadeye.defaultDesc  = "Vacia la barra de Deadeye.";
            emptyDeadeye.icon         = ContentFinder<Texture2D>.Get("UI/PC_Deadeye", false)
                                        ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            emptyDeadeye.action       = () =>
            {
                comp.deadeyeBar = 0f;
                Messages.Message("[PC] Deadeye vaciado: " + pawn.LabelShort, MessageTypeDefOf.NeutralEvent, false);
            };
            emptyDeadeye.Order = 93f;
            yield return emptyDeadeye;

            // Resetear cooldown del Dash
            var resetCooldown = new Command_Action();
            resetCooldown.defaultLabel = "DEV: Reset Dash Cooldown";
            resetCooldown.defaultDesc  = "Resetea el cooldown del Dash.";
            resetCooldown.icon         = ContentFinder<Texture2D>.Get("UI/PC_Dash", false)
                                         ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            resetCooldown.action       = () =>
            {
                // The block flag is cleared along with the timestamp, so a reset does not leave
                // Patch_TakeDamage's Prefix armed to cancel the next hit.
                comp.dashLastUsedTick = -9999;
                comp.dashBlockActive  = false;
                Messages.Message("[PC] Dash reseteado: " + pawn.LabelShort, MessageTypeDefOf.NeutralEvent, false);
            };
            resetCooldown.Order = 94f;
            yield return resetCooldown;

            // XP de maestria de Dash — llena a nivel 20
            var maxMastery = new Command_Action();
            maxMastery.defaultLabel = "DEV: Max Dash Mastery";
            maxMastery.defaultDesc  = "Sube la maestria de Dash al nivel 20.";
            maxMastery.icon         = ContentFinder<Texture2D>.Get("UI/PC_Dash", false)
                                      ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            maxMastery.action       = () =>
            {
                // Overwrites rather than adds, so pressing the button again leaves the same XP
                // value.
                comp.dashXP = CompPrimalCombat.DashXpMax;
                Messages.Message("[PC] Dash maestria maxima: " + pawn.LabelShort, MessageTypeDefOf.NeutralEvent, false);
            };
            maxMastery.Order = 95f;
            yield return maxMastery;

            // Instinto de supervivencia — aplica el hediff directamente
            var triggerInstinct = new Command_Action();
            triggerInstinct.defaultLabel = "DEV: Trigger Survival Instinct";
            triggerInstinct.defaultDesc  = "Activa el Instinto de Supervivencia manualmente.";
            // This button skips the mod texture lookup and always uses the draft icon.
            triggerInstinct.icon         = ContentFinder<Texture2D>.Get("UI/Commands/Draft", true);
            triggerInstinct.action       = () =>
            {
                // Adds the hediff from PrimalCombatDefOf without checking whether the pawn already
                // has it.
                pawn.health.AddHediff(PrimalCombatDefOf.PC_SurvivalInstinct);
                Messages.Message("[PC] Survival Instinct activado: " + pawn.LabelShort,
                    MessageTypeDefOf.NeutralEvent, false);
            };
            triggerInstinct.Order = 96f;
            yield return triggerInstinct;
        }
    }
}
