/*
 * Cuts rectangular openings into slab parts where pipe beams pass through them, and lists the
 * model parts and pipe–slab crossing points that this work uses. CutPipeThroughSlab sets up a work
 * plane from the pipe and the slab points, runs ApplyExitCut inside it, then ends the plane.
 * ApplyExitCut chooses the box sizes for the exit kind, cuts the part with a temporary box beam
 * and may move the pipe end nearest AS. CutAllPipes feeds each pipe and its slab list to
 * CollectPipeSlabIntersections, which uses ExtendSegment, RemoveDuplicatePoints and
 * MergeEndpointPoints to gather crossing points into Pipes.Intersection records.
 * CollectUncutObjects and RemoveDuplicateParts build and thin the lists of candidate beams and
 * plates.
 */
namespace CS_Tubes_in_floor_slabs_Net_m063
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Text;
    using System.Windows.Forms;
    using Tekla.Structures.Model;
    using Tekla.Structures.Geometry3d;
    using Tekla.Structures.Model.UI;
    using Tekla.Structures.Plugins;
    using cs_net_lib;

    public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase  // I'm overriding PluginBase class here
    {
        /* Cut part "C" with pipe "A" in a plane through "AS"
         * 
         *  A - pipe
         *  C - part to cut
         *  D - begin point
         *  M - end point
         *  T - thickness
         *  E - exit
         *  
         */
        void CutPipeThroughSlab(ref Beam A, ref Part C, Point D, Point M, Point O, Point AS, double T, pipeSlabExit E)
        {
            // The first in-plane axis runs from the begin point D to the end point M.
            Vector v1 = new Vector(M - D);

            Point tE2 = new Point();
            A.Select();
            // The pipe end farther from AS, dropped to D's height, gives the second in-plane axis.
            // When both distances are equal, neither branch runs and tE2 keeps its
            // default-constructed value.
            double d1E = Distance.PointToPoint(A.EndPoint, AS);
            double d1S = Distance.PointToPoint(A.StartPoint, AS);

            if (d1E > d1S)
            {
                tE2 = new Point() { X = A.EndPoint.X, Y = A.EndPoint.Y, Z = D.Z };
            }
            else if (Distance.PointToPoint(A.EndPoint, AS) < Distance.PointToPoint(A.StartPoint, AS))
            {
                tE2 = new Point() { X = A.StartPoint.X, Y = A.StartPoint.Y, Z = D.Z };
            }
            Vector v2 = new Vector(tE2 - D);
            // Plane 
            setPlane.Begin(AS, v1, v2);
            // Cut the part with the pipe
            ApplyExitCut(ref C, ref A, AS, E);
            // Closes the plane that setPlane.Begin opened, so ApplyExitCut is the only work done
            // inside it.
            setPlane.End();
        }

        void ApplyExitCut(ref Part X, ref Beam PB, Point AS, pipeSlabExit E)
        {
            // The defaults are the same fields as the start case, so an exit kind matched by no
            // branch below is cut with the start sizes.
            double val1 = pluginData.v1;

            double val2 = pluginData.v2;

            double val3 = pluginData.d_min;

            double val4 = pluginData.d_ext;

            double val5 = pluginData.wl;

            double val6 = pluginData.wr;

            double val7 = pluginData.h1;

            if (E == pipeSlabExit.start)
            { //wyjscie posrednie
                val1 = pluginData.v1;

                val2 = pluginData.v2;

                val3 = pluginData.d_min;

                val4 = pluginData.d_ext;

                val5 = pluginData.wl;

                val6 = pluginData.wr;

                val7 = pluginData.h1;
            }
            else if (E == pipeSlabExit.inside)
            {
                // Each exit kind has its own set of seven sizes, read in the same order: the two
                // depth settings, the minimum depth, the extension, the left and right widths, and
                // the height.
                val1 = pluginData.v1In;

                val2 = pluginData.v2In;

                val3 = pluginData.d_minIn;

                val4 = pluginData.d_extIn;

                val5 = pluginData.wlIn;

                val6 = pluginData.wrIn;

                val7 = pluginData.h1In;
            }
            else if (E == pipeSlabExit.outside)
            {
                val1 = pluginData.v1Out;

                val2 = pluginData.v2Out;

                val3 = pluginData.d_minOut;

                val4 = pluginData.d_extOut;

                val5 = pluginData.wlOut;

                val6 = pluginData.wrOut;

                val7 = pluginData.h1Out;
            }
            else if (E == pipeSlabExit.end)
            {
                val1 = pluginData.v1End;

                val2 = pluginData.v2End;

                val3 = pluginData.d_minEnd;

                val4 = pluginData.d_extEnd;

                val5 = pluginData.wlEnd;

                val6 = pluginData.wrEnd;

                val7 = pluginData.h1End;
            }


            // Both parts are selected again so their points and solids reflect the model before
            // any geometry is read. CutPipeThroughSlab calls this method between setPlane.Begin
            // and setPlane.End.
            X.Select();
            PB.Select();

            // The plane is spanned by the X and Z directions, so it is the plane Y = AS.Y + val7.
            // The pipe is tested where it meets that plane.
            GeometricPlane FXK = new GeometricPlane(new Point(AS.X, AS.Y + val7, AS.Z), new Vector(1000, 0, 0), new Vector(0, 0, 1000));

            Point P1 = Intersection.LineSegmentToPlane(new LineSegment(PB.StartPoint, PB.EndPoint), FXK);
            // The pipe segment does not reach the plane, so the infinite line through the pipe is
            // used instead. If even that misses, nothing is cut.
            if (P1 == null)
            {
                Tekla.Structures.Model.Solid SOL = X.GetSolid();

                P1 = Intersection.LineToPlane(new Line(PB.StartPoint, PB.EndPoint), FXK);
                if (P1 != null)
                {
                    // The box corners lie val5 to the left and val6 to the right of the crossing
                    // in X. Their Y is taken from the slab's minimum Y, with val7 added to the
                    // left corner only.
                    Point P1Rp = new Point(P1.X - val5, SOL.MinimumPoint.Y + val7, P1.Z);
                    Point P1Rn3 = new Point(P1.X + val6, SOL.MinimumPoint.Y, AS.Z);
                    Point tE1 = new Point();
                    Point tE2 = new Point();
                    Solid SOL3 = PB.GetSolid();
                    CoordinateSystem PB_Cs = PB.GetCoordinateSystem();
                    //Origin
                    Vector v3 = new Vector(PB.EndPoint - PB.StartPoint);
                    // The up vector (0,0,10) crossed with the pipe direction gives a horizontal
                    // axis normal to the pipe, so the plane begun here follows the pipe.
                    Point orgin2 = new Point(PB_Cs.Origin.X, PB_Cs.Origin.Y, PB_Cs.Origin.Z + 10);
                    Vector v4 = (new Vector(orgin2 - PB_Cs.Origin)).Cross(v3);
                    // Make Plane
                    setPlane.Begin(PB_Cs.Origin, v3, v4);
                    PB.Select();
                    SOL3 = PB.GetSolid();

                    // The pipe's start and end in XY, at the lowest Z of its solid in that plane.
                    // They are passed to setPlane.AddPoints before the plane ends.
                    tE1 = new Point(PB.StartPoint.X, PB.StartPoint.Y, SOL3.MinimumPoint.Z);
                    tE2 = new Point(PB.EndPoint.X, PB.EndPoint.Y, SOL3.MinimumPoint.Z);

                    // Add points to the plane
                    setPlane.AddPoints(tE1);
                    setPlane.AddPoints(tE2);
                    setPlane.End();
                    PB.Select();
                    Point tmpPoint1 = new Point(tE1.X + 100, tE1.Y, tE1.Z);
                    // The plane holds the pipe-bottom line and the X direction. Z_point is where a
                    // vertical line at X=0, Y=0 crosses it, and that line spans the pipe solid's
                    // height plus 1 at each end.
                    GeometricPlane FXK2 = new GeometricPlane(tE1, new Vector(tE2 - tE1), new Vector(tmpPoint1 - tE1));

                    Solid tmppPB_A = PB.GetSolid();
                    Line line01 = new Line(new Point(0, 0, tmppPB_A.MaximumPoint.Z + 1), new Point(0, 0, tmppPB_A.MinimumPoint.Z - 1));
                    // calculate the intersection point with the line
                    double Z_point = Intersection.LineToPlane(line01, FXK2).Z;
                    Point P2Rp = new Point();
                    Point Inter11 = new Point((P1Rp.X + P1Rn3.X) / 2, (P1Rp.Y + P1Rn3.Y) / 2, SOL.MaximumPoint.Z);

                    // Depth precedence: val1 down from the slab top, else val2 up from the slab
                    // bottom, else val3 below Z_point. If all three equal Constants.DEF, P2Rp
                    // keeps its default-constructed value.
                    if (val1 != Constants.DEF)
                    {
                        P2Rp = new Point((P1Rp.X + P1Rn3.X) / 2, (P1Rp.Y + P1Rn3.Y) / 2, SOL.MaximumPoint.Z - val1);
                    }
                    else if (val1 == Constants.DEF && val2 != Constants.DEF)
                    {
                        P2Rp = new Point((P1Rp.X + P1Rn3.X) / 2, (P1Rp.Y + P1Rn3.Y) / 2, SOL.MinimumPoint.Z + val2);
                    }
                    else if (val1 == Constants.DEF && val2 == Constants.DEF && val3 != Constants.DEF)
                    {
                        P2Rp = new Point((P1Rp.X + P1Rn3.X) / 2, (P1Rp.Y + P1Rn3.Y) / 2, Z_point - val3);
                    }
                    // The temporary box runs down from the slab top at the midpoint between the
                    // two corners to the chosen depth. MIDDLE plane and depth centre the profile
                    // on that axis.
                    Beam cutBeam = new Beam(Inter11, P2Rp);
                    double boxWidth = (Math.Abs(val6) + Math.Abs(val5));
                    // Width and height are cast to int, so fractions are dropped. For example,
                    // wl=-100 and wr=150.7 give a width of 250, and h1=80.9 gives 80, with
                    // resource string 955 between them.
                    cutBeam.Profile.ProfileString = (int)boxWidth + StringResourceLoader.GetString(955) + (int)val7;
                    cutBeam.Position.Plane = Position.PlaneEnum.MIDDLE;
                    cutBeam.Position.Depth = Position.DepthEnum.MIDDLE;
                    cs_net_lib.Model.PartCut(X, cutBeam);
                    // This fallback path returns before the val4 extension step, so it never moves
                    // the pipe end.
                    return;
                }
                else
                {
                    return;
                }



            }

            // The crossing lies on the pipe segment itself. The box is built the same way as in
            // the fallback branch, with the corners renamed.
            Tekla.Structures.Model.Solid SOL2 = X.GetSolid();

            Point P1R2 = new Point(P1.X + val6, SOL2.MinimumPoint.Y, AS.Z);
            Point P1Rn2 = new Point(P1.X - val5, SOL2.MinimumPoint.Y + val7, P1.Z);

            Point tE11 = new Point();
            Point tE21 = new Point();
            Solid SOL31 = PB.GetSolid();
            CoordinateSystem PB_Cs1 = PB.GetCoordinateSystem();
            //Origin
            Vector v31 = new Vector(PB.EndPoint - PB.StartPoint);
            Point orgin1 = new Point(PB_Cs1.Origin.X, PB_Cs1.Origin.Y, PB_Cs1.Origin.Z + 10);
            Vector v41 = (new Vector(orgin1 - PB_Cs1.Origin)).Cross(v31);
            // Make Plane
            setPlane.Begin(PB_Cs1.Origin, v31, v41);
            PB.Select();
            SOL31 = PB.GetSolid();

            tE11 = new Point(PB.StartPoint.X, PB.StartPoint.Y, SOL31.MinimumPoint.Z);
            tE21 = new Point(PB.EndPoint.X, PB.EndPoint.Y, SOL31.MinimumPoint.Z);

            // Add points to the plane
            setPlane.AddPoints(tE11);
            setPlane.AddPoints(tE21);
            setPlane.End();
            PB.Select();
            Point tmpPoint = new Point(tE11.X + 100, tE11.Y, tE11.Z);
            GeometricPlane FXK21 = new GeometricPlane(tE11, new Vector(tE21 - tE11), new Vector(tmpPoint - tE11));

            Solid tmppPB_A1 = PB.GetSolid();
            Line line0 = new Line(new Point(0, 0, tmppPB_A1.MaximumPoint.Z + 1), new Point(0, 0, tmppPB_A1.MinimumPoint.Z - 1));
            // calculate the intersection point with the line
            double Z_point1 = Intersection.LineToPlane(line0, FXK21).Z;
            Point P2R01 = new Point();
            Point Inter2 = new Point((P1Rn2.X + P1R2.X) / 2, (P1Rn2.Y + P1R2.Y) / 2, SOL2.MaximumPoint.Z);
            if (val1 != Constants.DEF)
            {
                P2R01 = new Point((P1Rn2.X + P1R2.X) / 2, (P1Rn2.Y + P1R2.Y) / 2, SOL2.MaximumPoint.Z - val1);
            }
            else if (val1 == Constants.DEF && val2 != Constants.DEF)
            {
                P2R01 = new Point((P1Rn2.X + P1R2.X) / 2, (P1Rn2.Y + P1R2.Y) / 2, SOL2.MinimumPoint.Z + val2);
            }
            else if (val1 == Constants.DEF && val2 == Constants.DEF && val3 != Constants.DEF)
            {
                P2R01 = new Point((P1Rn2.X + P1R2.X) / 2, (P1Rn2.Y + P1R2.Y) / 2, Z_point1 - val3);
            }
            // The temporary beam cutBeam1 cuts X
            Beam cutBeam1 = new Beam(Inter2, P2R01);
            double boxWidth1 = Math.Abs(val6) + Math.Abs(val5);
            cutBeam1.Profile.ProfileString = (int)boxWidth1 + StringResourceLoader.GetString(955) + (int)val7;
            cutBeam1.Position.Plane = Position.PlaneEnum.MIDDLE;
            cutBeam1.Position.Depth = Position.DepthEnum.MIDDLE;
            cs_net_lib.Model.PartCut(X, cutBeam1);

            // If an extension is set, the pipe's line is cut by the plane val4 below the crossing
            // in Y. That point becomes the pipe end nearer AS.
            if (val4 != Constants.DEF)
            {
                GeometricPlane FXK1 = new GeometricPlane(new Point(P1.X, P1.Y - val4, P1.Z), new Vector(1000, 0, 0), new Vector(0, 0, 1000));
                Point P2R1 = Intersection.LineToPlane(new Line(PB.StartPoint, PB.EndPoint), FXK1);
                if (P2R1 != null)
                {
                    // When the end point is farther from AS, the start point is the nearer one, so
                    // it is moved. When the distances are equal, neither end changes.
                    if (Distance.PointToPoint(PB.EndPoint, AS) > Distance.PointToPoint(PB.StartPoint, AS))
                    {
                        PB.StartPoint = P2R1;
                        PB.Modify();
                        return;
                    }
                    else if (Distance.PointToPoint(PB.EndPoint, AS) < Distance.PointToPoint(PB.StartPoint, AS))
                    {
                        PB.EndPoint = P2R1;
                        PB.Modify();
                    }
                }

            }
        }

        /// <summary>
        /// For each pipe group and each of its cut pipes, a new Intersection record is filled
        /// against the group's slabs. Records are added to item.cutOutBox, because the local
        /// variable refers to that same ArrayList.
        /// </summary>
        void CutAllPipes(ref List<Pipes> pipesList)
        {

            for (int i = 0; i < pipesList.Count; i++)
            {
                Pipes item = pipesList[i];
                for (int k = 0; k < item.cuttedPipes.Count; k++)
                {
                    Beam cuttedPipe = item.cuttedPipes[k] as Beam;
                    Pipes.Intersection intersection = new Pipes.Intersection();
                    ArrayList slabs = item.slabs;
                    ArrayList cutOutBoxes = item.cutOutBox;
                    CollectPipeSlabIntersections(cuttedPipe, slabs, ref cutOutBoxes, ref intersection);
                    // For groups marked reverse, the collected crossing points are put in the
                    // opposite order.
                    if (item.reverse)
                    {
                        intersection.collision.Reverse();
                    }
                }
            }
        }

        /// <summary>
        /// For each part in slabs, this adds the pipe's intersection points with that part to
        /// intersection.collision. intersection is then added to cutOutBoxes once for every part
        /// that meets the pipe.
        /// </summary>
        void CollectPipeSlabIntersections(Beam pipe, ArrayList slabs, ref ArrayList cutOutBoxes, ref Pipes.Intersection intersection)
        {
            pipe.Select();
            // Copies are taken so that extending the segment does not change the pipe's own
            // points. v22 is half the pipe vector, used for the midpoint P1 below.
            Point PBp = new Point(pipe.StartPoint.X, pipe.StartPoint.Y, pipe.StartPoint.Z);
            Point PBp1 = new Point(pipe.EndPoint.X, pipe.EndPoint.Y, pipe.EndPoint.Z);
            Vector v22 = new Vector(PBp1 - PBp);
            double dist = Distance.PointToPoint(PBp1, PBp);
            v22.Normalize((dist / 2));

            // increase the pipe length by 5 at both ends
            double IncLen = 5;
            // The 5-unit margin at each end lets crossings exactly at the pipe ends still be
            // found.
            ExtendSegment(ref PBp, ref PBp1, IncLen);

            for (int i = 0; i < slabs.Count; i++)
            {
                Part slab = slabs[i] as Part;
                slab.Select();
                Solid SlabSol1 = slab.GetSolid();
                ArrayList BVPa1 = new ArrayList();
                ArrayList BVPa2 = new ArrayList();
                ArrayList BVPa3 = new ArrayList();
                Point P1 = new Point(pipe.StartPoint.X + v22.X, pipe.StartPoint.Y + v22.Y, pipe.StartPoint.Z + v22.Z);
                // The diagonal of the slab's bounding box is long enough that the extended line
                // crosses the whole slab, wherever the pipe ends.
                double mp1 = Distance.PointToPoint(SlabSol1.MinimumPoint, SlabSol1.MaximumPoint);
                Point PBpLinePontN = new Point(PBp);
                Point PBp1LinPointN = new Point(PBp1);
                ExtendSegment(ref PBpLinePontN, ref PBp1LinPointN, mp1);

                // BVPa1 holds the crossings of the pipe itself, BVPa2 those of its long extension,
                // and BVPa3 those of a vertical line through the pipe midpoint spanning the slab's
                // height plus 10.
                BVPa1 = SlabSol1.Intersect(PBp, PBp1);
                BVPa2 = SlabSol1.Intersect(PBpLinePontN, PBp1LinPointN);
                BVPa3 = SlabSol1.Intersect(new Point(P1.X, P1.Y, SlabSol1.MaximumPoint.Z + 10), new Point(P1.X, P1.Y, SlabSol1.MinimumPoint.Z - 10));

                // Only when both the pipe and its extension meet the slab are the points
                // de-duplicated and ordered, and the extended points merged in.
                if (BVPa1.Count != 0 && BVPa2.Count != 0)
                {
                    RemoveDuplicatePoints(ref BVPa1);
                    RemoveDuplicatePoints(ref BVPa2);
                    bool emp = false;
                    // HasMismatchedX requires a non-empty list, and BVPa1 is non-empty here.
                    HasMismatchedX(BVPa1, ref emp);
                    FarthestPointFirstComparer distanceComparer = new FarthestPointFirstComparer();
                    distanceComparer.startPoint = PBp;
                    BVPa1.Sort(distanceComparer);
                    distanceComparer.startPoint = PBpLinePontN;
                    BVPa2.Sort(distanceComparer);
                    // Each list is sorted by distance from its own start point, then reversed.
                    BVPa1.Reverse();
                    BVPa2.Reverse();
                    MergeEndpointPoints(ref BVPa1, BVPa2);
                }

                // A slab is skipped unless the pipe meets it and the slab also lies above or below
                // the pipe's midpoint.
                if (BVPa1.Count == 0 || BVPa3.Count == 0)
                {
                    continue;
                }

                foreach (Point collisionPoint in BVPa1)
                {
                    // Points already in the record are not added again, so a point shared by two
                    // slabs appears once.
                    if (!intersection.collision.Contains(collisionPoint)) { intersection.collision.Add(collisionPoint); }
                }

                intersection.cuttedPipe = pipe;
                intersection.slab = slab;
                cutOutBoxes.Add(intersection);
            }
        }

        /// <summary>
        /// Sets the flag when any point's X differs from the first point's X, using Compare.NE. It
        /// never sets the flag back to false and needs at least one point.
        /// </summary>
        void HasMismatchedX(ArrayList points, ref bool mismatched)
        {
            Point firstPoint = points[0] as Point;
            for (int m = 0; m < points.Count; m++)
            {
                Point currentPoint = points[m] as Point;
                if (Compare.NE(firstPoint.X, currentPoint.X))
                {
                    mismatched = true;
                }
            }
        }

        /// <summary>
        /// Lengthens the segment by valToIncrese at each end and keeps its direction. For example,
        /// (0,0,0)–(100,0,0) with 5: both vectors get length 105, so the new start is 100−105 = −5
        /// and the new end is 0+105 = 105.
        /// </summary>
        void ExtendSegment(ref Point startPoint, ref Point endPoint, double valToIncrese)
        {
            // The original start is kept because startPoint is replaced before the new end is
            // computed from it.
            Point originalStart = new Point(startPoint);
            Vector v1 = new Vector(endPoint - startPoint);
            Vector v2 = new Vector(startPoint - endPoint);
            double pipeLen = Distance.PointToPoint(startPoint, endPoint);

            v1.Normalize(pipeLen + valToIncrese);
            v2.Normalize(pipeLen + valToIncrese);

            startPoint = new Point(endPoint.X + v2.X, endPoint.Y + v2.Y, endPoint.Z + v2.Z);
            endPoint = new Point(originalStart.X + v1.X, originalStart.Y + v1.Y, originalStart.Z + v1.Z);
        }

        /// <summary>
        /// Add all contour plates and beams of the model that are not marked to be skipped
        /// </summary>
        /// <param name="fBuildingBeamsAndPlates">List to add the plates and beams to</param>
        void CollectUncutObjects(ref ArrayList fBuildingBeamsAndPlates)
        {
            ModelObjectEnumerator currentParts = model.GetModelObjectSelector().GetAllObjects();
            while (currentParts.MoveNext())
            {
                ModelObject currentObject = currentParts.Current;
                // Objects are recognised by comparing ToString() with resource strings 887
                // (plates) and 853 (beams).
                bool multiPlate = (currentObject.ToString() == StringResourceLoader.GetString(887));
                if (multiPlate)
                {
                    ContourPlate tmpCP = currentObject as ContourPlate;
                    int intinit = 0;
                    // The flag starts at 0, so an object is excluded only when user property 5308
                    // reads back as 1.
                    tmpCP.GetUserProperty(StringResourceLoader.GetString(5308), ref intinit);
                    if (intinit != 1) { fBuildingBeamsAndPlates.Add(tmpCP); }
                }

                // Objects whose ToString() does not match resource string 853 go to the next
                // object; the rest are handled as beams.
                if (!(currentObject.ToString() == StringResourceLoader.GetString(853)))
                    continue;
                Beam tmpB = currentObject as Beam;
                int intile = 0;
                tmpB.GetUserProperty(StringResourceLoader.GetString(5308), ref intile);
                if (intile == 1) { continue; }
                fBuildingBeamsAndPlates.Add(tmpB);
            }
        }

        /// <summary>
        /// Remove from the second list the parts whose ids are in the first list
        /// </summary>
        /// <param name="beamsToRemove">list of beams whose ids are removed</param>
        /// <param name="parts">list of parts to remove from</param>
        void RemoveDuplicateParts(ArrayList beamsToRemove, ref ArrayList parts)
        {
            // Matching is by model identifier, so a different object with the same ID is also
            // removed.
            for (int intList = 0; intList < beamsToRemove.Count; intList++)
            {
                int Id1 = (beamsToRemove[intList] as Beam).Identifier.ID;
                for (int fInt = 0; fInt < parts.Count; fInt++)
                {
                    Part currentPart_A = parts[fInt] as Part;

                    int Id2 = currentPart_A.Identifier.ID;
                    if (Id1 == Id2)
                    {
                        parts.Remove(currentPart_A);
                        // Only the first part with a matching ID is removed for each beam.
                        // Breaking out also keeps the index loop from running on a list that was
                        // just shortened.
                        break;
                    }
                }
            }
        }
    }
}
