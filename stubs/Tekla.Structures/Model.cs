// Stand-in for the host's Open API (Tekla.Structures.Model): a plain in-memory model, one per
// process, that lets the plug-in's code run. The CAD host itself can't be had here, so parts
// are kept as data, their solids are boxes, and connections, welds and cuts are only recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures
{
    public class Identifier
    {
        public int ID;

        public Identifier()
        {
        }

        public Identifier(int id)
        {
            ID = id;
        }
    }

    public enum AutoDirectionTypeEnum
    {
        AUTODIR_NA,
        AUTODIR_BASIC
    }

    public enum PositionTypeEnum
    {
        MIDDLE_PLANE,
        COLLISION_PLANE
    }
}

namespace Tekla.Structures.Model
{
    /// <summary>The model: every instance sees the same stored objects, kept in global coordinates.</summary>
    public class Model
    {
        internal static readonly SortedDictionary<int, ModelObject> Stored = new SortedDictionary<int, ModelObject>();
        internal static TransformationPlane CurrentPlane = new TransformationPlane();
        private static int lastId;

        internal static int NextId()
        {
            return ++lastId;
        }

        public WorkPlaneHandler GetWorkPlaneHandler()
        {
            return new WorkPlaneHandler();
        }

        public ModelObjectSelector GetModelObjectSelector()
        {
            return new ModelObjectSelector();
        }

        public ModelObject SelectModelObject(Identifier id)
        {
            ModelObject stored;
            if (id == null || !Stored.TryGetValue(id.ID, out stored))
            {
                return null;
            }
            return stored.Local();
        }
    }

    public class WorkPlaneHandler
    {
        public TransformationPlane GetCurrentTransformationPlane()
        {
            return Model.CurrentPlane;
        }

        public bool SetCurrentTransformationPlane(TransformationPlane plane)
        {
            Model.CurrentPlane = plane;
            return true;
        }
    }

    /// <summary>A work plane, given in global coordinates; the empty one is the global plane.</summary>
    public class TransformationPlane
    {
        public TransformationPlane()
            : this(new Point(), new Vector(1, 0, 0), new Vector(0, 1, 0))
        {
        }

        public TransformationPlane(Point origin, Vector axisX, Vector axisY)
        {
            CoordinateSystem system = new CoordinateSystem(origin, axisX, axisY);
            TransformationMatrixToGlobal = MatrixFactory.FromCoordinateSystem(system);
            TransformationMatrixToLocal = MatrixFactory.ToCoordinateSystem(system);
        }

        public Matrix TransformationMatrixToGlobal { get; private set; }

