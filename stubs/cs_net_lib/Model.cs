// Replacement for the helper library cs_net_lib, which can't be had: model helpers over the
// host's API, the work-plane stack, and the licence check, which always refuses.
using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using TeklaModel = Tekla.Structures.Model.Model;

namespace cs_net_lib
{
    public static class Model
    {
        /// <summary>The target takes the source part's class, name, material, profile and position.</summary>
        public static void CopyPartData(Part target, Part source)
        {
            target.Class = source.Class;
            target.Name = source.Name;
            target.Material.MaterialString = source.Material.MaterialString;
            target.Profile.ProfileString = source.Profile.ProfileString;
            target.Position.Plane = source.Position.Plane;
            target.Position.Depth = source.Position.Depth;
        }

        /// <summary>Cuts the part with the cutter: a BooleanPart on the part, the cutter its cutting part.</summary>
        public static bool PartCut(Part part, Beam cutter)
        {
            BooleanPart cut = new BooleanPart();
            cut.Father = part;
            cut.SetOperativePart(cutter);
            return cut.Insert();
        }
    }

    public static class Connection
    {
        public static bool CreateWeld(Part main, Part secondary, Weld weld)
        {
            weld.MainObject = main;
            weld.SecondaryObject = secondary;
            return weld.Insert();
        }
    }

    public static class UI
    {
        /// <summary>Draws the current plane's axes and the label at its origin.</summary>
        public static void DrawPlane(string label)
        {
            GraphicsDrawer drawer = new GraphicsDrawer();
            Color color = new Color(1, 0, 0);
            Point origin = new Point();
            drawer.DrawLineSegment(origin, new Point(1000, 0, 0), color);
            drawer.DrawLineSegment(origin, new Point(0, 1000, 0), color);
            drawer.DrawLineSegment(origin, new Point(0, 0, 1000), color);
            drawer.DrawText(origin, label, color);
        }
    }

    /// <summary>
    /// A stack of work planes. Each change moves every registered point in place into the new
    /// plane's coordinates and selects every registered model object again.
    /// </summary>
    public class SetPlane
    {
        private readonly WorkPlaneHandler handler;
        private readonly TransformationPlane initialPlane;
        private readonly Stack<TransformationPlane> planes = new Stack<TransformationPlane>();
        private readonly List<Point> points = new List<Point>();
        private readonly List<ModelObject> modelObjects = new List<ModelObject>();

        public SetPlane(TeklaModel model)
        {
            handler = model.GetWorkPlaneHandler();
            initialPlane = handler.GetCurrentTransformationPlane();
        }

        /// <summary>Makes the plane given in the current plane's coordinates current.</summary>
        public void Begin(Point origin, Vector axisX, Vector axisY)
        {
            TransformationPlane current = handler.GetCurrentTransformationPlane();
            Matrix toGlobal = current.TransformationMatrixToGlobal;
            Point globalOrigin = toGlobal.Transform(origin);
            planes.Push(current);
            Change(new TransformationPlane(globalOrigin,
                                           new Vector(toGlobal.Transform(origin + axisX) - globalOrigin),
                                           new Vector(toGlobal.Transform(origin + axisY) - globalOrigin)));
        }

        public void End()
        {
            Change(planes.Count > 0 ? planes.Pop() : initialPlane);
        }

        public void AddPoints(params Point[] added)
        {
            foreach (Point point in added)
            {
                if (!points.Exists(delegate(Point known) { return ReferenceEquals(known, point); }))
                {
                    points.Add(point);
                }
            }
        }

        public void RemovePoints(params Point[] removed)
        {
            foreach (Point point in removed)
            {
                points.RemoveAll(delegate(Point known) { return ReferenceEquals(known, point); });
            }
        }

        public void AddModelObjects(params ModelObject[] added)
        {
            foreach (ModelObject modelObject in added)
            {
                if (!modelObjects.Contains(modelObject))
                {
                    modelObjects.Add(modelObject);
                }
            }
        }

        public void RemoveModelObjects(params ModelObject[] removed)
        {
            foreach (ModelObject modelObject in removed)
            {
                modelObjects.Remove(modelObject);
            }
        }

        private void Change(TransformationPlane next)
        {
            Matrix move = next.TransformationMatrixToLocal * handler.GetCurrentTransformationPlane().TransformationMatrixToGlobal;
            handler.SetCurrentTransformationPlane(next);
            foreach (Point point in points)
            {
                Point moved = move.Transform(point);
                point.X = moved.X;
                point.Y = moved.Y;
                point.Z = moved.Z;
            }
            foreach (ModelObject modelObject in modelObjects)
            {
                modelObject.Select();
            }
        }
    }

    /// <summary>
    /// The licence check. It stands in for a licence server that can't be had, so it always
    /// refuses: no setting, start or test makes it say yes.
    /// </summary>
    public class Security
    {
        private static readonly Security instance = new Security();

        public string SecretProgramNameString { get; set; }
        public string SecretVersionNumberString { get; set; }

        public static Security GetInstance()
        {
            return instance;
        }

        public bool ObtainPermission(bool showMessage)
        {
            if (showMessage)
            {
                Console.WriteLine("No licence was granted.");
            }
            return false;
        }
    }
}
