// Stand-in for the game's stats (RimWorld): a stat worker that gives the stat's base value, which
// the mod patches, and the call that reads a thing's stat through it.
using Verse;

namespace RimWorld
{
    public class StatWorker
    {
        protected StatDef stat;

        public void InitSetStat(StatDef newStat)
        {
            stat = newStat;
        }

        // The mod patches this with a postfix.
        public virtual float GetValueUnfinalized(StatRequest req, bool applyPostProcess = true) => stat.defaultBaseValue;

        public float GetValue(StatRequest req) => GetValueUnfinalized(req);
    }

    public struct StatRequest
    {
        public Thing Thing { get; private set; }

        public static StatRequest For(Thing thing) => new StatRequest { Thing = thing };
    }

    public static class StatExtension
    {
        public static float GetStatValue(this Thing thing, StatDef stat) => stat.Worker.GetValue(StatRequest.For(thing));
    }
}
