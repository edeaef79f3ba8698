/*
 * Gives humanlike pawns a combat component that tracks a stamina bar, a timed dash, a melee
 * berserker charge and a ranged deadeye charge, plus a recurring chance of a pain-driven survival
 * buff. CompTick advances the timers, ends active modes, regenerates stamina, and rolls the
 * survival check and the AI dash check on staggered intervals. Each effect is applied and removed
 * as a hediff. The public hit hooks fill the bars, and NotifyDashBlocked awards extra dash XP.
 * Drafted player pawns see the bars as command buttons, PostExposeData saves the state, and a
 * startup class applies Harmony patches and adds the comp to humanlike ThingDefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace PrimalCombat
{
    // ─── Comp Properties ────────────────────────────────────────────────────
    public class CompProperties_PrimalCombat : CompProperties
    {
        /// <summary>
        /// Every def that holds these properties gets a CompPrimalCombat instance.
        /// </summary>
        public CompProperties_PrimalCombat()
        {
            compClass = typeof(CompPrimalCombat);
        }
    }

    // ─── Comp principal ─────────────────────────────────────────────────────
    public class CompPrimalCombat : ThingComp
    {
        // ── Constantes dash ──────────────────────────────────────────────────
        private const float DashXpPerUse     = 5f;
        /// <summary>
        /// A blocked hit is worth three times a plain use (15 against 5), so successful dodges
        /// level the dash faster.
        /// </summary>
        private const float DashXpPerBlock   = 15f;
        /// <summary>
        /// The cap equals DashXpPerLevel times DashMaxLevel (100 × 20), so XP stops exactly where
        /// DashLevel reaches 20.
        /// </summary>
        public const float DashXpMax         = 2000f;
        private const float DashXpPerLevel   = 100f;

        private const int   DashMaxLevel     = 20;
        /// <summary>
        /// DashCooldownTicks interpolates linearly between these two tick counts by DashLevel / 20.
        /// </summary>
        private const int   DashCooldownMax  = 480;  // nivel 0: 8s
        private const int   DashCooldownMin  = 240;  // nivel 20: 4s
        /// <summary>
        /// Length of the active dash window in ticks, which is 3 seconds at 60 ticks per second;
        /// CompTick ends the dash once it has passed.
        /// </summary>
        private const int   DashWindowTicks  = 180;

        // Stamina regen por tick: barra completa en 130s (nivel 0) a 110s (nivel 20)
        private const float StaminaCostMax      = 0.3f;
        /// <summary>
        /// These are fractions of a full bar of 1, so a full bar pays for three dashes at level 0
        /// (0.3 each) and five at level 20 (0.2 each).
        /// </summary>
        private const float StaminaCostMin      = 0.2f;
        private const float StaminaRegenLevel0  = 0.00012820512f; // 1/(130*60)
        private const float StaminaRegenLevel20 = 0.00015151515f; // 1/(110*60)

        // ── Constantes miniarcos ─────────────────────────────────────────────
        private const float BerserkerFillGiven    = 0.07f;
        /// <summary>
        /// Berserker charge per melee hit dealt and per melee hit taken; without doubling, 15 dealt
        /// hits or 20 taken hits fill the bar.
        /// </summary>
        private const float BerserkerFillReceived = 0.05f;
        private const int   BerserkerDurationMin  = 300;  // 5s
        private const int   BerserkerDurationMax  = 1200; // 20s

        /// <summary>
        /// Deadeye ends this many ticks after activation even if shots remain.
        /// </summary>
        private const int   DeadeyeTimeoutTicks   = 3600; // 60s

        // ── Survival Instinct ────────────────────────────────────────────────
        private const int   SurvivalCheckInterval = 150;
        /// <summary>
        /// Pain below this total makes the survival check return without a roll; at this value the
        /// chance starts at 0.10.
        /// </summary>
        private const float SurvivalPainMin       = 0.40f;

        // ── Estado dash ──────────────────────────────────────────────────────
        public int  dashLastUsedTick = -9999;
        /// <summary>
        /// While this is true, TryActivateDash refuses a second activation until ExpireDash clears
        /// it.
        /// </summary>
        public bool dashBlockActive  = false;
        /// <summary>
        /// The active window compares this value against TicksGame; -1 means no window is open.
        /// </summary>
        public int  dashActivatedTick = -1;
        /// <summary>
        /// DashLevel, and every level-scaled dash value, derive from this XP, which is capped at
        /// DashXpMax.
        /// </summary>
        public float dashXP          = 0f;

        // ── Estado stamina ───────────────────────────────────────────────────
        public float staminaBar = 1f;

        // ── Estado berserker ─────────────────────────────────────────────────
        public float berserkerBar    = 0f;
        public bool  berserkerActive = false;
        /// <summary>
        /// Holds the TicksGame value at which CompTick switches the mode off, or -1 while it is
        /// inactive.
        /// </summary>
        public int   berserkerEndTick = -1;

        // ── Estado deadeye ───────────────────────────────────────────────────
        public float deadeyeBar     = 0f;
        public bool  deadeyeActive  = false;
        /// <summary>
        /// ConsumeDeadeyeShot counts this down; at zero or below, CompTick ends the mode on the
        /// next tick.
        /// </summary>
        public int   deadeyeShotsRemaining = 0;
        /// <summary>
        /// The TicksGame value at activation, used for the 3600-tick timeout; -1 while inactive.
        /// </summary>
        public int   deadeyeStartTick      = -1;

        // Offset para distribuir CompTick entre pawns
        private int tickOffset;

        /// <summary>
        /// Every member below assumes the parent is a Pawn, because the cast yields null otherwise.
        /// </summary>
        public Pawn Pawn => parent as Pawn;

        // ════════════════════════════════════════════════════════════════════
        // CÁLCULOS DERIVADOS
        // ════════════════════════════════════════════════════════════════════

        public int DashLevel => Mathf.Min(
            Mathf.FloorToInt(dashXP / DashXpPerLevel), DashMaxLevel);

        /// <summary>
        /// Level is floored from XP: 250 XP gives level 2 (2.5 floored) and a bonus of 0.02, while
        /// 2000 XP gives the cap of 20 and 0.20.
        /// </summary>
        public float DashDodgeBonus => DashLevel * 0.01f;

        /// <summary>
        /// At level 10 the factor is 0.5, giving 480 + (240 − 480) × 0.5 = 360 ticks.
        /// </summary>
        public int DashCooldownTicks => Mathf.RoundToInt(
            Mathf.Lerp(DashCooldownMax, DashCooldownMin, DashLevel / (float)DashMaxLevel));

        /// <summary>
        /// The cooldown is computed live, so gaining a level after a use also shortens the cooldown
        /// that is already running.
        /// </summary>
        public bool DashReady => Find.TickManager.TicksAbs >= dashLastUsedTick + DashCooldownTicks;

        /// <summary>
        /// Level 10 gives a cost of 0.25 of the bar.
        /// </summary>
        public float DashStaminaCost => Mathf.Lerp(
            StaminaCostMax, StaminaCostMin, DashLevel / (float)DashMaxLevel);

        public float StaminaRegenRate => Mathf.Lerp(
            StaminaRegenLevel0, StaminaRegenLevel20, DashLevel / (float)DashMaxLevel);

        /// <summary>
        /// The cost is level-scaled, so the same bar value can allow a dash at a high level but not
        /// at a low one.
        /// </summary>
        public bool HasStamina => staminaBar >= DashStaminaCost;
        /// <summary>
        /// Exhaustion is read from the PC_Exhausted hediff rather than stored in a field.
        /// </summary>
        public bool IsExhausted => Pawn.health.hediffSet.HasHediff(
            PrimalCombatDefOf.PC_Exhausted);

        /// <summary>
        /// Fill for the dash button: it drains from 1 to 0 during the window, rises from 0 to 1
        /// during the cooldown, and stays full when the dash is ready.
        /// </summary>
        public float DashBarFill
        {
            get
            {
                if (dashBlockActive)
                {
                    int elapsed = Find.TickManager.TicksGame - dashActivatedTick;
                    // For example, 60 ticks into the 180-tick window gives 1 − 60/180 ≈ 0.67.
                    return Mathf.Clamp01(1f - elapsed / (float)DashWindowTicks);
                }
                if (!DashReady)
                {
                    // Unlike the window above, the cooldown is measured in TicksAbs, to match
                    // dashLastUsedTick.
                    int elapsed = Find.TickManager.TicksAbs - dashLastUsedTick;
                    // For example, 120 ticks after a use with a 360-tick cooldown the fill is
                    // 0.33.
                    return Mathf.Clamp01(elapsed / (float)DashCooldownTicks);
                }
                return 1f;
            }
        }

        // Regeneración en segundos mostrado en tooltip
        public int StaminaRegenSeconds => Mathf.RoundToInt(
            Mathf.Lerp(130f, 110f, DashLevel / (float)DashMaxLevel));

        // ════════════════════════════════════════════════════════════════════
        // TICK
        // ════════════════════════════════════════════════════════════════════

        public override void Initialize(CompProperties props)
        {
            base.Initialize(props);
            // A random phase within one survival interval staggers the periodic checks across
            // pawns. It is not saved, so it is drawn again each time the comp is initialized.
            tickOffset = Rand.Range(0, SurvivalCheckInterval);
        }

        public override void CompTick()
        {
            base.CompTick();
            Pawn pawn = Pawn;
            // Dead or unspawned pawns freeze completely: no timer expires and no stamina
            // regenerates until the pawn is spawned again.
            if (pawn.Dead || !pawn.Spawned) return;

            // Every timer here except the dash cooldown is measured in TicksGame.
            int ticksGame = Find.TickManager.TicksGame;

            // ── Survival Instinct ────────────────────────────────────────────
            if ((ticksGame + tickOffset) % SurvivalCheckInterval == 0)
                TryTriggerSurvivalInstinct();

            // ── Expirar dash ─────────────────────────────────────────────────
            if (dashBlockActive && ticksGame >= dashActivatedTick + DashWindowTicks)
                ExpireDash();

            // ── Expirar miniarcos ────────────────────────────────────────────
            if (berserkerActive && ticksGame >= berserkerEndTick)
                DeactivateBerserker();

            if (deadeyeActive)
            {
                // Running out of shots or reaching 3600 ticks after activation ends deadeye,
                // whichever comes first.
                bool expired = ticksGame >= deadeyeStartTick + DeadeyeTimeoutTicks;
                if (deadeyeShotsRemaining <= 0 || expired)
                    DeactivateDeadeye();
            }

            // ── Stamina regen ────────────────────────────────────────────────
            if (staminaBar < 1f)
            {
                // An empty bar is checked before the regen, which is added every tick while the
                // bar is below full, clamped at 1.
                if (staminaBar <= 0f && !IsExhausted)
                {
                    staminaBar = 0f;
                    pawn.health.AddHediff(PrimalCombatDefOf.PC_Exhausted);
                    if (pawn.Map != null)
                        MoteMaker.ThrowText(pawn.TrueCenter(), pawn.Map,
                            "PC_StaminaExhausted".Translate(5), 2f);
                }
                staminaBar = Mathf.Min(staminaBar + StaminaRegenRate, 1f);
            }

            // ── AI dash ──────────────────────────────────────────────────────
            if ((ticksGame + tickOffset) % 73 == 0)
                TryAIDash();
        }

        // ════════════════════════════════════════════════════════════════════
        // SURVIVAL INSTINCT
        // ════════════════════════════════════════════════════════════════════

        private void TryTriggerSurvivalInstinct()
        {
            Pawn pawn = Pawn;
            // An active buff blocks any new roll until the hediff is gone.
            if (pawn.health.hediffSet.HasHediff(PrimalCombatDefOf.PC_SurvivalInstinct)) return;

            float pain = pawn.health.hediffSet.PainTotal;
            if (pain < SurvivalPainMin) return;

            // Pain from 0.40 to 1.0 maps linearly onto a base chance from 0.10 to 0.40; pain of
            // 0.70 gives t = 0.5 and a chance of 0.25.
            float painFactor   = Mathf.Lerp(0.10f, 0.40f, (pain - SurvivalPainMin) / (1f - SurvivalPainMin));
            // Factor de correlación con skills: máx +16% total a nivel 20 de cada skill
            int meleeLevel = pawn.skills?.GetSkill(SkillDefOf.Melee)?.Level ?? 0;
            int shootLevel = pawn.skills?.GetSkill(SkillDefOf.Shooting)?.Level ?? 0;
            float meleeBonus = Mathf.Lerp(0f, 0.08f, meleeLevel / 20f);
            float shootBonus = Mathf.Lerp(0f, 0.08f, shootLevel / 20f);
            // Each skill adds up to 0.08 and the sum is capped at 0.5. For example, 0.25 + melee
            // 10 (0.04) + shooting 20 (0.08) gives 0.37, rolled once per 150-tick check while pain
            // stays at or above 0.40.
            float trigger  = Mathf.Min(painFactor + meleeBonus + shootBonus, 0.5f);

            if (Rand.Chance(trigger))
            {
                pawn.health.AddHediff(PrimalCombatDefOf.PC_SurvivalInstinct);
                if (pawn.Map != null)
                    MoteMaker.ThrowText(pawn.TrueCenter(), pawn.Map,
                        "PC_SurvivalInstinct".Translate(), 2f);
            }
        }

        // ════════════════════════════════════════════════════════════════════
        // DASH
        // ════════════════════════════════════════════════════════════════════

        public bool TryActivateDash()
        {
            // The call is refused during the cooldown, while a window is open, or when the bar
            // cannot cover the cost. Exhaustion alone does not block this call; the dash button
            // handles that case.
            if (!DashReady || dashBlockActive) return false;
            if (!HasStamina) return false;

            dashBlockActive  = true;
            // The window start uses TicksGame and the cooldown start uses TicksAbs, matching the
            // clocks their readers compare against, so each pair must be kept consistent.
            dashActivatedTick = Find.TickManager.TicksGame;
            dashLastUsedTick  = Find.TickManager.TicksAbs;
            // Each use grants 5 XP, so uses alone reach the next level every 20 dashes.
            dashXP            = Mathf.Min(dashXP + DashXpPerUse, DashXpMax);
            // The cost is read after the XP gain, so a use that crosses a level boundary is
            // charged at the new, lower cost.
            staminaBar        = Mathf.Max(0f, staminaBar - DashStaminaCost);

            // PC_DashBurst carries the dash effect for the duration of the window; ExpireDash
            // or the blocked hit that closes the window removes it.
            Pawn.health.AddHediff(PrimalCombatDefOf.PC_DashBurst);

            if (Pawn.Map != null)
                MoteMaker.ThrowText(Pawn.TrueCenter(), Pawn.Map,
                    "PC_Dash".Translate(), 1.5f);
            return true;
        }

        private void RemoveDashBurst()
        {
            var burst = Pawn.health.hediffSet.GetFirstHediffOfDef(PrimalCombatDefOf.PC_DashBurst);
            if (burst != null) Pawn.health.RemoveHediff(burst);
        }

        private void ExpireDash()
        {
            // CompTick reaches this once the 180-tick window has passed; it closes the window and
            // removes the burst hediff.
            dashBlockActive  = false;
            dashActivatedTick = -1;
            RemoveDashBurst();
        }

        public void NotifyDashBlocked()
        {
            // The TakeDamage prefix has already closed the window; this hook removes the burst
            // hediff, awards 15 XP and shows text.
            RemoveDashBurst();
            dashXP = Mathf.Min(dashXP + DashXpPerBlock, DashXpMax);
            if (Pawn.Map != null)
                MoteMaker.ThrowText(Pawn.TrueCenter(), Pawn.Map,
                    "PC_DashBlocked".Translate(), 2f);
        }

        private void TryAIDash()
        {
            if (!HasStamina) return;
            // CompTick runs this every 73 ticks for every spawned pawn, player colonists included.
            // With pain above 0.25 it tries a dash with a chance of 0.3, and TryActivateDash
            // still enforces the cooldown and the window.
            if (Pawn.health.hediffSet.PainTotal > 0.25f && Rand.Chance(0.3f))
                TryActivateDash();
        }

        // ════════════════════════════════════════════════════════════════════
        // MINIARCO: BERSERKER (Melee)
        // ════════════════════════════════════════════════════════════════════

        public void OnMeleeHitGiven()
        {
            // Charging pauses while berserker runs, so hits during the mode add nothing.
            if (berserkerActive) return;
            int level = Pawn.skills?.GetSkill(SkillDefOf.Melee)?.Level ?? 0;
            float amount = BerserkerFillGiven;
            // Melee skill gives a chance of doubling the charge to 0.14, from 0 at level 0 up to
            // 0.12 at level 20.
            if (Rand.Chance(Mathf.Lerp(0f, 0.12f, level / 20f))) amount *= 2f;
            berserkerBar = Mathf.Min(berserkerBar + amount, 1f);
            // Only pawns not controlled by the player activate at full charge by themselves; a
            // player colonist keeps a full bar until the button is pressed.
            if (berserkerBar >= 1f && !Pawn.IsColonistPlayerControlled)
                TryActivateBerserker();
        }

        public void OnMeleeHitReceived()
        {
            if (berserkerActive) return;
            int level = Pawn.skills?.GetSkill(SkillDefOf.Melee)?.Level ?? 0;
            float amount = BerserkerFillReceived;
            // The same doubling chance as for dealt hits makes a taken hit worth 0.10 when the
            // roll succeeds.
            if (Rand.Chance(Mathf.Lerp(0f, 0.12f, level / 20f))) amount *= 2f;
            berserkerBar = Mathf.Min(berserkerBar + amount, 1f);
            if (berserkerBar >= 1f && !Pawn.IsColonistPlayerControlled)
                TryActivateBerserker();
        }

        private void TryActivateBerserker()
        {
            // This is reached automatically for non-player pawns or from the gizmo button; it
            // spends the whole charge and starts the timed mode.
            berserkerBar    = 0f;
            berserkerActive = true;
            Pawn pawn = Pawn;
            int level = pawn.skills?.GetSkill(SkillDefOf.Melee)?.Level ?? 0;

            // Severity follows melee skill with a floor of 0.05. Level 10 gives a severity of 0.5
            // and a duration of 300 + 900 × 0.5 = 750 ticks.
            float severity      = Mathf.Max(0.05f, level / 20f);
            int   durationTicks = Mathf.RoundToInt(
                Mathf.Lerp(BerserkerDurationMin, BerserkerDurationMax, level / 20f));
            berserkerEndTick    = Find.TickManager.TicksGame + durationTicks;

            var h = HediffMaker.MakeHediff(PrimalCombatDefOf.PC_Berserker, pawn);
            // Severity is set before AddHediff so the hediff enters at the skill-based value.
            h.Severity = severity;
            pawn.health.AddHediff(h);

            if (pawn.Map != null)
                MoteMaker.ThrowText(pawn.TrueCenter(), pawn.Map,
                    "PC_Berserker".Translate(), 2.5f);
        }

        private void DeactivateBerserker()
        {
            // Called when the timer runs out; it clears the flag and removes the first
            // PC_Berserker hediff, if there is one.
            berserkerActive  = false;
            berserkerEndTick = -1;
            var h = Pawn.health.hediffSet.GetFirstHediffOfDef(PrimalCombatDefOf.PC_Berserker);
            if (h != null) Pawn.health.RemoveHediff(h);
        }

        // ════════════════════════════════════════════════════════════════════
        // MINIARCO: DEADEYE (Shooting)
        // ════════════════════════════════════════════════════════════════════

        public void OnRangedHit()
        {
            if (deadeyeActive) return;
            int level = Pawn.skills?.GetSkill(SkillDefOf.Shooting)?.Level ?? 0;
            // Deadeye charges 0.05 per ranged hit, so 20 hits fill it without doubling; shooting
            // skill gives up to a 0.10 doubling chance.
            float amount = 0.05f;
            if (Rand.Chance(Mathf.Lerp(0f, 0.10f, level / 20f))) amount *= 2f;
            deadeyeBar = Mathf.Min(deadeyeBar + amount, 1f);
            // As with berserker, only pawns not controlled by the player activate on their own.
            if (deadeyeBar >= 1f && !Pawn.IsColonistPlayerControlled)
                TryActivateDeadeye();
        }

        public void ConsumeDeadeyeShot()
        {
            // Outside the mode this does nothing, so shots fired while charging are not counted.
            if (!deadeyeActive) return;
            deadeyeShotsRemaining--;
        }

        private void TryActivateDeadeye()
        {
            deadeyeBar      = 0f;
            deadeyeActive   = true;
            deadeyeStartTick = Find.TickManager.TicksGame;
            Pawn pawn = Pawn;
            int level = pawn.skills?.GetSkill(SkillDefOf.Shooting)?.Level ?? 0;

            float severity             = Mathf.Max(0.05f, level / 20f);
            // The shot count scales from 3 to 8 with shooting skill; level 12 gives 3 + 5 × 0.6 =
            // 6.
            deadeyeShotsRemaining      = Mathf.RoundToInt(Mathf.Lerp(3f, 8f, level / 20f));

            var h = HediffMaker.MakeHediff(PrimalCombatDefOf.PC_Deadeye, pawn);
            h.Severity = severity;
            pawn.health.AddHediff(h);

            if (pawn.Map != null)
                MoteMaker.ThrowText(pawn.TrueCenter(), pawn.Map,
                    "PC_Deadeye".Translate(), 2.5f);
        }

        private void DeactivateDeadeye()
        {
            deadeyeActive        = false;
            deadeyeShotsRemaining = 0;
            deadeyeStartTick     = -1;
            var h = Pawn.health.hediffSet.GetFirstHediffOfDef(PrimalCombatDefOf.PC_Deadeye);
            // Reached either when the shots run out or at the timeout; it resets all three fields
            // to their inactive values.
            if (h != null) Pawn.health.RemoveHediff(h);
        }

        // ════════════════════════════════════════════════════════════════════
        // GIZMOS — solo se muestran cuando el pawn está draftado
        // ════════════════════════════════════════════════════════════════════

        public override IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            foreach (Gizmo g in base.CompGetGizmosExtra()) yield return g;

            Pawn pawn = Pawn;
            // Only drafted pawns of the player faction get these buttons; everyone else gets only
            // the base gizmos.
            if (pawn.Faction != Faction.OfPlayer) yield break;
            if (!pawn.Drafted) yield break;

            // ── Barra Stamina ────────────────────────────────────────────────
            bool exhausted = IsExhausted;
            int exhaustedSecs = 0;
            if (exhausted)
            {
                Hediff exh = pawn.health.hediffSet.GetFirstHediffOfDef(PrimalCombatDefOf.PC_Exhausted);
                // Remaining exhaustion seconds come from the hediff's disappear timer, rounded up;
                // a hediff without that comp shows 0.
                var comp = exh?.TryGetComp<HediffComp_Disappears>();
                if (comp != null)
                    exhaustedSecs = Mathf.Max(0, Mathf.CeilToInt(comp.ticksToDisappear / 60f));
            }
            string staminaLabel = exhausted
                ? "PC_StaminaExhausted".Translate(exhaustedSecs).ToString()
                : "PC_StaminaBar".Translate().ToString();
            // The stamina bar only displays a value: it is disabled with an empty action, and
            // shows red when exhausted and yellow otherwise. The Order values from -3 to 0 place
            // the stamina, dash, berserker and deadeye buttons in that sequence.
            yield return new Command_PrimalBar
            {
                fill          = staminaBar,
                isActive      = exhausted,
                barColor      = exhausted ? new Color(0.9f, 0.2f, 0.1f) : new Color(0.95f, 0.75f, 0.1f),
                defaultLabel  = $"{staminaLabel} Lv.{DashLevel}",
                defaultDesc   = "PC_StaminaDesc".Translate(
                    DashLevel,
                    Mathf.RoundToInt(DashDodgeBonus * 100f),
                    StaminaRegenSeconds).ToString(),
                icon          = ContentFinder<Texture2D>.Get("UI/PC_Dash", false) ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft"),
                action        = () => {},
                Disabled      = true,
                Order         = -3f
            };

            // ── Barra Dash ───────────────────────────────────────────────────
            int cd = Mathf.CeilToInt((dashLastUsedTick + DashCooldownTicks - Find.TickManager.TicksAbs) / 60f);
            // The label shows the seconds left in the window while active, the plain name when
            // ready, and otherwise the cooldown seconds, rounded up and clamped at 0.
            string dashLabel = dashBlockActive
                ? "PC_DashActive".Translate(
                    Mathf.CeilToInt((dashActivatedTick + DashWindowTicks - Find.TickManager.TicksGame) / 60f)).ToString()
                : DashReady ? "PC_Dash".Translate().ToString()
                            : "PC_DashCooldown".Translate(Mathf.Max(0, cd)).ToString();

            // The button is disabled during the cooldown, during an open window, on low stamina or
            // on exhaustion. The reason shown follows the priority exhaustion, low stamina, open
            // window, and then cooldown as the fallback.
            bool dashDisabled = !DashReady || dashBlockActive || !HasStamina || exhausted;
            string dashDisabledReason = exhausted
                ? "PC_StaminaExhausted".Translate(exhaustedSecs).ToString()
                : !HasStamina ? "PC_StaminaLow".Translate().ToString()
                : dashBlockActive ? "PC_DashBlockActive".Translate().ToString()
                : "PC_DashOnCooldown".Translate().ToString();

            // The dodge bonus times 100 gives a whole percent in the description, so level 7 shows
            // 7; the cooldown is shown as whole seconds, truncated.
            yield return new Command_PrimalBar
            {
                fill         = DashBarFill,
                isActive     = dashBlockActive,
                barColor     = new Color(0.15f, 0.8f, 0.3f),
                defaultLabel = dashLabel,
                defaultDesc  = "PC_DashDesc".Translate(
                    DashLevel,
                    Mathf.RoundToInt(DashDodgeBonus * 100f),
                    DashCooldownTicks / 60).ToString(),
                icon         = ContentFinder<Texture2D>.Get("UI/PC_Dash", false) ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft"),
                action       = () => TryActivateDash(),
                Disabled     = dashDisabled,
                disabledReason = dashDisabledReason,
                Order        = -2f
            };

            // ── Barra Berserker ──────────────────────────────────────────────
            int meleeLevel   = pawn.skills?.GetSkill(SkillDefOf.Melee)?.Level ?? 0;
            // Ready means a full bar with the mode off; only then is the button enabled with a
            // real action.
            bool berserkerReady = berserkerBar >= 1f && !berserkerActive;
            int berserkerSecs   = berserkerActive
                ? Mathf.Max(0, Mathf.CeilToInt((berserkerEndTick - Find.TickManager.TicksGame) / 60f))
                : 0;

            string berserkerLabel = berserkerActive
                ? "PC_BerserkerTimer".Translate(berserkerSecs).ToString()
                : berserkerReady ? "PC_BerserkerReady".Translate().ToString()
                : "PC_BerserkerBar".Translate().ToString();

            string berserkerDesc = "PC_BerserkerBarDesc".Translate(meleeLevel).ToString();

            // The bar is highlighted both while the mode runs and while a full charge waits for
            // the button.
            yield return new Command_PrimalBar
            {
                fill       = berserkerBar,
                isActive   = berserkerActive || berserkerReady,
                barColor   = new Color(0.85f, 0.15f, 0.1f),
                defaultLabel = berserkerLabel,
                defaultDesc  = berserkerDesc,
                icon       = ContentFinder<Texture2D>.Get("UI/PC_Berserker", false) ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft"),
                action     = berserkerReady ? (Action)(() => TryActivateBerserker()) : () => {},
                Disabled   = !berserkerReady,
                disabledReason = berserkerActive
                    ? "PC_BerserkerTimer".Translate(berserkerSecs).ToString()
                    : "PC_BerserkerNotReady".Translate().ToString(),
                Order      = -1f
            };

            // ── Barra Deadeye ────────────────────────────────────────────────
            int shootLevel      = pawn.skills?.GetSkill(SkillDefOf.Shooting)?.Level ?? 0;
            bool deadeyeReady   = deadeyeBar >= 1f && !deadeyeActive;
            // Seconds left before the 3600-tick timeout, rounded up and never below 0.
            int deadeyeSecs     = deadeyeActive
                ? Mathf.Max(0, Mathf.CeilToInt((deadeyeStartTick + DeadeyeTimeoutTicks - Find.TickManager.TicksGame) / 60f))
                : 0;

            string deadeyeLabel = deadeyeActive
                ? "PC_DeadeyeTimer".Translate(deadeyeShotsRemaining, deadeyeSecs).ToString()
                : deadeyeReady ? "PC_DeadeyeReady".Translate().ToString()
                : "PC_DeadeyeBar".Translate().ToString();

            // While the mode runs, the description switches to shots left and seconds left;
            // otherwise it shows the shooting level.
            string deadeyeDesc = deadeyeActive
                ? "PC_DeadeyeBarDescActive".Translate(deadeyeShotsRemaining, deadeyeSecs).ToString()
                : "PC_DeadeyeBarDesc".Translate(shootLevel).ToString();

            yield return new Command_PrimalBar
            {
                fill       = deadeyeBar,
                isActive   = deadeyeActive || deadeyeReady,
                barColor   = new Color(0.15f, 0.65f, 0.9f),
                defaultLabel = deadeyeLabel,
                defaultDesc  = deadeyeDesc,
                icon       = ContentFinder<Texture2D>.Get("UI/PC_Deadeye", false) ?? ContentFinder<Texture2D>.Get("UI/Commands/Draft"),
                action     = deadeyeReady ? (Action)(() => TryActivateDeadeye()) : () => {},
                Disabled   = !deadeyeReady,
                disabledReason = deadeyeActive
                    ? "PC_DeadeyeTimer".Translate(deadeyeShotsRemaining, deadeyeSecs).ToString()
                    : "PC_DeadeyeNotReady".Translate().ToString(),
                Order      = 0f
            };

            // ── Debug gizmos ─────────────────────────────────────────────────
            foreach (Gizmo g in PC_DebugActions.GetDebugGizmos(this))
                yield return g;
        }

        // ════════════════════════════════════════════════════════════════════
        // EXPOSE DATA
        // ════════════════════════════════════════════════════════════════════

        public override void PostExposeData()
        {
            base.PostExposeData();
            // Each key's default matches the field's initial value, so a save without these keys
            // loads a fresh state; tickOffset is not saved.
            Scribe_Values.Look(ref dashLastUsedTick,      "PC_dashLastUsed",   -9999);
            Scribe_Values.Look(ref dashBlockActive,        "PC_dashBlockActive", false);
            Scribe_Values.Look(ref dashActivatedTick,      "PC_dashActivated",  -1);
            Scribe_Values.Look(ref dashXP,                 "PC_dashXP",         0f);
            Scribe_Values.Look(ref staminaBar,             "PC_staminaBar",     1f);
            Scribe_Values.Look(ref berserkerBar,           "PC_berserkerBar",   0f);
            Scribe_Values.Look(ref berserkerActive,        "PC_berserkerActive",false);
            Scribe_Values.Look(ref berserkerEndTick,       "PC_berserkerEnd",   -1);
            Scribe_Values.Look(ref deadeyeBar,             "PC_deadeyeBar",     0f);
            Scribe_Values.Look(ref deadeyeActive,          "PC_deadeyeActive",  false);
            Scribe_Values.Look(ref deadeyeShotsRemaining,  "PC_deadeyeShots",   0);
            Scribe_Values.Look(ref deadeyeStartTick,       "PC_deadeyeStart",   -1);
        }
    }

    // ─── StaticConstructorOnStartup — inyecta comp en todos los humanoides ──────
    [StaticConstructorOnStartup]
    public static class PrimalCombatStartup
    {
        static PrimalCombatStartup()
        {
            // With no arguments, PatchAll applies every Harmony patch class in this assembly.
            new Harmony("WelneVan.PrimalCombat").PatchAll();
            Log.Message("[PrimalCombat] Harmony patches aplicados.");

            int injected = 0;
            // This runs after defs have loaded; each ThingDef with a humanlike race gets the
            // properties, so pawns built from those defs carry CompPrimalCombat.
            foreach (ThingDef def in DefDatabase<ThingDef>.AllDefs.Where(d => d.race != null && d.race.Humanlike))
            {
                // The check stops a def that already lists the properties from getting a second
                // comp.
                if (!def.comps.Any(c => c is CompProperties_PrimalCombat))
                {
                    def.comps.Add(new CompProperties_PrimalCombat());
                    injected++;
                }
            }
            // The count covers only the defs changed here, not those that already had the
            // properties.
            Log.Message($"[PrimalCombat] CompPrimalCombat inyectado en {injected} ThingDefs humanoides.");
        }
    }
}
