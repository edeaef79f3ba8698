// Stand-in for the game's hediffs (Verse): health conditions with comps, the pawn's hediff set and
// health tracker, with pain from the injuries taken.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Verse
{
    public class Hediff
    {
        public HediffDef def;
        public Pawn pawn;

        public float Severity { get; set; }

        public virtual float PainOffset => 0f;

        public virtual bool ShouldRemove => false;

        public virtual void PostMake()
        {
        }

        public virtual void Tick()
        {
        }
    }

    // One point of severity gives 0.01 pain, so 40 damage taken is a pain of 0.40.
    public class Hediff_Injury : Hediff
    {
        public override float PainOffset => Severity * 0.01f;
    }

    public class HediffWithComps : Hediff
    {
        public readonly List<HediffComp> comps = new List<HediffComp>();

        public override bool ShouldRemove => comps.Any(c => c.CompShouldRemove);

        public override void PostMake()
        {
            foreach (HediffCompProperties props in def.comps)
            {
                var comp = (HediffComp)Activator.CreateInstance(props.compClass);
                comp.parent = this;
                comp.props = props;
                comps.Add(comp);
                comp.CompPostMake();
            }
        }

        public override void Tick()
        {
            foreach (HediffComp comp in comps)
                comp.CompPostTick();
        }
    }

    public class HediffComp
    {
        public HediffWithComps parent;
        public HediffCompProperties props;

        public virtual bool CompShouldRemove => false;

        public virtual void CompPostMake()
        {
        }

        public virtual void CompPostTick()
        {
        }
    }

    public class HediffComp_Disappears : HediffComp
    {
        public int ticksToDisappear;

        public override bool CompShouldRemove => ticksToDisappear <= 0;

        public override void CompPostMake()
        {
            // The time is a fixed tick count here, while the game's disappearsAfterTicks is a
            // range that is rolled once when the comp is made.
            ticksToDisappear = ((HediffCompProperties_Disappears)props).disappearsAfterTicks;
        }

        public override void CompPostTick()
        {
            ticksToDisappear--;
        }
    }

    public static class HediffMaker
    {
        public static Hediff MakeHediff(HediffDef def, Pawn pawn)
        {
            var hediff = (Hediff)Activator.CreateInstance(def.hediffClass);
            hediff.def = def;
            hediff.pawn = pawn;
            hediff.PostMake();
            return hediff;
        }
    }

    public static class HediffUtility
    {
        public static T TryGetComp<T>(this Hediff hd) where T : HediffComp =>
            (hd as HediffWithComps)?.comps.OfType<T>().FirstOrDefault();
    }

    public class HediffSet
    {
        public readonly List<Hediff> hediffs = new List<Hediff>();

        public bool HasHediff(HediffDef def) => hediffs.Any(h => h.def == def);

        public Hediff GetFirstHediffOfDef(HediffDef def) => hediffs.FirstOrDefault(h => h.def == def);

        public float PainTotal => Mathf.Min(hediffs.Sum(h => h.PainOffset), 1f);
    }

    public class Pawn_HealthTracker
    {
        private readonly Pawn pawn;
        public readonly HediffSet hediffSet = new HediffSet();

        public Pawn_HealthTracker(Pawn pawn)
        {
            this.pawn = pawn;
        }

        public void AddHediff(HediffDef def) => AddHediff(HediffMaker.MakeHediff(def, pawn));

        public void AddHediff(Hediff hediff) => hediffSet.hediffs.Add(hediff);

        public void RemoveHediff(Hediff hediff) => hediffSet.hediffs.Remove(hediff);

        // Ticks every hediff, then removes those whose comps say they are done.
        public void HealthTick()
        {
            foreach (Hediff hediff in hediffSet.hediffs.ToList())
                hediff.Tick();
            hediffSet.hediffs.RemoveAll(h => h.ShouldRemove);
        }
    }
}
