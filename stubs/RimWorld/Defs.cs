// Stand-in for the game's defs (Verse, RimWorld): the def classes the mod and the host use, the
// def database and the attributes the loader looks for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public class Def
    {
        public string defName;
        public string label;
        public string description;
    }

    public class RaceProperties
    {
        public bool humanlike;

        public bool Humanlike => humanlike;
    }

    public class ThingDef : Def
    {
        public Type thingClass = typeof(ThingWithComps);
        public RaceProperties race;
        public List<CompProperties> comps = new List<CompProperties>();
        // The verb a weapon fires; a def with Verb_Shoot is a ranged weapon.
        public Type verbClass;

        public bool IsRangedWeapon => verbClass != null && typeof(Verb_Shoot).IsAssignableFrom(verbClass);
    }

    public class CompProperties
    {
        public Type compClass = typeof(ThingComp);
    }

    public class HediffDef : Def
    {
        public Type hediffClass = typeof(Hediff);
        public List<HediffCompProperties> comps = new List<HediffCompProperties>();
    }

    public class HediffCompProperties
    {
        public Type compClass = typeof(HediffComp);
    }

    public class HediffCompProperties_Disappears : HediffCompProperties
    {
        public int disappearsAfterTicks;

        public HediffCompProperties_Disappears()
        {
            compClass = typeof(HediffComp_Disappears);
        }
    }

    public class SkillDef : Def
    {
    }

    public class MessageTypeDef : Def
    {
    }

    public class StatDef : Def
    {
        public float defaultBaseValue;
        public Type workerClass = typeof(RimWorld.StatWorker);
        private RimWorld.StatWorker worker;

        public RimWorld.StatWorker Worker
        {
            get
            {
                if (worker == null)
                {
                    worker = (RimWorld.StatWorker)Activator.CreateInstance(workerClass);
                    worker.InitSetStat(this);
                }
                return worker;
            }
        }
    }

    public static class DefDatabase<T> where T : Def
    {
        public static IEnumerable<T> AllDefs => ModLoader.allDefs.OfType<T>();

        /// <summary>
        /// A missing name gives null here with no error, unlike the game's GetNamed, which logs an
        /// error for a missing def unless errorOnFail is false.
        /// </summary>
        public static T GetNamed(string defName) => AllDefs.FirstOrDefault(d => d.defName == defName);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute
    {
    }
}

namespace RimWorld
{
    using Verse;

    [AttributeUsage(AttributeTargets.Class)]
    public class DefOf : Attribute
    {
    }

    [DefOf]
    public static class SkillDefOf
    {
        public static SkillDef Melee;
        public static SkillDef Shooting;
    }

    [DefOf]
    public static class StatDefOf
    {
        public static StatDef MeleeDodgeChance;
    }

    [DefOf]
    public static class MessageTypeDefOf
    {
        public static MessageTypeDef NeutralEvent;
    }
}
