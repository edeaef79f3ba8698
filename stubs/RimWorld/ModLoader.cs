// Stand-in for the game's startup (Verse): loads one mod folder the way the game does at startup
// (assemblies, Defs, keyed translations, [DefOf] binding, [StaticConstructorOnStartup] classes),
// together with the small game data of its own that the mod refers to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Verse
{
    public static class ModLoader
    {
        // The game's own defs, in the same XML form as a mod's Defs.
        private const string GameDefs = @"<Defs>
  <ThingDef><defName>Human</defName><label>human</label><thingClass>Pawn</thingClass><race><humanlike>true</humanlike></race></ThingDef>
  <ThingDef><defName>Muffalo</defName><label>muffalo</label><thingClass>Pawn</thingClass><race><humanlike>false</humanlike></race></ThingDef>
  <ThingDef><defName>Gun_Rifle</defName><label>rifle</label><verbClass>Verb_Shoot</verbClass></ThingDef>
  <StatDef><defName>MeleeDodgeChance</defName><label>melee dodge chance</label><defaultBaseValue>0.05</defaultBaseValue></StatDef>
  <SkillDef><defName>Melee</defName><label>melee</label></SkillDef>
  <SkillDef><defName>Shooting</defName><label>shooting</label></SkillDef>
  <MessageTypeDef><defName>NeutralEvent</defName></MessageTypeDef>
</Defs>";

        internal static readonly List<Def> allDefs = new List<Def>();
        internal static readonly Dictionary<string, string> keyed = new Dictionary<string, string>();
        internal static string modFolder;
        private static readonly List<Assembly> assemblies = new List<Assembly> { typeof(Def).Assembly };

        public static void LoadMod(string folder)
        {
            modFolder = folder;
            string asmDir = Path.Combine(folder, "Assemblies");
            if (Directory.Exists(asmDir))
                foreach (string dll in Directory.GetFiles(asmDir, "*.dll"))
                    assemblies.Add(LoadAssembly(dll));

            LoadDefs(XElement.Parse(GameDefs));
            string defsDir = Path.Combine(folder, "Defs");
            if (Directory.Exists(defsDir))
                foreach (string file in Directory.GetFiles(defsDir, "*.xml", SearchOption.AllDirectories))
                    LoadDefs(XElement.Load(file));

            string keyedDir = Path.Combine(folder, "Languages", "English", "Keyed");
            if (Directory.Exists(keyedDir))
                foreach (string file in Directory.GetFiles(keyedDir, "*.xml"))
                    foreach (XElement entry in XElement.Load(file).Elements())
                        keyed[entry.Name.LocalName] = entry.Value;

            List<Type> types = assemblies.Distinct().SelectMany(a => a.GetTypes()).ToList();
            foreach (Type type in types.Where(t => t.IsDefined(typeof(RimWorld.DefOf), false)))
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    Def def = allDefs.FirstOrDefault(d => d.defName == field.Name && field.FieldType.IsInstanceOfType(d));
                    if (def == null) Log.Error($"DefOf {type.Name}.{field.Name}: no such def");
                    field.SetValue(null, def);
                }
            foreach (Type type in types.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        }

        // An assembly the host already references is used as it is, so its types stay the same.
        private static Assembly LoadAssembly(string dll)
        {
            try
            {
                return Assembly.Load(AssemblyName.GetAssemblyName(dll));
            }
            catch (FileNotFoundException)
            {
                return Assembly.LoadFrom(dll);
            }
        }

        private static void LoadDefs(XElement root)
        {
            foreach (XElement el in root.Elements())
                allDefs.Add((Def)ParseObject(el, FindType(el.Name.LocalName)));
        }

        private static object ParseObject(XElement el, Type type)
        {
            string cls = (string)el.Attribute("Class");
            if (cls != null) type = FindType(cls);
            object obj = Activator.CreateInstance(type);
            foreach (XElement child in el.Elements())
            {
                FieldInfo field = type.GetField(child.Name.LocalName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                // An unknown field throws here and stops the whole load, while the game logs an
                // XML error for that element and goes on.
                if (field == null) throw new InvalidDataException($"{type.Name} has no field {child.Name.LocalName}");
                field.SetValue(obj, ParseValue(child, field.FieldType));
            }
            return obj;
        }

        private static object ParseValue(XElement el, Type type)
        {
            if (type == typeof(string)) return el.Value;
            if (type == typeof(Type)) return FindType(el.Value);
            if (type.IsPrimitive) return Convert.ChangeType(el.Value, type, CultureInfo.InvariantCulture);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (XElement li in el.Elements("li"))
                    list.Add(ParseValue(li, type.GetGenericArguments()[0]));
                return list;
            }
            return ParseObject(el, type);
        }

        private static Type FindType(string name)
        {
            Type type = assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name || t.FullName == name);
            return type ?? throw new InvalidDataException("Unknown type " + name);
        }
    }

    public struct NamedArgument
    {
        public object arg;

        public NamedArgument(object arg)
        {
            this.arg = arg;
        }

        public static implicit operator NamedArgument(int value) => new NamedArgument(value);

        public override string ToString() => Convert.ToString(arg, CultureInfo.InvariantCulture);
    }

    public struct TaggedString
    {
        private readonly string rawText;

        public TaggedString(string rawText)
        {
            this.rawText = rawText;
        }

        public static implicit operator string(TaggedString str) => str.rawText;

        public override string ToString() => rawText;
    }

    public static class Translator
    {
        // A key with no entry gives the key itself, so a missing translation shows in the text.
        public static TaggedString Translate(this string key, params NamedArgument[] args)
        {
            string text = ModLoader.keyed.TryGetValue(key, out string found) ? found : key;
            for (int i = 0; i < args.Length; i++)
                text = text.Replace("{" + i + "}", args[i].ToString());
            return new TaggedString(text);
        }
    }
}
