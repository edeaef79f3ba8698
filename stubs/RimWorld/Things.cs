// Stand-in for the game's things (Verse, RimWorld): things and their comps, pawns, factions, the map,
// the tick manager, damage, projectiles and verbs, only as plain as the mod and the host need them.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public class Thing
    {
        public ThingDef def;
        public Vector3 Position;
        public Map Map { get; internal set; }

        public bool Spawned => Map != null;

        public virtual string LabelShort => def.label;

        public Vector3 TrueCenter() => Position;

        // The mod patches this with a prefix and a postfix.
        public DamageWorker.DamageResult TakeDamage(DamageInfo dinfo)
        {
            ApplyDamage(dinfo);
            // Reports the full requested amount whatever happened, while the game's result holds
            // the damage that was actually dealt.
            return new DamageWorker.DamageResult { totalDamageDealt = dinfo.Amount };
        }

        protected virtual void ApplyDamage(DamageInfo dinfo)
        {
        }

        public virtual void Tick()
        {
        }

        public virtual void ExposeData()
        {
        }
    }

    public class ThingWithComps : Thing
    {
        public readonly List<ThingComp> comps = new List<ThingComp>();

        // Each CompProperties of the def makes one comp of its compClass.
        public void InitializeComps()
        {
            foreach (CompProperties props in def.comps)
            {
                var comp = (ThingComp)Activator.CreateInstance(props.compClass);
                comp.parent = this;
                comps.Add(comp);
                comp.Initialize(props);
            }
        }

        public T GetComp<T>() where T : ThingComp => comps.OfType<T>().FirstOrDefault();

        public IEnumerable<Gizmo> GetGizmos() => comps.SelectMany(c => c.CompGetGizmosExtra());

        public override void Tick()
        {
            foreach (ThingComp comp in comps)
                comp.CompTick();
        }

        public override void ExposeData()
        {
            foreach (ThingComp comp in comps)
                comp.PostExposeData();
        }
    }

    public class ThingComp
    {
        public ThingWithComps parent;
        public CompProperties props;

        public virtual void Initialize(CompProperties props)
        {
            this.props = props;
        }

        public virtual void CompTick()
        {
        }

        public virtual IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            yield break;
        }

        public virtual void PostExposeData()
        {
        }
    }

    public static class ThingMaker
    {
        public static Thing MakeThing(ThingDef def)
        {
            var thing = (Thing)Activator.CreateInstance(def.thingClass);
            thing.def = def;
            (thing as ThingWithComps)?.InitializeComps();
            return thing;
        }
    }

    public class Pawn : ThingWithComps
    {
        public string name;
        public Faction Faction;
        public bool Drafted;
        public Pawn_SkillTracker skills;
        public Pawn_HealthTracker health;

        public bool Dead { get; private set; }

        public override string LabelShort => name ?? def.label;

        public bool IsColonistPlayerControlled => Spawned && Faction == Faction.OfPlayer && def.race.Humanlike;

        public void Kill()
        {
            // Only sets the flag, so the dead pawn stays spawned, keeps ticking and can still take
            // damage; in the game, Kill despawns the pawn and leaves a corpse.
            Dead = true;
        }

        // Each point of damage becomes one point of injury severity.
        protected override void ApplyDamage(DamageInfo dinfo)
        {
            health.AddHediff(new Hediff_Injury { def = new HediffDef { defName = "Injury" }, pawn = this, Severity = dinfo.Amount });
        }

        public override void Tick()
        {
            health.HealthTick();
            base.Tick();
        }
    }

    public class Map
    {
        public readonly List<Thing> things = new List<Thing>();

        public void Spawn(Thing thing, Vector3 position)
        {
            thing.Position = position;
            thing.Map = this;
            things.Add(thing);
        }
    }

    public static class Find
    {
        public static TickManager TickManager { get; private set; }
        public static Map CurrentMap { get; private set; }

        // A new game with one empty map; the game's start date is gameStartAbsTick ticks after the epoch.
        public static void NewGame(int gameStartAbsTick = 0)
        {
            TickManager = new TickManager { gameStartAbsTick = gameStartAbsTick };
            CurrentMap = new Map();
        }
    }

    public class TickManager
    {
        public int gameStartAbsTick;

        public int TicksGame { get; private set; }

        public int TicksAbs => TicksGame + gameStartAbsTick;

        public void DoSingleTick()
        {
            TicksGame++;
            foreach (Thing thing in Find.CurrentMap.things.ToList())
                thing.Tick();
        }
    }

    public struct DamageInfo
    {
        public float Amount { get; }
        public Thing Instigator { get; }
        public ThingDef Weapon { get; }

        public DamageInfo(float amount, Thing instigator = null, ThingDef weapon = null)
        {
            Amount = amount;
            Instigator = instigator;
            Weapon = weapon;
        }
    }

    public class DamageWorker
    {
        public class DamageResult
        {
            public float totalDamageDealt;
        }
    }

    // The stand-in has no flight: a projectile hits its target as soon as it is launched.
    public class Projectile : Thing
    {
        public Thing launcher;
        public ThingDef equipmentDef;
        public float damageAmount = 10f;

        public void Launch(Thing launcher, Thing target, ThingDef equipmentDef)
        {
            this.launcher = launcher;
            this.equipmentDef = equipmentDef;
            target.TakeDamage(new DamageInfo(damageAmount, this, equipmentDef));
        }
    }

    public abstract class Verb
    {
        public Thing caster;
        public ThingDef equipmentDef;
        protected Thing currentTarget;

        public Pawn CasterPawn => caster as Pawn;

        public bool TryStartCastOn(Thing target)
        {
            currentTarget = target;
            // Fires at once, while the game's TryStartCastOn starts a warmup, fires the shot only
            // when the warmup ends and returns whether the cast could start.
            return TryCastShot();
        }

        protected abstract bool TryCastShot();
    }

    public class Verb_Shoot : Verb
    {
        // The mod patches this with a postfix; no shot is made at a target that is not spawned.
        protected override bool TryCastShot()
        {
            if (currentTarget == null || !currentTarget.Spawned) return false;
            new Projectile().Launch(caster, currentTarget, equipmentDef);
            return true;
        }
    }
}

namespace RimWorld
{
    using Verse;

    public class Faction
    {
        public static Faction OfPlayer { get; } = new Faction("Colony");

        public readonly string name;

        public Faction(string name)
        {
            this.name = name;
        }
    }

    public class SkillRecord
    {
        public SkillDef def;
        public int Level { get; set; }
    }

    public class Pawn_SkillTracker
    {
        public readonly List<SkillRecord> skills;

        public Pawn_SkillTracker()
        {
            skills = DefDatabase<SkillDef>.AllDefs.Select(d => new SkillRecord { def = d }).ToList();
        }

        public SkillRecord GetSkill(SkillDef def) => skills.FirstOrDefault(s => s.def == def);
    }

    public static class PawnGenerator
    {
        // Only humanlike pawns get skills, as in the game.
        public static Pawn GeneratePawn(ThingDef def, Faction faction, string name = null)
        {
            var pawn = (Pawn)ThingMaker.MakeThing(def);
            pawn.Faction = faction;
            pawn.name = name;
            pawn.health = new Pawn_HealthTracker(pawn);
            if (def.race.Humanlike) pawn.skills = new Pawn_SkillTracker();
            return pawn;
        }
    }
}
