// Stand-in for the game's UI and services (Verse, RimWorld, UnityEngine): gizmos and a grid that
// draws them, a renderer that prints and records each drawn box, textures, god mode, the log,
// messages, motes, random numbers and saving. Nothing is shown on a screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Verse
{
    public enum GizmoState
    {
        Clear,
        Interacted
    }

    public struct GizmoResult
    {
        public GizmoState State { get; }

        public GizmoResult(GizmoState state)
        {
            State = state;
        }
    }

    public struct GizmoRenderParms
    {
    }

    public abstract class Gizmo
    {
        public float Order;
        public bool Disabled;
        public string disabledReason;

        public virtual float GetWidth(float maxWidth) => 75f;

        public abstract GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms);
    }

    public class Command : Gizmo
    {
        public string defaultLabel;
        public string defaultDesc;
        public Texture2D icon;

        // Draws the button's box and its label.
        public override GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms)
        {
            var rect = new Rect(topLeft.x, topLeft.y, GetWidth(maxWidth), 75f);
            Widgets.DrawBoxSolid(rect, Disabled ? Color.grey : Color.white);
            Widgets.Label(rect, defaultLabel);
            // Always reports Clear, so a click is never seen; in the game, a clicked button
            // returns Interacted.
            return new GizmoResult(GizmoState.Clear);
        }

        public virtual void ProcessInput()
        {
        }
    }

    public class Command_Action : Command
    {
        public Action action;

        public override void ProcessInput()
        {
            base.ProcessInput();
            action();
        }
    }

    public static class GizmoGridDrawer
    {
        // Draws the gizmos in one row, in Order, 5 px apart.
        public static void DrawGizmoGrid(IEnumerable<Gizmo> gizmos, float startX)
        {
            float x = startX;
            foreach (Gizmo gizmo in gizmos.OrderBy(g => g.Order))
            {
                gizmo.GizmoOnGUI(new Vector2(x, 0f), 1000f, new GizmoRenderParms());
                x += gizmo.GetWidth(1000f) + 5f;
            }
        }
    }

    public static class Widgets
    {
        public static readonly List<(Rect rect, Color color)> drawnBoxes = new List<(Rect, Color)>();

        public static void DrawBoxSolid(Rect rect, Color color)
        {
            drawnBoxes.Add((rect, color));
            Console.WriteLine($"[draw] box {rect} {color}");
        }

        public static void Label(Rect rect, string label)
        {
            Console.WriteLine($"[draw] label {rect} \"{label}\"");
        }
    }

    public static class ContentFinder<T> where T : class
    {
        // The game's own draft icon is always there; other paths are looked up under the mod's Textures/.
        public static T Get(string itemPath, bool reportFailure = true)
        {
            if (itemPath == "UI/Commands/Draft" || File.Exists(Path.Combine(ModLoader.modFolder, "Textures", itemPath + ".png")))
                return new Texture2D(itemPath) as T;
            if (reportFailure) Log.Error("Could not load " + typeof(T).Name + " at " + itemPath);
            return null;
        }
    }

    public static class DebugSettings
    {
        public static bool godMode;
    }

    public static class Log
    {
        public static void Message(string text) => Console.WriteLine(text);

        public static void Error(string text) => Console.WriteLine("[error] " + text);
    }

    public static class Rand
    {
        private static Random random = new Random();

        public static int Seed
        {
            set => random = new Random(value);
        }

        // max is exclusive, as in the game's int Range.
        public static int Range(int min, int max) => random.Next(min, max);

        public static bool Chance(float chance) => random.NextDouble() < chance;
    }

    public enum LoadSaveMode
    {
        Inactive,
        Saving,
        LoadingVars
    }

    public static class Scribe
    {
        public static LoadSaveMode mode;
        internal static XElement curNode;

        public static string SaveThing(Thing thing)
        {
            curNode = new XElement("thing");
            mode = LoadSaveMode.Saving;
            thing.ExposeData();
            mode = LoadSaveMode.Inactive;
            return curNode.ToString();
        }

        public static void LoadThing(Thing thing, string xml)
        {
            curNode = XElement.Parse(xml);
            mode = LoadSaveMode.LoadingVars;
            thing.ExposeData();
            mode = LoadSaveMode.Inactive;
        }
    }

    public static class Scribe_Values
    {
        // A value missing from the save loads as defaultValue.
        public static void Look<T>(ref T value, string label, T defaultValue = default)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
                Scribe.curNode.Add(new XElement(label, Convert.ToString(value, CultureInfo.InvariantCulture)));
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement el = Scribe.curNode.Element(label);
                value = el == null ? defaultValue : (T)Convert.ChangeType(el.Value, typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }
}

namespace RimWorld
{
    using Verse;

    public static class Messages
    {
        public static void Message(string text, MessageTypeDef def, bool historical = true) =>
            Console.WriteLine($"[message {def.defName}] {text}");
    }

    public static class MoteMaker
    {
        public static void ThrowText(Vector3 loc, Map map, string text, float timeBeforeStartFadeout) =>
            Console.WriteLine($"[mote at {loc}] {text}");
    }
}
