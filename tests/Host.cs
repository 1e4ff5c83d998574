/*
 * Gives each test class a model emptied of all objects and reset to the global work plane,
 * builders for a pipe beam and a slab contour plate, and reflection helpers that make the plug-in
 * from settings, read its private data, call its private methods and capture what they print.
 * Tests chain these helpers: they build parts, make the plug-in, call a method with an args array,
 * then read the results back from that array or from the captured console text.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

namespace Tests
{
    /// <summary>What the tests need of the host: a fresh model, parts in it, and private calls.</summary>
    public abstract class Host
    {
        protected Host()
        {
            // xUnit makes a new instance per test, so this runs before every test; deleting all
            // objects and restoring the global plane keeps one test's parts and plane from
            // reaching the next.
            ModelObjectEnumerator objects = new Model().GetModelObjectSelector().GetAllObjects();
            while (objects.MoveNext())
            {
                objects.Current.Delete();
            }
            new Model().GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
        }

        /// <summary>
        /// A pipe runs along X at Y 1500 and height z with class 3, so it lies over the middle of a
        /// default slab at the same z; an x2 below x1 gives a beam pointing toward minus X.
        /// </summary>
        protected static Beam Pipe(double x1, double x2, double z = 2900, string name = "PIPE", string profile = "D50")
        {
            Beam pipe = new Beam(new Point(x1, 1500, z), new Point(x2, 1500, z));
            pipe.Class = "3";
            pipe.Name = name;
            pipe.Profile.ProfileString = profile;
            pipe.Insert();
            return pipe;
        }

        /// <summary>A slab from x1 to x2, 0 to 3000 in Y, 200 thick about z.</summary>
        protected static ContourPlate Slab(double x1, double x2, double z = 2900, double thickness = 200)
        {
            ContourPlate slab = new ContourPlate();
            foreach (Point point in new Point[] { new Point(x1, 0, z), new Point(x2, 0, z), new Point(x2, 3000, z), new Point(x1, 3000, z) })
            {
                slab.AddContourPoint(new ContourPoint(point, null));
            }
            slab.Class = "5";
            slab.Name = "SLAB";
            slab.Material.MaterialString = "C30/37";
            // The thickness is stored as the slab's profile string.
            slab.Profile.ProfileString = thickness.ToString();
            slab.Insert();
            return slab;
        }

        protected static PluginBase Plugin(params string[] settings)
        {
            // Each setting is written as name=value, as in "wl=15"; with none, the data keeps the
            // defaults that DefaultAssignment_ResetsOnlyThePlaneAndSlopeChoices checks.
            return Example.Program.MakePlugin(settings);
        }

        protected static object Data(PluginBase plugin)
        {
            return plugin.GetType().GetField("pluginData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin);
        }

        /// <summary>Calls a method that isn't public; ref arguments come back in args.</summary>
        protected static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            try
            {
                // Invoke writes ref and out results back into args, which is how tests read what a
                // method returned through its parameters.
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException exception)
            {
                // Rethrowing the inner exception lets a test see the plug-in's own exception
                // rather than the reflection wrapper.
                throw exception.InnerException;
            }
        }

        protected static string Output(Action action)
        {
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // The finally block restores the console even when the action throws, so a failing
                // test doesn't leave later tests writing into this StringWriter.
                Console.SetOut(original);
            }
            return output.ToString();
        }

        protected static string ModelListing()
        {
            // The printed model is compared as text before and after a run to show that the run
            // changed nothing.
            return Output(Example.Program.PrintModel);
        }

        protected static ArrayList List(params object[] items)
        {
            // The plug-in's list parameters are ArrayLists, so tests build their inputs here.
            return new ArrayList(items);
        }
    }
}
