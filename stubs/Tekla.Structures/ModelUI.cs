// Stand-in for the host's Open API (Tekla.Structures.Model.UI, .Plugins, .Catalogs, .Datatype):
// the pick reads a part's id from standard input, drawing draws nothing, and the plug-in base
// holds what the host hands a plug-in. The CAD host itself can't be had here.
using System;
using System.Collections.Generic;

namespace Tekla.Structures.Model.UI
{
    public class Picker
    {
        public enum PickObjectEnum
        {
            PICK_ONE_OBJECT,
            PICK_ONE_PART
        }

        /// <summary>Reads the picked part's id from standard input; an empty or unknown answer throws.</summary>
        public ModelObject PickObject(PickObjectEnum type)
        {
            Console.WriteLine("Pick a part (id):");
            string answer = Console.ReadLine();
            int id;
            ModelObject picked = int.TryParse((answer ?? "").Trim(), out id) ? new Model().SelectModelObject(new Identifier(id)) : null;
            if (!(picked is Part))
            {
                throw new ApplicationException("User interrupt");
            }
            return picked;
        }
    }

    public class Color
    {
        public Color(double red, double green, double blue)
        {
        }
    }

    public class GraphicsDrawer
    {
        public bool DrawText(Tekla.Structures.Geometry3d.Point location, string text, Color color)
        {
            return true;
        }

        public bool DrawLineSegment(Tekla.Structures.Geometry3d.Point start, Tekla.Structures.Geometry3d.Point end, Color color)
        {
            return true;
        }
    }
}

namespace Tekla.Structures.Plugins
{
    public abstract class PluginBase
    {
        public class InputDefinition
        {
            private readonly object input;

            public InputDefinition(Identifier id)
            {
                input = id;
            }

            public object GetInput()
            {
                return input;
            }
        }

        public abstract List<InputDefinition> DefineInput();

        public abstract bool Run(List<InputDefinition> Input);

        /// <summary>True for the host's marker of a value that the dialog left unset.</summary>
        public bool IsDefaultValue(int value)
        {
            return value == int.MinValue;
        }

        public bool IsDefaultValue(double value)
        {
            return value == int.MinValue;
        }

        public bool IsDefaultValue(string value)
        {
            return value == "";
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginUserInterfaceAttribute : Attribute
    {
        public PluginUserInterfaceAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public StructuresFieldAttribute(string attributeName)
        {
            AttributeName = attributeName;
        }

        public string AttributeName { get; private set; }
    }
}

namespace Tekla.Structures.Catalogs
{
    public class MaterialItem
    {
        public string MaterialName = "";
    }
}

namespace Tekla.Structures.Datatype
{
    public struct Distance
    {
        public Distance(double millimeters)
            : this()
        {
            Millimeters = millimeters;
        }

        public double Millimeters { get; private set; }
    }
}
