// Does the host's part for the plug-in: opens its dialog, or loads a model file into the
// stand-in model, makes the plug-in, picks its input and runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

namespace Example
{
    /// <summary>
    /// Host driver for the plug-in. "dialog" shows its form. "run" loads a model file, runs the
    /// plug-in on it and prints every part afterwards.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The plug-in type and its dialog type are both looked up in the assembly that defines
        /// StructuresData.
        /// </summary>
        private static readonly System.Reflection.Assembly PluginAssembly = typeof(CS_Tubes_in_floor_slabs_Net_m063.StructuresData).Assembly;

        [STAThread]
        public static int Main(string[] args)
        {
            // Dialog mode needs exactly one argument; any extra argument falls through to the
            // usage text.
            if (args.Length == 1 && args[0] == "dialog")
            {
                Application.Run(OpenDialog());
                return 0;
            }
            if (args.Length >= 2 && args[0] == "run")
            {
                // The model is loaded before the plug-in is made and its input defined, so the
                // input is picked from the parts just inserted.
                LoadModel(args[1]);
                PluginBase plugin = MakePlugin(args.Skip(2).ToArray());
                plugin.Run(plugin.DefineInput());
                PrintModel();
                return 0;
            }
            Console.WriteLine("usage: Example.exe dialog | Example.exe run MODEL [name=value ...]");
            // Exit code 2 marks wrong usage; both modes return 0 when they finish.
            return 2;
        }

        /// <summary>The form that the plug-in's PluginUserInterface attribute names.</summary>
        public static Form OpenDialog()
        {
            Type pluginType = PluginType();
            // Index 0 throws if the plug-in type has no PluginUserInterface attribute. Its
            // Description must name a type in the plug-in assembly, because GetType is told to
            // throw when the type is missing.
            PluginUserInterfaceAttribute userInterface = (PluginUserInterfaceAttribute)pluginType.GetCustomAttributes(typeof(PluginUserInterfaceAttribute), false)[0];
            return (Form)Activator.CreateInstance(PluginAssembly.GetType(userInterface.Description, true));
        }

        /// <summary>
        /// Makes the plug-in from its data: each field named as name=value takes that value, every
        /// other field the host's marker of an unset value.
        /// </summary>
        public static PluginBase MakePlugin(params string[] settings)
        {
            Type pluginType = PluginType();
            // The first public constructor is taken, and its first parameter gives the data type.
            ConstructorInfo constructor = pluginType.GetConstructors()[0];
            Type dataType = constructor.GetParameters()[0].ParameterType;
            object data = Activator.CreateInstance(dataType);
            foreach (FieldInfo field in dataType.GetFields())
            {
                // Every public field of the data type must carry a StructuresField attribute, or
                // index 0 throws.
                StructuresFieldAttribute attribute = (StructuresFieldAttribute)field.GetCustomAttributes(typeof(StructuresFieldAttribute), false)[0];
                // The "=" is part of the prefix, so "width=5" does not match an attribute named
                // "widt". A name given twice takes its last value: "a=1 a=2" gives 2.
                string value = settings.Where(s => s.StartsWith(attribute.AttributeName + "=")).Select(s => s.Substring(attribute.AttributeName.Length + 1)).LastOrDefault();
                if (field.FieldType == typeof(string))
                {
                    field.SetValue(data, value ?? "");
                }
                else if (field.FieldType == typeof(int))
                {
                    // Numbers are parsed with the invariant culture, so "1.5" is read and "1,5"
                    // throws for a double.
                    field.SetValue(data, value == null ? int.MinValue : int.Parse(value, CultureInfo.InvariantCulture));
                }
                else
                {
                    field.SetValue(data, value == null ? -2147483648.0 : double.Parse(value, CultureInfo.InvariantCulture));
                }
            }
            return (PluginBase)constructor.Invoke(new object[] { data });
        }

        /// <summary>
        /// Inserts the parts of a model file, one a line: kind (beam, polybeam or plate), class,
        /// name, material, profile, the points as x,y,z, and an optional group label. Parts with
        /// the same label share one assembly, the first one its main part.
        /// </summary>
        public static void LoadModel(string path)
        {
            Dictionary<string, List<Part>> groups = new Dictionary<string, List<Part>>();
            foreach (string line in File.ReadAllLines(path))
            {
                // Items are split on spaces and tabs, so no field can contain a space.
                string[] items = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (items.Length == 0 || items[0].StartsWith("#"))
                {
                    continue;
                }
                // Points are the items after the profile that contain a comma, and the label is
                // the first item after them. "beam C1 B1 S235 HEA200 0,0,0 1000,0,0 g1" gives two
                // points and label g1.
                List<Point> points = items.Skip(5).Where(item => item.Contains(",")).Select(ParsePoint).ToList();
                Part part;
                if (items[0] == "beam")
                {
                    // A beam uses the first two points and needs at least two.
                    part = new Beam(points[0], points[1]);
                }
                else
                {
                    Contour contour = new Contour();
                    points.ForEach(point => contour.AddContourPoint(new ContourPoint(point, null)));
                    part = items[0] == "polybeam" ? (Part)new PolyBeam { Contour = contour } : new ContourPlate { Contour = contour };
                }
                part.Class = items[1];
                part.Name = items[2];
                part.Material.MaterialString = items[3];
                part.Profile.ProfileString = items[4];
                // Parts are inserted before grouping, so each one exists in the model when
                // GetAssembly is called below.
                part.Insert();
                string label = items.Length > 5 + points.Count ? items[5 + points.Count] : null;
                if (label != null)
                {
                    if (!groups.ContainsKey(label))
                    {
                        groups[label] = new List<Part>();
                    }
                    groups[label].Add(part);
                }
            }
            foreach (List<Part> group in groups.Values)
            {
                // The first part in file order is the main part; its assembly takes the rest, and
                // one Modify stores them.
                Tekla.Structures.Model.Assembly assembly = group[0].GetAssembly();
                group.Skip(1).ToList().ForEach(part => assembly.Add(part));
                assembly.Modify();
            }
        }

        /// <summary>A line for every part: id, type, class, name, profile and points.</summary>
        public static void PrintModel()
        {
            ModelObjectEnumerator objects = new Model().GetModelObjectSelector().GetAllObjects();
            while (objects.MoveNext())
            {
                Part part = objects.Current as Part;
                if (part == null)
                {
                    continue;
                }
                IEnumerable points = part is Beam ? (IEnumerable)new Point[] { ((Beam)part).StartPoint, ((Beam)part).EndPoint }
                                     : part is PolyBeam ? ((PolyBeam)part).Contour.ContourPoints
                                     : ((ContourPlate)part).Contour.ContourPoints;
                Console.WriteLine(string.Join(" ", new string[] { part.Identifier.ID.ToString(), part.GetType().Name, part.Class, part.Name, part.Profile.ProfileString }
                                  .Concat(points.Cast<Point>().Select(point => point.ToString()))));
            }
        }

        private static Type PluginType()
        {
            // The first type with a Plugin attribute is taken; First throws if no type has one.
            return PluginAssembly.GetTypes().First(type => type.GetCustomAttributes(typeof(PluginAttribute), false).Length > 0);
        }

        private static Point ParsePoint(string text)
        {
            // A point needs at least three comma-separated invariant-culture numbers; extra values
            // are ignored and fewer throw.
            double[] values = text.Split(',').Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray();
            return new Point(values[0], values[1], values[2]);
        }
    }
}