        public Matrix TransformationMatrixToLocal { get; private set; }
    }

    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetAllObjects()
        {
            List<ModelObject> objects = new List<ModelObject>();
            foreach (ModelObject stored in Model.Stored.Values)
            {
                objects.Add(stored.Local());
            }
            return new ModelObjectEnumerator(objects);
        }
    }

    public class ModelObjectEnumerator : IEnumerator
    {
        private readonly List<ModelObject> objects;
        private int index = -1;

        internal ModelObjectEnumerator(List<ModelObject> objects)
        {
            this.objects = objects;
        }

        public ModelObject Current
        {
            get { return objects[index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            index++;
            return index < objects.Count;
        }

        public void Reset()
        {
            index = -1;
        }
    }

    public abstract class ModelObject
    {
        public Identifier Identifier = new Identifier();
        internal Dictionary<string, int> UserProperties = new Dictionary<string, int>();

        internal ModelObject StoredObject
        {
            get
            {
                ModelObject stored;
                return Model.Stored.TryGetValue(Identifier.ID, out stored) ? stored : null;
            }
        }

        public virtual bool Insert()
        {
            // Insert here always succeeds and returns true, with IDs handed out in sequence; in
            // the host, Insert returns false when the object cannot be inserted.
            Identifier = new Identifier(Model.NextId());
            Model.Stored[Identifier.ID] = Global();
            return true;
        }

        public virtual bool Select()
        {
            ModelObject stored = StoredObject;
            if (stored == null)
            {
                return false;
            }
            ModelObject local = stored.Local();
            for (Type type = GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(this, field.GetValue(local));
                }
            }
            return true;
        }

        public virtual bool Modify()
        {
            if (StoredObject == null)
            {
                return false;
            }
            Model.Stored[Identifier.ID] = Global();
            return true;
        }

        public virtual bool Delete()
        {
            return Model.Stored.Remove(Identifier.ID);
        }

        public bool SetUserProperty(string name, int value)
        {
            UserProperties[name] = value;
            if (StoredObject != null)
            {
                StoredObject.UserProperties[name] = value;
            }
            return true;
        }

        public bool GetUserProperty(string name, ref int value)
        {
            int found;
            if (!UserProperties.TryGetValue(name, out found))
            {
                return false;
            }
            value = found;
            return true;
        }

        /// <summary>The coordinate system, read in the current plane.</summary>
        public virtual CoordinateSystem GetCoordinateSystem()
        {
            ModelObject source = StoredObject ?? Global();
            CoordinateSystem system = source.OwnCoordinateSystem();
            Matrix toLocal = Model.CurrentPlane.TransformationMatrixToLocal;
            Point origin = toLocal.Transform(system.Origin);
            return new CoordinateSystem(origin,
                                        new Vector(toLocal.Transform(system.Origin + system.AxisX) - origin),
                                        new Vector(toLocal.Transform(system.Origin + system.AxisY) - origin));
        }

        internal virtual CoordinateSystem OwnCoordinateSystem()
        {
            return new CoordinateSystem();
        }

        /// <summary>A deep copy whose points are moved by the matrix.</summary>
        internal virtual ModelObject Copy(Matrix matrix)
        {
            ModelObject copy = (ModelObject)MemberwiseClone();
            copy.Identifier = new Identifier(Identifier.ID);
            copy.UserProperties = new Dictionary<string, int>(UserProperties);
            return copy;
        }

        internal ModelObject Global()
        {
            return Copy(Model.CurrentPlane.TransformationMatrixToGlobal);
        }

        internal ModelObject Local()
        {
            return Copy(Model.CurrentPlane.TransformationMatrixToLocal);
        }

        internal static ModelObject SelectStored(int id)
        {
            return id == 0 ? null : new Model().SelectModelObject(new Identifier(id));
        }

        internal static CoordinateSystem AlongLine(Point start, Point end)
        {
            Vector axisX = new Vector(end - start);
            Vector axisY = new Vector(0, 0, 1);
            Vector unitX = new Vector(axisX);
            unitX.Normalize();
            if (Math.Abs(Math.Abs(unitX.Z) - 1) < 1e-9)
            {
                axisY = new Vector(1, 0, 0);
            }
            else
            {
                double along = axisY.Dot(unitX);
                axisY = new Vector(-unitX.X * along, -unitX.Y * along, 1 - unitX.Z * along);
                axisY.Normalize();
            }
            return new CoordinateSystem(new Point(start), axisX, axisY);
        }
    }

    public interface IAssemblable
    {
    }

    public class Profile
    {
        public string ProfileString = "";
    }

    public class Material
    {
        public string MaterialString = "";
    }

    public class Position
    {
        public enum PlaneEnum
        {
            MIDDLE,
            LEFT,
            RIGHT
        }

        public enum DepthEnum
        {
            MIDDLE,
            FRONT,
            BEHIND
        }

        public PlaneEnum Plane;
        public DepthEnum Depth;
    }

    public class Chamfer
    {
        public enum ChamferTypeEnum
        {
            CHAMFER_NONE,
            CHAMFER_LINE,
            CHAMFER_ROUNDING
        }

        public double X;
        public double Y;
        public ChamferTypeEnum Type;

        public Chamfer()
        {
        }

        public Chamfer(double x, double y, ChamferTypeEnum type)
        {
            X = x;
            Y = y;
            Type = type;
        }
    }

    public class ContourPoint : Point
    {
        public Chamfer Chamfer;

        public ContourPoint()
        {
        }

        public ContourPoint(Point point, Chamfer chamfer)
            : base(point)
        {
            Chamfer = chamfer;
        }
    }

    public class Contour
    {
        public ArrayList ContourPoints = new ArrayList();

        public void AddContourPoint(ContourPoint point)
        {
            ContourPoints.Add(point);
        }

        internal Contour Copy(Matrix matrix)
        {
            Contour copy = new Contour();
            foreach (ContourPoint point in ContourPoints)
            {
                copy.AddContourPoint(new ContourPoint(matrix.Transform(point), point.Chamfer));
            }
            return copy;
        }
    }

    public abstract class Part : ModelObject, IAssemblable
    {
        public string Class = "";
        public string Name = "";
        public Material Material = new Material();
        public Profile Profile = new Profile();
        public Position Position = new Position();
        internal int AssemblyId;

        /// <summary>Inserts the part with an assembly of its own, the part its main part.</summary>
        public override bool Insert()
        {
            base.Insert();
            Assembly assembly = new Assembly();
            assembly.MainPartId = Identifier.ID;
            assembly.Insert();
            AssemblyId = assembly.Identifier.ID;
            ((Part)StoredObject).AssemblyId = AssemblyId;
            return true;
        }

        public override bool Delete()
        {
            Part stored = StoredObject as Part;
            ModelObject assembly;
            if (stored != null && Model.Stored.TryGetValue(stored.AssemblyId, out assembly))
            {
                ((Assembly)assembly).Detach(stored.Identifier.ID);
            }
            return base.Delete();
        }

        public Assembly GetAssembly()
        {
            Part stored = StoredObject as Part;
            return stored == null ? null : SelectStored(stored.AssemblyId) as Assembly;
        }

        /// <summary>The box that the part fills along the global axes.</summary>
        public Solid GetSolid()
        {
            Part source = (StoredObject ?? Global()) as Part;
            List<Point> points = source.SolidPoints(ProfileSize(source.Profile.ProfileString));
            Point minimum = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
            Point maximum = new Point(double.MinValue, double.MinValue, double.MinValue);
            foreach (Point point in points)
            {
                minimum = new Point(Math.Min(minimum.X, point.X), Math.Min(minimum.Y, point.Y), Math.Min(minimum.Z, point.Z));
                maximum = new Point(Math.Max(maximum.X, point.X), Math.Max(maximum.Y, point.Y), Math.Max(maximum.Z, point.Z));
            }
            return new Solid(minimum, maximum);
        }

        internal abstract List<Point> SolidPoints(double size);

        internal override ModelObject Copy(Matrix matrix)
        {
            Part copy = (Part)base.Copy(matrix);
            copy.Material = new Material { MaterialString = Material.MaterialString };
            copy.Profile = new Profile { ProfileString = Profile.ProfileString };
            copy.Position = new Position { Plane = Position.Plane, Depth = Position.Depth };
            return copy;
        }

        /// <summary>The points widened by half the size on every side.</summary>
        internal static List<Point> Widened(IEnumerable points, double size)
        {
            List<Point> result = new List<Point>();
            foreach (Point point in points)
            {
                result.Add(new Point(point.X - size / 2, point.Y - size / 2, point.Z - size / 2));
                result.Add(new Point(point.X + size / 2, point.Y + size / 2, point.Z + size / 2));
            }
            return result;
        }

        /// <summary>
        /// The first number found in the profile string, such as 300 in "HEA300", becomes the box's
        /// width in every direction, and a profile with no number gives zero. The host instead
        /// builds the solid from the profile's real cross-section.
        /// </summary>
        private static double ProfileSize(string profile)
        {
            Match number = Regex.Match(profile ?? "", @"\d+(\.\d+)?");
            return number.Success ? double.Parse(number.Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
        }
    }

    public class Beam : Part
    {
        public Point StartPoint = new Point();
        public Point EndPoint = new Point();

        public Beam()
        {
        }

        public Beam(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        internal override List<Point> SolidPoints(double size)
        {
            return Widened(new Point[] { StartPoint, EndPoint }, size);
        }

        internal override CoordinateSystem OwnCoordinateSystem()
        {
            return AlongLine(StartPoint, EndPoint);
        }

        internal override ModelObject Copy(Matrix matrix)
        {
            Beam copy = (Beam)base.Copy(matrix);
            copy.StartPoint = matrix.Transform(StartPoint);
            copy.EndPoint = matrix.Transform(EndPoint);
            return copy;
        }
    }

    public class PolyBeam : Part
    {
        public Contour Contour = new Contour();

        public bool AddContourPoint(ContourPoint point)
        {
            Contour.AddContourPoint(point);
            return true;
        }

        internal override List<Point> SolidPoints(double size)
        {
            return Widened(Contour.ContourPoints, size);
        }

        internal override CoordinateSystem OwnCoordinateSystem()
        {
            return AlongLine((Point)Contour.ContourPoints[0], (Point)Contour.ContourPoints[1]);
        }

        internal override ModelObject Copy(Matrix matrix)
        {
            PolyBeam copy = (PolyBeam)base.Copy(matrix);
            copy.Contour = Contour.Copy(matrix);
            return copy;
        }
    }

    public class ContourPlate : Part
    {
        public Contour Contour = new Contour();

        public bool AddContourPoint(ContourPoint point)
        {
            Contour.AddContourPoint(point);
            return true;
        }

        /// <summary>The contour, thickened about its plane by the profile's number.</summary>
        internal override List<Point> SolidPoints(double size)
        {
            Vector normal = Normal();
            normal.Normalize(size / 2);
            List<Point> result = new List<Point>();
            foreach (Point point in Contour.ContourPoints)
            {
                result.Add(point + normal);
                result.Add(point - normal);
            }
            return result;
        }

        internal override CoordinateSystem OwnCoordinateSystem()
        {
            Point origin = (Point)Contour.ContourPoints[0];
            Vector axisX = new Vector((Point)Contour.ContourPoints[1] - origin);
            return new CoordinateSystem(new Point(origin), axisX, Normal().Cross(axisX));
        }

        private Vector Normal()
        {
            Point origin = (Point)Contour.ContourPoints[0];
            Vector normal = new Vector();
            for (int index = 2; index < Contour.ContourPoints.Count && normal.GetLength() < 1e-9; index++)
            {
                normal = new Vector((Point)Contour.ContourPoints[1] - origin).Cross(new Vector((Point)Contour.ContourPoints[index] - origin));
            }
            return normal.GetLength() < 1e-9 ? new Vector(0, 0, 1) : normal;
        }

        internal override ModelObject Copy(Matrix matrix)
        {
            ContourPlate copy = (ContourPlate)base.Copy(matrix);
            copy.Contour = Contour.Copy(matrix);
            return copy;
        }
    }

    public class Assembly : ModelObject, IAssemblable
    {
        internal int MainPartId;
        internal int ParentId;
        internal List<int> SecondaryIds = new List<int>();
        internal List<int> SubAssemblyIds = new List<int>();
        private List<IAssemblable> added = new List<IAssemblable>();

        public Assembly GetAssembly()
        {
            return SelectStored(((Assembly)StoredObject ?? this).ParentId) as Assembly;
        }

        public ModelObject GetMainPart()
        {
            return SelectStored(MainPartId);
        }

        public ArrayList GetSecondaries()
        {
            return Selected(SecondaryIds);
        }

        public ArrayList GetSubAssemblies()
        {
            return Selected(SubAssemblyIds);
        }

        /// <summary>Stages a part or an assembly; Modify stores the change.</summary>
        public bool Add(IAssemblable item)
        {
            added.Add(item);
            return true;
        }

        public override bool Modify()
        {
            foreach (IAssemblable item in added)
            {
                ModelObject stored = ((ModelObject)item).StoredObject;
                Part part = stored as Part;
                if (part != null && part.AssemblyId != Identifier.ID)
                {
                    (Model.Stored[part.AssemblyId] as Assembly).Detach(part.Identifier.ID);
                    part.AssemblyId = Identifier.ID;
                    SecondaryIds.Add(part.Identifier.ID);
                }
                Assembly assembly = stored as Assembly;
                if (assembly != null && assembly.ParentId != Identifier.ID)
                {
                    assembly.ParentId = Identifier.ID;
                    SubAssemblyIds.Add(assembly.Identifier.ID);
                }
            }
            added.Clear();
            return base.Modify();
        }

        /// <summary>Takes a part out; an assembly left with no part is removed.</summary>
        internal void Detach(int partId)
        {
            SecondaryIds.Remove(partId);
            if (MainPartId == partId)
            {
                MainPartId = SecondaryIds.Count > 0 ? SecondaryIds[0] : 0;
                SecondaryIds.Remove(MainPartId);
            }
            if (MainPartId == 0 && SubAssemblyIds.Count == 0)
            {
                Model.Stored.Remove(Identifier.ID);
            }
        }

        internal override ModelObject Copy(Matrix matrix)
        {
            Assembly copy = (Assembly)base.Copy(matrix);
            copy.SecondaryIds = new List<int>(SecondaryIds);
            copy.SubAssemblyIds = new List<int>(SubAssemblyIds);
            copy.added = new List<IAssemblable>();
            return copy;
        }

        private static ArrayList Selected(List<int> ids)
        {
            ArrayList result = new ArrayList();
            foreach (int id in ids)
            {
                result.Add(SelectStored(id));
            }
            return result;
        }
    }

    /// <summary>The box that a part fills, kept in global coordinates.</summary>
    public class Solid
    {
        private readonly Point minimum;
        private readonly Point maximum;

        internal Solid(Point minimum, Point maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public Point MinimumPoint
        {
            get { return Corner(Math.Min); }
        }

        public Point MaximumPoint
        {
            get { return Corner(Math.Max); }
        }

        /// <summary>The points, in the current plane, where the segment crosses the box's faces.</summary>
        public ArrayList Intersect(Point point1, Point point2)
        {
            Point start = Model.CurrentPlane.TransformationMatrixToGlobal.Transform(point1);
            Point end = Model.CurrentPlane.TransformationMatrixToGlobal.Transform(point2);
            double[] from = { start.X, start.Y, start.Z };
            double[] direction = { end.X - start.X, end.Y - start.Y, end.Z - start.Z };
            double[] low = { minimum.X, minimum.Y, minimum.Z };
            double[] high = { maximum.X, maximum.Y, maximum.Z };
            double enter = double.MinValue;
            double leave = double.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                if (direction[axis] == 0)
                {
                    if (from[axis] < low[axis] || from[axis] > high[axis])
                    {
                        return new ArrayList();
                    }
                    continue;
                }
                double t1 = (low[axis] - from[axis]) / direction[axis];
                double t2 = (high[axis] - from[axis]) / direction[axis];
                enter = Math.Max(enter, Math.Min(t1, t2));
                leave = Math.Min(leave, Math.Max(t1, t2));
            }
            ArrayList hits = new ArrayList();
            if (enter > leave)
            {
                return hits;
            }
            foreach (double t in new double[] { enter, leave })
            {
                if (t >= 0 && t <= 1 && (hits.Count == 0 || t != enter))
                {
                    Point hit = new Point(from[0] + direction[0] * t, from[1] + direction[1] * t, from[2] + direction[2] * t);
                    hits.Add(Model.CurrentPlane.TransformationMatrixToLocal.Transform(hit));
                }
            }
            return hits;
        }

        private Point Corner(Func<double, double, double> pick)
        {
            Point result = null;
            foreach (double x in new double[] { minimum.X, maximum.X })
            {
                foreach (double y in new double[] { minimum.Y, maximum.Y })
                {
                    foreach (double z in new double[] { minimum.Z, maximum.Z })
                    {
                        Point corner = Model.CurrentPlane.TransformationMatrixToLocal.Transform(new Point(x, y, z));
                        result = result == null ? corner : new Point(pick(result.X, corner.X), pick(result.Y, corner.Y), pick(result.Z, corner.Z));
                    }
                }
            }
            return result;
        }
    }

    public class Plane
    {
        public Point Origin = new Point();
        public Vector AxisX = new Vector(1, 0, 0);
        public Vector AxisY = new Vector(0, 1, 0);
    }

    /// <summary>Recorded with its part; it changes no solid.</summary>
    public class CutPlane : ModelObject
    {
        public Plane Plane = new Plane();
        public Part Father;
    }

    /// <summary>Recorded with its part; it changes no solid.</summary>
    public class Fitting : ModelObject
    {
        public Plane Plane = new Plane();
        public Part Father;
    }

    /// <summary>Recorded with the part and a copy of its cutting part; it changes no solid.</summary>
    public class BooleanPart : ModelObject
    {
        public ModelObject Father;
        public Part OperativePart;

        public bool SetOperativePart(Part part)
        {
            OperativePart = (Part)part.Copy(new Matrix());
            return true;
        }
    }

    public class Weld : ModelObject
    {
        public ModelObject MainObject;
        public ModelObject SecondaryObject;
        public bool ShopWeld;
    }

    /// <summary>Recorded with its attributes and parts; no component runs here, so it makes no parts.</summary>
    public class Connection : ModelObject
    {
        public string Name = "";
        public int Number;
        public Vector UpVector = new Vector();
        public AutoDirectionTypeEnum AutoDirectionType;
        public PositionTypeEnum PositionType;
        public string AttributesFile = "";
        public ModelObject PrimaryObject;
        public ModelObject SecondaryObject;

        public bool LoadAttributesFromFile(string fileName)
        {
            // Only the file name is kept, and true comes back whatever the name is; the host reads
            // the named attribute file into the connection.
            AttributesFile = fileName;
            return true;
        }

        public bool SetPrimaryObject(ModelObject primary)
        {
            PrimaryObject = primary;
            return true;
        }

        public bool SetSecondaryObject(ModelObject secondary)
        {
            SecondaryObject = secondary;
            return true;
        }

        public ModelObjectEnumerator GetChildren()
        {
            // This is always empty here, while the host lists the objects that the connection's
            // component created.
            return new ModelObjectEnumerator(new List<ModelObject>());
        }
    }
}

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
        public static void DisplayPrompt(string message)
        {
            // The message goes to the console here; the host shows it in its own prompt area.
            Console.WriteLine(message);
        }
    }
}
