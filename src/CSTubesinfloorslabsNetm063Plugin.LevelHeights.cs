using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Tekla.Structures;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Datatype;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;

using Distance = Tekla.Structures.Geometry3d.Distance;

using cs_net_lib;

namespace CS_Tubes_in_floor_slabs_Net_m063
{
    public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase
    {
        private void BuildCollisionPoints(ref ArrayList cross, double anglePipe, List<double> downEdgeValues, double downAngle, List<double> upEdgeValues, ref List<Pipes> partPipes, Point p1, Point p2, double h, ref List<double> addedValuesFlag)
        {
            ArrayList crossesISNULL = new ArrayList();
            ArrayList pointsISNULL = new ArrayList();
            for (int i = 0; i < cross.Count; i++)
            {
                ArrayList pList = cross[i] as ArrayList;
                if (pList.Count == 0)
                    continue;
                LevelChange first = pList[0] as LevelChange;
                LevelChange last = pList[pList.Count - 1] as LevelChange;
                if (first.collision.Count == 2)
                {
                    Point reference;
                    // A two-point collision is ordered so that its point nearer the previous
                    // crossing (or p1 for the first group) comes first. This keeps the crossing
                    // list running in the direction of travel.
                    if (crossesISNULL.Count != 0)
                        reference = crossesISNULL[crossesISNULL.Count - 1] as Point;
                    else
                        reference = p1;
                    double distFirst = Distance.PointToPoint(reference, first.collision[0] as Point);
                    double distSecond = Distance.PointToPoint(reference, first.collision[1] as Point);
                    if (distFirst < distSecond)
                    {
                        crossesISNULL.Add(first.collision[0] as Point);
                        crossesISNULL.Add(first.collision[1] as Point);
                    }
                    else
                    {
                        crossesISNULL.Add(first.collision[1] as Point);
                        crossesISNULL.Add(first.collision[0] as Point);
                    }
                }
                else
                {
                    // A group with any other number of collision points contributes its first
                    // piece's points and, if there are more pieces, its last piece's points, in
                    // the order they are stored.
                    crossesISNULL.AddRange(first.collision);
                    if (pList.Count != 1)
                        crossesISNULL.AddRange(last.collision);
                }
            }
            int lastCount = 0;
            int lastCountFlag = 0;
            Pipes lastPipe;
            Beam lp;
            // The point list starts at the run's start, which is the end point of the first cut
            // piece when the pipe is reversed. Select() loads the piece from the model before its
            // points are read.
            if (partPipes.Count != 0)
            {
                lastPipe = partPipes[0];
                lp = lastPipe.cuttedPipes[0] as Beam;
                lp.Select();
                if (lastPipe.reverse)
                {
                    pointsISNULL.Add(lp.EndPoint);
                }
                else
                {
                    pointsISNULL.Add(lp.StartPoint);
                }
            }
            if (cross.Count != 0)
            {
                lastCount = ((cross[0] as ArrayList)[0] as LevelChange).collision.Count;
            }

            // Crossings are consumed in pairs, and each pair becomes its midpoint. For example,
            // (0,0,0) and (100,0,0) give (50,0,0). An odd one left at the end is used as it is.
            for (int i = 0; i < crossesISNULL.Count; i += 2)
            {
                // When the first group has two collision points, its first crossing is taken on
                // its own, unless it coincides with the run's start point. The index is then
                // shifted by one, so the pairing that follows starts at the second crossing.
                if (lastCount == 2 && lastCountFlag == 0)
                {
                    if (Distance.PointToPoint(pointsISNULL[0] as Point, crossesISNULL[i] as Point) != 0) pointsISNULL.Add(crossesISNULL[i]);
                    i++;
                    lastCountFlag = 1;
                }
                if (i + 1 != crossesISNULL.Count)
                {
                    Point t_point1 = crossesISNULL[i] as Point;
                    Point t_point2 = crossesISNULL[i + 1] as Point;
                    Vector t_v_vector = new Vector(t_point2 - t_point1);
                    double t_d = Distance.PointToPoint(t_point1, t_point2);
                    t_d /= 2;
                    t_v_vector.Normalize(t_d);
                    Point t_point = new Point(t_point1.X + t_v_vector.X, t_point1.Y + t_v_vector.Y, t_point1.Z + t_v_vector.Z);
                    pointsISNULL.Add(t_point);
                }
                else
                {
                    pointsISNULL.Add(crossesISNULL[i]);
                }
            }
            // The run's end point is appended only when it differs from the last point already
            // gathered, so no zero-length step is created.
            if (partPipes.Count != 0)
            {
                //Last cutting
                lastPipe = partPipes[partPipes.Count - 1];

                Beam lcBeam = lastPipe.cuttedPipes[lastPipe.cuttedPipes.Count - 1] as Beam;
                lcBeam.Select();

                Point lastPoint = pointsISNULL[pointsISNULL.Count - 1] as Point;

                if (lastPipe.reverse)
                {
                    if (Distance.PointToPoint(lastPoint, lcBeam.StartPoint) != 0)
                        pointsISNULL.Add(lcBeam.StartPoint);
                }
                else
                {
                    if (Distance.PointToPoint(lastPoint, lcBeam.EndPoint) != 0)
                        pointsISNULL.Add(lcBeam.EndPoint);
                }
            }

            for (int i = 0; i < cross.Count; i++)
            {
                ArrayList bList = cross[i] as ArrayList;
                #region b
                // pointsISNULL must hold at least cross.Count + 1 points here; entries i and i + 1
                // bound group i, and the distances from them to the group's outer cut ends are
                // added as extra length.
                Point tans = pointsISNULL[i] as Point;
                Point tene = pointsISNULL[i + 1] as Point;
                if (bList.Count != 0)
                {
                    LevelChange ws = bList[0] as LevelChange;
                    LevelChange we = bList[bList.Count - 1] as LevelChange;
                    Beam bws = ws.cuttedPipe as Beam;
                    Beam bwe = we.cuttedPipe as Beam;
                    if (ws.reverse)
                    {
                        ws.addedLengthTotal += Distance.PointToPoint(tans, bws.EndPoint);
                        ws.addedLength.Add(Distance.PointToPoint(tans, bws.EndPoint));
                    }
                    else
                    {
                        ws.addedLengthTotal += Distance.PointToPoint(tans, bws.StartPoint);
                        ws.addedLength.Add(Distance.PointToPoint(tans, bws.StartPoint));
                    }
                    if (we.reverse)
                    {
                        we.addedLengthTotal += Distance.PointToPoint(tene, bwe.StartPoint);
                        we.addedLength.Add(Distance.PointToPoint(tene, bwe.StartPoint));
                    }
                    else
                    {
                        we.addedLengthTotal += Distance.PointToPoint(tene, bwe.EndPoint);
                        we.addedLength.Add(Distance.PointToPoint(tene, bwe.EndPoint));
                    }
                }
                #endregion
            }
            FillLevelHeights(ref cross, ref pointsISNULL, ref partPipes, ref downEdgeValues, ref upEdgeValues, anglePipe, downAngle, h, ref addedValuesFlag);
        }

        private void FillLevelHeights(ref ArrayList cs, ref ArrayList csl, ref List<Pipes> pipes, ref List<double> downEdgeValues, ref List<double> upEdgeValues, double angle, double downangle, double h, ref List<double> addedValuesFlag)
        {
            // n is the rounded-up half and mdn the rounded-down half of cs.Count - 1. For example,
            // cs.Count = 6 gives l = 5, n = 3 and mdn = 2.
            int l = cs.Count - 1;
            int n = l / 2;
            int mdn = l / 2;
            int rd = l % 2;
            int flagTempEven = 1;
            if (rd == flagTempEven)
            {
                int temp = n + 1;
                n = temp;
            }
            ComputeLevels(cs, csl, downEdgeValues, upEdgeValues, h, n, mdn, addedValuesFlag, angle, downangle);
            // After the inner levels are computed, the list is bracketed by the start level at
            // index 0 and the end level at the last index.
            addedValuesFlag.Insert(0, angle);

            addedValuesFlag.Add(downangle);
        }

        private void ComputeLevels(ArrayList cs, ArrayList csl, List<double> dnp, List<double> upp, double height, int n, int mdn, List<double> hrVal, double angle, double downAngle)
        {
            // When the given edge values already cover every inner level (cs.Count - 1 of them),
            // they are copied and no interpolation is done.
            if (dnp.Count + upp.Count >= cs.Count - 1)
            {
                CopyLevelValues(dnp, upp, mdn, n, cs, ref hrVal);
                return;
            }
            ComputeInterpolatedLevels(cs, csl, angle, ref dnp, ref upp, downAngle, height, n, mdn, ref hrVal);
        }

        private void ComputeInterpolatedLevels(ArrayList cs, ArrayList csl, double angle, ref List<double> dnp, ref List<double> upp, double downAngle, double height, int n, int mdn, ref List<double> hrVal)
        {
            int tEVEN = cs.Count - 1;
            int n1;
            int n2;
            if (tEVEN % 2 == 0)
            {
                n1 = tEVEN / 2;
                n2 = (tEVEN / 2);
            }
            else
            {
                n1 = ((tEVEN / 2) + 1);
                n2 = (tEVEN / 2);
            }

            int final = ((n1 - dnp.Count) + (n2 - upp.Count));

            int changeUn = 0;
            double changeUp = angle;
            double hg = downAngle;

            if (dnp.Count != 0)
            {
                changeUn = dnp.Count;
                changeUp = dnp[dnp.Count - 1];
            }
            if (upp.Count != 0)
            {
                hg = upp[0];
            }
            // With no edge values at all, each inner level is set by the length walked so far over
            // the total, with height used as the total length. For example, angle 10, downAngle 20
            // and 250 walked of 1000 give 12.5.
            if (upp.Count == 0 && dnp.Count == 0)
            {
                double totalPipeInSlab = 0;
                for (int i = 0; i < cs.Count - 1; i++)
                {
                    ArrayList x4 = cs[i] as ArrayList;
                    for (int q = 0; q < x4.Count; q++)
                    {
                        LevelChange l = x4[q] as LevelChange;
                        Beam cut = l.cuttedPipe as Beam;
                        totalPipeInSlab += Distance.PointToPoint(cut.StartPoint, cut.EndPoint) + l.addedLengthTotal;
                    }
                    double x = angle + (downAngle - angle) * (totalPipeInSlab / height);
                    hrVal.Add(x);
                }
                return;
            }

            double changeUPTemp = 0;
            double sumUP = 0;

            // The denominator sums one group more than the numerator loop below. This keeps the
            // last interpolated level short of hg, because hg itself belongs to the next group.
            for (int t = changeUn; t < changeUn + final + 1; t++)
            {
                ArrayList a2 = cs[t] as ArrayList;
                for (int i = 0; i < a2.Count; i++)
                {
                    LevelChange l = a2[i] as LevelChange;
                    Beam b = l.cuttedPipe as Beam;
                    changeUPTemp += Distance.PointToPoint(b.StartPoint, b.EndPoint) + l.addedLengthTotal;
                }
            }
            for (int t = changeUn; t < changeUn + final; t++)
            {
                ArrayList a2 = cs[t] as ArrayList;
                for (int i = 0; i < a2.Count; i++)
                {
                    LevelChange l = a2[i] as LevelChange;
                    Beam b = l.cuttedPipe as Beam;
                    sumUP += Distance.PointToPoint(b.StartPoint, b.EndPoint) + l.addedLengthTotal;
                }
                // This places the level between the last down value and the first up value. For
                // example, changeUp 5, hg 15 and sumUP / changeUPTemp = 0.4 give 9.
                double newAdd = changeUp + (hg - changeUp) * (sumUP / changeUPTemp);
                hrVal.Add(newAdd);
            }

            // The final order is down values, then interpolated values, then up values, so the
            // levels run from the start of the pipe to its end.
            List<double> moReadNaz = new List<double>();
            moReadNaz.AddRange(dnp);
            moReadNaz.AddRange(hrVal);
            moReadNaz.AddRange(upp);
            hrVal.Clear();
            hrVal.AddRange(moReadNaz);
        }

        private void CopyLevelValues(List<double> dnp, List<double> upp, int mdn, int n, ArrayList cs, ref List<double> hrVal)
        {
            // When both sides have enough values, the first n down values and the last mdn up
            // values are taken.
            if (dnp.Count >= n && upp.Count >= mdn)
            {
                for (int i = 0; i < n; i++)
                {
                    hrVal.Add(dnp[i]);
                }
                for (int i = upp.Count - mdn; i < upp.Count; i++)
                {
                    hrVal.Add(upp[i]);
                }
                return;
            }

            // When down values run short, the gap is filled from the front of the up list, and
            // then its last mdn values are added in their original order. The Reverse() call
            // changes the caller's list in place.
            if (dnp.Count < n)
            {
                hrVal.AddRange(dnp);
                for (int h = 0; h < n - dnp.Count; h++)
                {
                    hrVal.Add(upp[h]);
                }
                upp.Reverse();
                List<double> l2 = new List<double>();
                for (int i = 0; i < mdn; i++)
                    l2.Add(upp[i]);
                l2.Reverse();

                hrVal.AddRange(l2);
            }
            // When up values run short, all n down values are taken, then the last mdn - upp.Count
            // down values in their original order, then all up values. The Reverse() call changes
            // the caller's down list in place.
            if (upp.Count < mdn)
            {
                for (int i = 0; i < n; i++)
                {
                    hrVal.Add(dnp[i]);
                }
                List<double> side = new List<double>();
                dnp.Reverse();
                for (int i = 0; i < mdn - upp.Count; i++)
                {
                    side.Add(dnp[i]);
                }

                side.Reverse();

                hrVal.AddRange(side);
                hrVal.AddRange(upp);
            }
        }

        private double GetSlopeOffset(double height)
        {
            double cloud = 0;
            // Selection 0 gives -height / 2, 1 gives 0 and 2 gives +height / 2. Any other value
            // gives 0. For example, height 200 with selection 0 gives -100.
            switch (pluginData.j_slopesCB2)
            {
                case 0:
                    {
                        cloud = -1 * (height / 2);
                        break;
                    }
                case 1:
                    {
                        cloud = 0;
                        break;
                    }
                case 2:
                    {
                        cloud = (height / 2);
                        break;
                    }
            }
            return cloud;
        }

        // Check if all elements have the same value
        private bool ContainsValue(List<double> l, double d)
        {
            // An empty list returns true.
            bool g = true;
            for (int h = 0; h < l.Count; h++)
            {
                double t = l[h];
                double t2 = d;
                if (t != t2)
                {
                    return false;
                }
            }
            return g;
        }

        private void SortPipeCuts(ref List<Pipes> p)
        {
            for (int i = 0; i < p.Count; i++)
            {
                Pipes v = p[i];
                ArrayList t = v.cuttedPipes;
                // Pieces are sorted and then reversed for reversed pipes, so every cut list runs
                // from the pipe's own start.
                IComparer myComparer = new BeamStartXComparer();
                t.Sort(myComparer);
                if (v.reverse)
                {
                    t.Reverse();
                }
            }
        }

        private void ProjectPipesToLevel(ref List<Pipes> partPipes, double heigher)
        {
            UI.DrawPlane(StringResourceLoader.GetString(889));
            ArrayList t = new ArrayList();
            for (int i = 0; i < partPipes.Count; i++)
            {
                Pipes p = partPipes[i];

                // Main
                Beam orgniP = p.pipe as Beam;
                // The pipe's run start is projected onto the level heigher. The cut piece whose
                // start lies closest to this point begins the chain.
                Point pointMain = new Point();
                double minDist = 1;
                Beam cuted = new Beam();
                for (int j = 0; j < p.cuttedPipes.Count; j++)
                {
                    cuted = p.cuttedPipes[0] as Beam;
                    break;
                }
                if (p.reverse)
                {
                    pointMain = new Point(orgniP.EndPoint);
                    pointMain.Z = heigher;
                    minDist = Distance.PointToPoint(pointMain, cuted.EndPoint);
                }
                else
                {
                    pointMain = new Point(orgniP.StartPoint);
                    pointMain.Z = heigher;
                    minDist = Distance.PointToPoint(pointMain, cuted.StartPoint);
                }
                for (int j = 0; j < p.cuttedPipes.Count; j++)
                {
                    cuted = p.cuttedPipes[j] as Beam;
                    if (p.reverse)
                    {
                        if (minDist > Distance.PointToPoint(pointMain, cuted.EndPoint))
                        {
                            minDist = Distance.PointToPoint(pointMain, cuted.EndPoint);
                        }
                    }
                    else if (minDist > Distance.PointToPoint(pointMain, cuted.StartPoint))
                    {
                        minDist = Distance.PointToPoint(pointMain, cuted.StartPoint);
                    }
                }
                for (int k = 0; k < p.cuttedPipes.Count; k++)
                {
                    Beam cut = p.cuttedPipes[k] as Beam;
                    Point startP = new Point();
                    Point endP = new Point();

                    if (p.reverse)
                    {
                        startP = cut.EndPoint;
                        endP = cut.StartPoint;
                    }
                    else
                    {
                        startP = cut.StartPoint;
                        endP = cut.EndPoint;
                    }

                    // A 1-unit tolerance over the smallest distance is used to pick the first
                    // piece. Only pieces reached by chaining from it are kept, because the list is
                    // cleared and refilled from t.
                    if (Distance.PointToPoint(pointMain, startP) < minDist + 1)
                    {
                        t.Add(cut);
                        p.cuttedPipes.Remove(cut);
                        CollectNearbyBeams(ref t, ref endP, ref p.cuttedPipes, p.reverse);
                        break;
                    }
                }
                p.cuttedPipes.Clear();
                p.cuttedPipes.AddRange(t);

                t.Clear();
            }
        }

        private void CollectNearbyBeams(ref ArrayList a, ref Point b, ref ArrayList c, bool reverse)
        {
            Point p1 = new Point();
            Point p2 = new Point();
            bool linked = false;
            for (int i = 0; i < c.Count; i++)
            {
                Beam bm = c[i] as Beam;
                if (reverse)
                {
                    p1 = bm.EndPoint;
                    p2 = bm.StartPoint;
                }
                else
                {
                    p1 = bm.StartPoint;
                    p2 = bm.EndPoint;
                }
                // A piece is linked when its start lies within 300 of the current end. Only the
                // first match is taken on each pass.
                if (Distance.PointToPoint(b, p1) < 300)
                {
                    a.Add(bm);
                    c.Remove(bm);
                    linked = true;
                    break;
                }
            }
            // The recursion ends once every piece has been removed from c, or when a pass links no
            // piece. Its depth can grow with the number of pieces.
            if (c.Count == 0 || !linked)
                return;
            CollectNearbyBeams(ref a, ref p2, ref c, reverse);
        }

        private void DrawLabel(Point a, string b)
        {
            GraphicsDrawer GD = new GraphicsDrawer();
            Color red = new Color(1.0, 0, 0);
            GD.DrawText(a, b, red);
        }

        private void ProcessCutOutBoxes(ref List<Pipes> a, double v1, List<Point> partBorderPoints, List<Point> partBorderPointsUp, List<Point> partBorderPointsDown, List<Point> partBorderPointsBeams)
        {
            for (int i = 0; i < a.Count; i++)
            {
                Pipes p = a[i];

                for (int j = 0; j < p.cutOutBox.Count; j++)
                {
                    Pipes.Intersection inter = p.cutOutBox[j] as Pipes.Intersection;
                    ProcessIntersection(ref inter, v1, partBorderPoints, partBorderPointsUp, partBorderPointsDown, partBorderPointsBeams);
                }
            }
        }

        private void ProcessIntersection(ref Pipes.Intersection a, double v1, List<Point> partBorderPoints, List<Point> partBorderPointsUp, List<Point> partBorderPointsDown, List<Point> partBorderPointsBeams)
        {
            Part p = a.slab;
            Part p1 = p;
            CoordinateSystem tr = p1.GetCoordinateSystem();
            for (int i = 0; i < a.collision.Count; i++)
            {
                Point firstPointUP = a.collision[i] as Point;
                pipeSlabExit exit = a.slabsExits[i];
                bool isActive = true;
                double startValue = pluginData.v1;
                double endValue = pluginData.v1End;
                double insideValue = pluginData.v1In;
                double outsideValue = pluginData.v1Out;
                // An exit whose configured value is zero is skipped, so no section is marked
                // there.
                if (exit == pipeSlabExit.start && startValue == 0)
                {
                    isActive = false;
                }
                else if (exit == pipeSlabExit.end && endValue == 0)
                {
                    isActive = false;
                }
                else if (exit == pipeSlabExit.inside && insideValue == 0)
                {
                    isActive = false;
                }
                else if (exit == pipeSlabExit.outside && outsideValue == 0)
                {
                    isActive = false;
                }
                if (!isActive)
                    continue;

                // Begin and End bracket the drawing, so points inside are taken relative to a work
                // plane at the crossing, in global X and Y.
                setPlane.Begin(firstPointUP, new Vector(1000, 0, 0), new Vector(0, 1000, 0));
                DrawSlabSection(firstPointUP, p1, ref a.cuttedPipe, tr.AxisX, tr.AxisY, v1, a.partBorderPoints, exit);
                setPlane.End();
            }
        }

        private void DrawSlabSection(Point p1, Part part1, ref Beam Beam1, Vector firstVector, Vector secondVector, double setV, ArrayList firstList, pipeSlabExit exit)
        {
            part1.Select();
            Beam1.Select();
            Solid solid1 = part1.GetSolid();

            // The segment runs 3 units each way from the local origin, which is the crossing
            // point, along the pipe's direction.
            Vector t_v = new Vector(Beam1.EndPoint - Beam1.StartPoint);

            t_v.Normalize(3);
            Point t_point_1 = new Point(t_v.X, t_v.Y, t_v.Z);
            Point t_point_2 = new Point(-t_v.X, -t_v.Y, -t_v.Z);
            LineSegment ls = new LineSegment(t_point_1, t_point_2);
            ArrayList l1 = firstList;
            int numberOFPoints = l1.Count;
            // Each border edge is extended into a vertical face from the slab's lowest to its
            // highest Z. The modulo closes the outline from the last point back to the first.
            for (int i = 0; i < numberOFPoints; i++)
            {
                Point linePoints1 = l1[i % numberOFPoints] as Point;
                Point linePoints2 = l1[(i + 1) % numberOFPoints] as Point;
                Point tPish1 = new Point(linePoints2.X, linePoints2.Y, solid1.MinimumPoint.Z);
                Point tPish2 = new Point(linePoints2.X, linePoints2.Y, solid1.MinimumPoint.Z);
                Point tPish3 = new Point(linePoints1.X, linePoints1.Y, solid1.MinimumPoint.Z);
                Point tPish4 = new Point(linePoints2.X, linePoints2.Y, solid1.MaximumPoint.Z);

                Vector v1 = new Vector(tPish3 - tPish2);
                Vector v2 = new Vector(tPish4 - tPish2);
                GeometricPlane fl = new GeometricPlane(tPish1, v1, v2);
                Point t_p_intersection = Intersection.LineSegmentToPlane(ls, fl);
                // Only the first border face the segment meets is cut; the loop stops there.
                if (t_p_intersection != null)
                {
                    CutPipeThroughSlab(ref Beam1, ref part1, linePoints2, linePoints1, p1, t_p_intersection, setV, exit);
                    break;
                }
            }
        }
    }
}
