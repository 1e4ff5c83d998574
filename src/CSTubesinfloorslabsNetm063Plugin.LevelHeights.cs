/*
 * Works out level values along pipe runs that cross slabs, and prepares pipe pieces and slab
 * borders for cutting. BuildCollisionPoints orders the crossing points of grouped LevelChange
 * entries and turns them into step points that bound each group. It adds the gaps to the cut ends
 * as extra length and calls FillLevelHeights, which through ComputeLevels copies given values
 * (CopyLevelValues) or interpolates missing ones by accumulated pipe length
 * (ComputeInterpolatedLevels). SortPipeCuts, ProjectPipesToLevel and CollectNearbyBeams put each
 * pipe's cut pieces in order as a linked chain. ProcessCutOutBoxes sends each slab intersection
 * through ProcessIntersection to DrawSlabSection, which finds the crossed border edge and calls
 * CutPipeThroughSlab.
 */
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
        /// <summary>
        /// Builds ordered crossing points for every non-empty LevelChange group in cross and turns
        /// them into step points that bound each group. It adds each group's distance from those
        /// bounds to its outer cut ends as extra length, then passes the results to
        /// FillLevelHeights. cross, partPipes and addedValuesFlag are updated through their
        /// references.
        /// </summary>
        private void BuildCollisionPoints(ref ArrayList cross, double anglePipe, List<double> downEdgeValues, double downAngle, List<double> upEdgeValues, ref List<Pipes> partPipes, Point p1, Point p2, double h, ref List<double> addedValuesFlag)
        {
            // crossings collects, group by group, the collision points of the first change, and of
            // the last change when it differs. It is later read in pairs.
            ArrayList crossings = new ArrayList();
            ArrayList stepPoints = new ArrayList();
            for (int i = 0; i < cross.Count; i++)
            {
                ArrayList group = cross[i] as ArrayList;
                if (group.Count == 0)
                    continue;
                LevelChange first = group[0] as LevelChange;
                LevelChange last = group[group.Count - 1] as LevelChange;
                // With exactly two collision points, the one nearer the previous crossing (or p1
                // for the first group) goes first, keeping the list in order along the run.
                // Example: with the reference at x=0 and points at x=500 and x=200, 200 is added
                // before 500.
                if (first.collision.Count == 2)
                {
                    Point reference;
                    if (crossings.Count != 0)
                        reference = crossings[crossings.Count - 1] as Point;
                    else
                        reference = p1;
                    double distFirst = Distance.PointToPoint(reference, first.collision[0] as Point);
                    double distSecond = Distance.PointToPoint(reference, first.collision[1] as Point);
                    if (distFirst < distSecond)
                    {
                        crossings.Add(first.collision[0] as Point);
                        crossings.Add(first.collision[1] as Point);
                    }
                    else
                    {
                        crossings.Add(first.collision[1] as Point);
                        crossings.Add(first.collision[0] as Point);
                    }
                }
                else
                {
                    // Other counts are appended as stored. The last change's points are added only
                    // when the group holds more than one change, so a single-change group is not
                    // added twice.
                    crossings.AddRange(first.collision);
                    if (group.Count != 1)
                        crossings.AddRange(last.collision);
                }
            }
            int lastCount = 0;
            // lastCountFlag lets the lone first crossing be taken as its own step point only once,
            // on the first pass.
            int lastCountFlag = 0;
            Pipes lastPipe;
            Beam firstPiece;
            // The step list starts at the free end of the first cut piece of the first pipe:
            // EndPoint for a reversed pipe, StartPoint otherwise. Select reads the piece from the
            // model before its points are used.
            if (partPipes.Count != 0)
            {
                lastPipe = partPipes[0];
                firstPiece = lastPipe.cuttedPipes[0] as Beam;
                firstPiece.Select();
                if (lastPipe.reverse)
                {
                    stepPoints.Add(firstPiece.EndPoint);
                }
                else
                {
                    stepPoints.Add(firstPiece.StartPoint);
                }
            }
            if (cross.Count != 0)
            {
                // lastCount is the collision count of the first group's first change. It decides
                // whether the first crossing becomes a step point of its own.
                lastCount = ((cross[0] as ArrayList)[0] as LevelChange).collision.Count;
            }

            // Example with lastCount 2 and crossings a, b, c, d: a is added unless it equals the
            // start point, and i moves to 1. The midpoint of b and c is added, then at i = 3 no
            // partner remains, so d is added, giving start, a, mid(b,c), d. Shifting i once makes
            // later pairs join the exit of one group to the entry of the next.
            for (int i = 0; i < crossings.Count; i += 2)
            {
                if (lastCount == 2 && lastCountFlag == 0)
                {
                    if (Distance.PointToPoint(stepPoints[0] as Point, crossings[i] as Point) != 0) stepPoints.Add(crossings[i]);
                    i++;
                    lastCountFlag = 1;
                }
                if (i + 1 != crossings.Count)
                {
                    Point t_point1 = crossings[i] as Point;
                    Point t_point2 = crossings[i + 1] as Point;
                    // The midpoint is found by scaling the direction from the first point to half
                    // their distance and adding it to the first point's coordinates.
                    Vector t_v_vector = new Vector(t_point2 - t_point1);
                    double t_d = Distance.PointToPoint(t_point1, t_point2);
                    t_d /= 2;
                    t_v_vector.Normalize(t_d);
                    Point t_point = new Point(t_point1.X + t_v_vector.X, t_point1.Y + t_v_vector.Y, t_point1.Z + t_v_vector.Z);
                    stepPoints.Add(t_point);
                }
                else
                {
                    stepPoints.Add(crossings[i]);
                }
            }
            if (partPipes.Count != 0)
            {
                //Last cutting
                lastPipe = partPipes[partPipes.Count - 1];

                // The list ends at the free end of the last cut piece of the last pipe (StartPoint
                // when reversed). It is appended only when it differs from the last step point, so
                // no zero-length step is added.
                Beam lastPiece = lastPipe.cuttedPipes[lastPipe.cuttedPipes.Count - 1] as Beam;
                lastPiece.Select();

                Point lastPoint = stepPoints[stepPoints.Count - 1] as Point;

                if (lastPipe.reverse)
                {
                    if (Distance.PointToPoint(lastPoint, lastPiece.StartPoint) != 0)
                        stepPoints.Add(lastPiece.StartPoint);
                }
                else
                {
                    if (Distance.PointToPoint(lastPoint, lastPiece.EndPoint) != 0)
                        stepPoints.Add(lastPiece.EndPoint);
                }
            }

            for (int i = 0; i < cross.Count; i++)
            {
                ArrayList group = cross[i] as ArrayList;
                // stepPoints must hold at least cross.Count + 1 points here; entries i and i + 1
                // bound group i, and the distances from them to the group's outer cut ends are
                // added as extra length.
                Point groupStart = stepPoints[i] as Point;
                Point groupEnd = stepPoints[i + 1] as Point;
                if (group.Count != 0)
                {
                    LevelChange firstChange = group[0] as LevelChange;
                    LevelChange lastChange = group[group.Count - 1] as LevelChange;
                    Beam firstCut = firstChange.cuttedPipe as Beam;
                    Beam lastCut = lastChange.cuttedPipe as Beam;
                    // The first change gets the gap from groupStart to its cut's leading end, and
                    // the last change gets the gap from groupEnd to its cut's trailing end; the
                    // ends swap for reversed changes. A group with one change receives both gaps
                    // on the same entry. Each gap is summed into addedLengthTotal and also kept in
                    // addedLength.
                    if (firstChange.reverse)
                    {
                        firstChange.addedLengthTotal += Distance.PointToPoint(groupStart, firstCut.EndPoint);
                        firstChange.addedLength.Add(Distance.PointToPoint(groupStart, firstCut.EndPoint));
                    }
                    else
                    {
                        firstChange.addedLengthTotal += Distance.PointToPoint(groupStart, firstCut.StartPoint);
                        firstChange.addedLength.Add(Distance.PointToPoint(groupStart, firstCut.StartPoint));
                    }
                    if (lastChange.reverse)
                    {
                        lastChange.addedLengthTotal += Distance.PointToPoint(groupEnd, lastCut.StartPoint);
                        lastChange.addedLength.Add(Distance.PointToPoint(groupEnd, lastCut.StartPoint));
                    }
                    else
                    {
                        lastChange.addedLengthTotal += Distance.PointToPoint(groupEnd, lastCut.EndPoint);
                        lastChange.addedLength.Add(Distance.PointToPoint(groupEnd, lastCut.EndPoint));
                    }
                }
            }
            FillLevelHeights(ref cross, ref stepPoints, ref partPipes, ref downEdgeValues, ref upEdgeValues, anglePipe, downAngle, h, ref addedValuesFlag);
        }

        /// <summary>
        /// Splits the cs.Count - 1 values to fill into a lower share n, rounded up, and an upper
        /// share mdn, rounded down. For cs.Count 4 that gives 3 values, with n = 2 and mdn = 1.
        /// After ComputeLevels fills addedValuesFlag, angle is inserted first and downangle
        /// appended last.
        /// </summary>
        private void FillLevelHeights(ref ArrayList cs, ref ArrayList stepPoints, ref List<Pipes> pipes, ref List<double> downEdgeValues, ref List<double> upEdgeValues, double angle, double downangle, double h, ref List<double> addedValuesFlag)
        {
            int l = cs.Count - 1;
            int n = l / 2;
            int mdn = l / 2;
            int rd = l % 2;
            if (rd == 1)
            {
                n = n + 1;
            }
            ComputeLevels(cs, stepPoints, downEdgeValues, upEdgeValues, h, n, mdn, addedValuesFlag, angle, downangle);
            addedValuesFlag.Insert(0, angle);

            addedValuesFlag.Add(downangle);
        }

        private void ComputeLevels(ArrayList cs, ArrayList csl, List<double> dnp, List<double> upp, double height, int n, int mdn, List<double> hrVal, double angle, double downAngle)
        {
            // When dnp and upp together already hold a value for every inner position, they are
            // only copied; otherwise the missing ones are interpolated.
            if (dnp.Count + upp.Count >= cs.Count - 1)
            {
                CopyLevelValues(dnp, upp, mdn, n, cs, ref hrVal);
                return;
            }
            ComputeInterpolatedLevels(cs, csl, angle, ref dnp, ref upp, downAngle, height, n, mdn, ref hrVal);
        }

        private void ComputeInterpolatedLevels(ArrayList cs, ArrayList csl, double angle, ref List<double> dnp, ref List<double> upp, double downAngle, double height, int n, int mdn, ref List<double> hrVal)
        {
            // n1 and n2 repeat the rounded-up and rounded-down split of FillLevelHeights, and
            // final is the count of values that neither dnp nor upp supplies. Example: 5 groups
            // give 4 inner values, so n1 = n2 = 2; with one dnp value and one upp value, final is
            // 2.
            int innerCount = cs.Count - 1;
            int n1;
            int n2;
            if (innerCount % 2 == 0)
            {
                n1 = innerCount / 2;
                n2 = (innerCount / 2);
            }
            else
            {
                n1 = ((innerCount / 2) + 1);
                n2 = (innerCount / 2);
            }

            int final = ((n1 - dnp.Count) + (n2 - upp.Count));

            // Interpolation starts at group index dnp.Count, from the last dnp value (or angle
            // when dnp is empty), toward upp[0] (or downAngle when upp is empty).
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
            // With neither list given, each of the first cs.Count - 1 groups adds its cut lengths
            // and added lengths to a running total. Its value is then angle + (downAngle - angle)
            // * total / height. Example: angle 0, downAngle 100, height 1000 and a first group of
            // 250 give 25.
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

            // changeUPTemp sums final + 1 groups, from changeUn through the group after the last
            // missing value, so the last interpolated value stays short of hg. Example: changeUp
            // 0, hg 100 and group lengths 200, 300, 500 with final 2 give a total of 1000 and
            // values 20 and 50.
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
                double newAdd = changeUp + (hg - changeUp) * (sumUP / changeUPTemp);
                hrVal.Add(newAdd);
            }

            // hrVal is rebuilt as dnp, then everything it already held, then upp, so the given and
            // interpolated values sit in one sequence from the dnp side to the upp side.
            List<double> orderedLevels = new List<double>();
            orderedLevels.AddRange(dnp);
            orderedLevels.AddRange(hrVal);
            orderedLevels.AddRange(upp);
            hrVal.Clear();
            hrVal.AddRange(orderedLevels);
        }

        private void CopyLevelValues(List<double> dnp, List<double> upp, int mdn, int n, ArrayList cs, ref List<double> hrVal)
        {
            // When both lists are long enough, the first n dnp values and the last mdn upp values
            // are taken, giving n + mdn entries in all.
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

            // When dnp is short, all of dnp comes first, then the first n - dnp.Count upp values.
            // The last mdn upp values follow, reversed twice to keep their order. upp itself is
            // left reversed in place. Example: n 2, mdn 1, dnp [10] and upp [30, 40] give [10, 30,
            // 40].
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
            // When upp is short, the first n dnp values come first, then the last mdn - upp.Count
            // dnp values in their original order, then all of upp. dnp is left reversed in place.
            // Given ComputeLevels' count check, this branch and the one above are not both
            // entered.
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

        /// <summary>
        /// Maps pluginData.j_slopesCB2 to a vertical offset: 0 gives minus half the height, 1 gives
        /// zero and 2 gives plus half. Any other value also returns 0. Example: height 200 with
        /// option 2 returns 100.
        /// </summary>
        private double GetSlopeOffset(double height)
        {
            double offset = 0;
            switch (pluginData.j_slopesCB2)
            {
                case 0:
                    {
                        offset = -1 * (height / 2);
                        break;
                    }
                case 1:
                    {
                        offset = 0;
                        break;
                    }
                case 2:
                    {
                        offset = (height / 2);
                        break;
                    }
            }
            return offset;
        }

        // Check if all elements have the same value
        private bool AllValuesEqual(List<double> values, double value)
        {
            // The comparison is exact, so values differing only by rounding count as unequal; an
            // empty list returns true.
            for (int h = 0; h < values.Count; h++)
            {
                if (values[h] != value)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sorts each pipe's cuttedPipes in place with BeamStartXComparer, then reverses the list
        /// for pipes whose reverse flag is set.
        /// </summary>
        private void SortPipeCuts(ref List<Pipes> pipes)
        {
            for (int i = 0; i < pipes.Count; i++)
            {
                Pipes pipe = pipes[i];
                ArrayList pieces = pipe.cuttedPipes;
                IComparer comparer = new BeamStartXComparer();
                pieces.Sort(comparer);
                if (pipe.reverse)
                {
                    pieces.Reverse();
                }
            }
        }

        /// <summary>
        /// Reorders each pipe's cut pieces into a chain that begins near the pipe's run start moved
        /// onto the given level, then follows linked pieces. The plane label is drawn once, before
        /// the loop.
        /// </summary>
        private void ProjectPipesToLevel(ref List<Pipes> partPipes, double level)
        {
            UI.DrawPlane(StringResourceLoader.GetString(889));
            ArrayList chain = new ArrayList();
            for (int i = 0; i < partPipes.Count; i++)
            {
                Pipes pipe = partPipes[i];

                // Main
                Beam originalPipe = pipe.pipe as Beam;
                // The pipe's run start is projected onto the level. The cut piece whose
                // start lies closest to this point begins the chain.
                Point pointMain = new Point();
                // piece is the first cut piece (the loop reads only index 0 and stops), and its
                // oriented start seeds minDist. The next loop lowers minDist to the smallest
                // distance from pointMain to any piece's oriented start, using EndPoint for
                // reversed pipes.
                double minDist = 1;
                Beam piece = new Beam();
                for (int j = 0; j < pipe.cuttedPipes.Count; j++)
                {
                    piece = pipe.cuttedPipes[0] as Beam;
                    break;
                }
                // For a reversed pipe, the original pipe's EndPoint is the run start. Only Z is
                // replaced by level, so X and Y stay those of the pipe end.
                if (pipe.reverse)
                {
                    pointMain = new Point(originalPipe.EndPoint);
                    pointMain.Z = level;
                    minDist = Distance.PointToPoint(pointMain, piece.EndPoint);
                }
                else
                {
                    pointMain = new Point(originalPipe.StartPoint);
                    pointMain.Z = level;
                    minDist = Distance.PointToPoint(pointMain, piece.StartPoint);
                }
                for (int j = 0; j < pipe.cuttedPipes.Count; j++)
                {
                    piece = pipe.cuttedPipes[j] as Beam;
                    if (pipe.reverse)
                    {
                        if (minDist > Distance.PointToPoint(pointMain, piece.EndPoint))
                        {
                            minDist = Distance.PointToPoint(pointMain, piece.EndPoint);
                        }
                    }
                    else if (minDist > Distance.PointToPoint(pointMain, piece.StartPoint))
                    {
                        minDist = Distance.PointToPoint(pointMain, piece.StartPoint);
                    }
                }
                for (int k = 0; k < pipe.cuttedPipes.Count; k++)
                {
                    Beam cut = pipe.cuttedPipes[k] as Beam;
                    Point startP = new Point();
                    Point endP = new Point();

                    if (pipe.reverse)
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
                    // cleared and refilled from chain.
                    if (Distance.PointToPoint(pointMain, startP) < minDist + 1)
                    {
                        chain.Add(cut);
                        // The chosen piece is removed before CollectNearbyBeams runs, so it cannot
                        // be linked again. The loop breaks right after, so the removal does not
                        // disturb its indexing.
                        pipe.cuttedPipes.Remove(cut);
                        CollectNearbyBeams(ref chain, ref endP, ref pipe.cuttedPipes, pipe.reverse);
                        break;
                    }
                }
                pipe.cuttedPipes.Clear();
                pipe.cuttedPipes.AddRange(chain);

                // chain is reused for every pipe, so it is emptied after its pieces are copied
                // back.
                chain.Clear();
            }
        }

        /// <summary>
        /// Scans pieces in list order and appends to chain the first one whose oriented start lies
        /// within 300 of chainEnd. It removes that piece from pieces, then recurses from the
        /// piece's oriented end. Other pieces within that distance wait for later passes.
        /// </summary>
        private void CollectNearbyBeams(ref ArrayList chain, ref Point chainEnd, ref ArrayList pieces, bool reverse)
        {
            Point pieceStart = new Point();
            Point pieceEnd = new Point();
            bool linked = false;
            for (int i = 0; i < pieces.Count; i++)
            {
                Beam piece = pieces[i] as Beam;
                if (reverse)
                {
                    pieceStart = piece.EndPoint;
                    pieceEnd = piece.StartPoint;
                }
                else
                {
                    pieceStart = piece.StartPoint;
                    pieceEnd = piece.EndPoint;
                }
                if (Distance.PointToPoint(chainEnd, pieceStart) < 300)
                {
                    chain.Add(piece);
                    pieces.Remove(piece);
                    linked = true;
                    break;
                }
            }
            // The recursion ends once every piece has been removed from pieces, or when a pass links
            // no piece. Its depth can grow with the number of pieces.
            if (pieces.Count == 0 || !linked)
                return;
            CollectNearbyBeams(ref chain, ref pieceEnd, ref pieces, reverse);
        }

        /// <summary>
        /// Draws text at point in red (RGB 1, 0, 0) through a new GraphicsDrawer.
        /// </summary>
        private void DrawLabel(Point point, string text)
        {
            GraphicsDrawer drawer = new GraphicsDrawer();
            Color red = new Color(1.0, 0, 0);
            drawer.DrawText(point, text, red);
        }

        /// <summary>
        /// Sends every Pipes.Intersection in each pipe's cutOutBox to ProcessIntersection, one pipe
        /// after another.
        /// </summary>
        private void ProcessCutOutBoxes(ref List<Pipes> pipes, double v1, List<Point> partBorderPoints, List<Point> partBorderPointsUp, List<Point> partBorderPointsDown, List<Point> partBorderPointsBeams)
        {
            for (int i = 0; i < pipes.Count; i++)
            {
                Pipes pipe = pipes[i];

                for (int j = 0; j < pipe.cutOutBox.Count; j++)
                {
                    Pipes.Intersection intersection = pipe.cutOutBox[j] as Pipes.Intersection;
                    ProcessIntersection(ref intersection, v1, partBorderPoints, partBorderPointsUp, partBorderPointsDown, partBorderPointsBeams);
                }
            }
        }

        /// <summary>
        /// Handles each collision point of one slab intersection. collision and slabsExits are read
        /// by the same index, so slabsExits needs at least as many entries. A point is skipped when
        /// the plugin value for its exit kind is zero: v1 for start, v1End, v1In or v1Out.
        /// </summary>
        private void ProcessIntersection(ref Pipes.Intersection intersection, double v1, List<Point> partBorderPoints, List<Point> partBorderPointsUp, List<Point> partBorderPointsDown, List<Point> partBorderPointsBeams)
        {
            Part slab = intersection.slab;
            CoordinateSystem tr = slab.GetCoordinateSystem();
            for (int i = 0; i < intersection.collision.Count; i++)
            {
                Point firstPointUP = intersection.collision[i] as Point;
                pipeSlabExit exit = intersection.slabsExits[i];
                bool isActive = true;
                double startValue = pluginData.v1;
                double endValue = pluginData.v1End;
                double insideValue = pluginData.v1In;
                double outsideValue = pluginData.v1Out;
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

                // Each section is drawn between setPlane.Begin and setPlane.End, with the plane
                // placed at the collision point and axes along global X and Y. Begin and End stay
                // paired for every point processed.
                setPlane.Begin(firstPointUP, new Vector(1000, 0, 0), new Vector(0, 1000, 0));
                DrawSlabSection(firstPointUP, slab, ref intersection.cuttedPipe, tr.AxisX, tr.AxisY, v1, intersection.partBorderPoints, exit);
                setPlane.End();
            }
        }

        /// <summary>
        /// Finds the first edge of the border polygon firstList whose vertical face the
        /// pipe-direction segment meets. That edge, with its end points swapped, and the hit point
        /// go to CutPipeThroughSlab. If no face is met, nothing is cut.
        /// </summary>
        private void DrawSlabSection(Point crossingPoint, Part slab, ref Beam pipe, Vector firstVector, Vector secondVector, double setV, ArrayList firstList, pipeSlabExit exit)
        {
            // Select reads slab and pipe from the model, so the solid and the pipe end points used
            // below reflect the model.
            slab.Select();
            pipe.Select();
            Solid solid1 = slab.GetSolid();

            // The test segment runs 3 units each way along the pipe direction, from the vector's
            // tip to its negation. It is 6 units long and centred on the origin of the current
            // coordinate system.
            Vector t_v = new Vector(pipe.EndPoint - pipe.StartPoint);

            t_v.Normalize(3);
            Point t_point_1 = new Point(t_v.X, t_v.Y, t_v.Z);
            Point t_point_2 = new Point(-t_v.X, -t_v.Y, -t_v.Z);
            LineSegment ls = new LineSegment(t_point_1, t_point_2);
            int numberOFPoints = firstList.Count;
            for (int i = 0; i < numberOFPoints; i++)
            {
                // Edges run from point i to point i + 1, and the modulo wraps the last point back
                // to the first to close the polygon. Each face is the vertical plane through the
                // edge, spanned by the edge at the solid's lowest Z and by the rise from lowest to
                // highest Z at linePoints2.
                Point linePoints1 = firstList[i % numberOFPoints] as Point;
                Point linePoints2 = firstList[(i + 1) % numberOFPoints] as Point;
                Point tPish1 = new Point(linePoints2.X, linePoints2.Y, solid1.MinimumPoint.Z);
                Point tPish2 = new Point(linePoints2.X, linePoints2.Y, solid1.MinimumPoint.Z);
                Point tPish3 = new Point(linePoints1.X, linePoints1.Y, solid1.MinimumPoint.Z);
                Point tPish4 = new Point(linePoints2.X, linePoints2.Y, solid1.MaximumPoint.Z);

                Vector v1 = new Vector(tPish3 - tPish2);
                Vector v2 = new Vector(tPish4 - tPish2);
                GeometricPlane fl = new GeometricPlane(tPish1, v1, v2);
                Point t_p_intersection = Intersection.LineSegmentToPlane(ls, fl);
                if (t_p_intersection != null)
                {
                    // The first face hit ends the loop, so at most one edge is cut per call.
                    CutPipeThroughSlab(ref pipe, ref slab, linePoints2, linePoints1, crossingPoint, t_p_intersection, setV, exit);
                    break;
                }
            }
        }
    }
}
