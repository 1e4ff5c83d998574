/*
 * Splits each pipe beam into separate horizontal pieces, one for each floor slab it crosses, and
 * then trims the outer ends of the run. The run is trimmed either by cutting a profile into a slab
 * or by passing the end to the chamfer routine. CutPipesAcrossSlabs sets a horizontal work plane
 * along each pipe and takes a height from the first slab's solid. It then intersects a line at
 * that height with the slabs and inserts a beam for each span, collecting them in the pipe's
 * cuttedPipes list. CutAtStartSide and CutAtEndSide read the first or last entry of that list, so
 * they need it filled first; in profile mode they call CutSlabsWithProfile. The shared setPlane
 * object is begun and ended in pairs inside each method, and GetPipeEndPoint repeats the pipe
 * plane setup to return the last pipe's end point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tekla.Structures.Plugins;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using T3D = Tekla.Structures.Geometry3d;

namespace CS_Tubes_in_floor_slabs_Net_m063
{
    public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase
    {
        /// <summary>
        /// Walks every pipe in order, builds the pieces inside its slabs and writes the height used
        /// into cutLevel, which ends up holding the height of the last pipe processed.
        /// </summary>
        void CutPipesAcrossSlabs(ref List<Pipes> pipes, ref double cutLevel)
        {
            cs_net_lib.Input.Def(ref pluginData.resultClass, ThirdStaticText);
            // An empty result class leaves every piece with the class copied from the template
            // beam.
            string resultClass = pluginData.resultClass;
            // positionPlane picks the reference face for the height below: 0 is mid-depth, 1 is
            // the top face and 2 is the bottom face of the first slab.
            int positionPlane = pluginData.positionPlaneCB;

            cs_net_lib.Input.Def(ref pluginData.positionNumber, 0);
            double positionNumber = pluginData.positionNumber;

            for (int i = 0; i < pipes.Count; i++)
            {
                Pipes pipe = pipes[i];

                #region set work plane for pipes as cut
                T3D.CoordinateSystem tempCS;
                T3D.Point pointM1 = new T3D.Point();
                T3D.Point pointM2 = new T3D.Point();
                Beam pipeBeam = pipe.pipe;

                // The plane is built from the pipe's own coordinate system, and the pipe is
                // selected again after Begin so that its coordinates are reread against that
                // plane.
                pipeBeam.Select();
                tempCS = pipeBeam.GetCoordinateSystem();

                setPlane.Begin(tempCS.Origin, tempCS.AxisX, tempCS.AxisY);

                pipeBeam.Select();
                tempCS = pipeBeam.GetCoordinateSystem();

                pointM1 = tempCS.Origin;
                // pointM2 offsets the origin by only the X component of the local X axis, so both
                // points lie on the pipe's local X axis.
                pointM2 = new T3D.Point(tempCS.Origin.X + tempCS.AxisX.X, tempCS.Origin.Y, tempCS.Origin.Z);

                // The two points are handed to setPlane before End, and they are then used in the
                // coordinates that are current after End.
                setPlane.AddPoints(new Point[] { pointM1 });
                setPlane.AddPoints(new Point[] { pointM2 });

                setPlane.End();

                pipeBeam.Select();
                // The direction between the two points loses its Z part, which keeps the next
                // plane horizontal even for a sloped pipe.
                T3D.Vector temp1 = new T3D.Vector(pointM2 - pointM1);
                temp1.Z = 0;

                // Y is the horizontal direction turned 90 degrees, so the cross product of X and Y
                // points straight up and local Z is vertical. This plane stays open for the whole
                // slab loop and is closed after it.
                setPlane.Begin(pointM1, temp1, new T3D.Vector(-temp1.Y, temp1.X, temp1.Z));

                pipeBeam.Select();

                #endregion

                #region count on the position
                double cz = 0;

                // The template runs from pointM1 to pointM2, and both of its Z values are
                // overwritten with cz before the slabs are intersected, which makes it level.
                Beam templateBeam = new Beam(new Point(pointM1), new Point(pointM2));

                // Only the first slab sets the height, so all slabs of this pipe share one level
                // even if their depths differ.
                Part firstSlab = pipe.slabs[0] as Part;
                firstSlab.Select();
                Solid firstSolid = firstSlab.GetSolid();

                // Example with a slab from Z 0 to 200 and positionNumber 20: case 0 gives 120,
                // case 1 gives 179.74 and case 2 gives 20.26. Any other positionPlane leaves cz at
                // 0.
                switch (positionPlane)
                {
                    case 0:
                        cz = (firstSolid.MaximumPoint.Z + firstSolid.MinimumPoint.Z) / 2 + positionNumber;
                        break;
                    case 1:
                        cz = firstSolid.MaximumPoint.Z - positionNumber - 0.26;
                        break;
                    case 2:
                        cz = firstSolid.MinimumPoint.Z + positionNumber + 0.26;
                        break;
                }

                #endregion

                // templateBeam is a template that is never inserted. Its attributes are copied to
                // every piece created below.
                cs_net_lib.Model.CopyPartData(templateBeam, pipeBeam);
                
                for (int j = 0; j < pipe.slabs.Count; j++)
                {
                    // Each slab solid is intersected separately, so every slab the pipe lists gets
                    // its own piece or none.
                    Solid slabSolid = (pipe.slabs[j] as Part).GetSolid();
                    ArrayList segmentHits = new ArrayList();
                    ArrayList lineHits = new ArrayList();

                    // The bounding-box diagonal is the longest straight span in the slab's box, so
                    // it serves as the extension length for ExtendSegment.
                    double diagonal = T3D.Distance.PointToPoint(slabSolid.MinimumPoint, slabSolid.MaximumPoint);
                    
                    templateBeam.StartPoint.Z = cz;
                    templateBeam.EndPoint.Z = cz;

                    Point poStart = new Point(templateBeam.StartPoint);
                    Point poEnd = new Point(templateBeam.EndPoint);
                    
                    ExtendSegment(ref poStart, ref poEnd, diagonal);

                    // cz does not change inside this loop, so repeated writes store the same
                    // value.
                    cutLevel = cz;

                    // segmentHits holds the hits of the real pipe segment and lineHits the hits of the
                    // extended line. After merging, segmentHits keeps only those segment hits that
                    // match an end of the extended line, which are the outer faces of the slab.
                    segmentHits = slabSolid.Intersect(templateBeam.StartPoint, templateBeam.EndPoint);

                    lineHits = slabSolid.Intersect(poStart, poEnd);

                    // Merging indexes both lists, so it runs only when each has at least one hit.
                    // Otherwise segmentHits keeps its raw hits.
                    if (segmentHits.Count != 0 && lineHits.Count != 0)
                    {
                        // Hits closer than 0.01 are collapsed first, so a face shared by two
                        // triangles of the solid counts once.
                        RemoveDuplicatePoints(ref segmentHits);
                        RemoveDuplicatePoints(ref lineHits);
                        // Both lists are sorted with the same comparer and then reversed, so they
                        // share one order along X and their first and last entries are the
                        // outermost hits compared by MergeEndpointPoints.
                        IComparer comparer = new PointXDescendingComparer();
                        segmentHits.Sort(comparer);
                        lineHits.Sort(comparer);

                        segmentHits.Reverse();
                        lineHits.Reverse();

                        MergeEndpointPoints(ref segmentHits, lineHits);
                    }

                    // Two hits mean the segment crosses both outer faces. For example, a segment
                    // from X 0 to 1000 through faces at 200 and 600 gives a piece from 200 to 600.
                    if (segmentHits.Count == 2)
                    {
                        Beam piece = new Beam(segmentHits[0] as Point, segmentHits[1] as Point);
                        // Pieces of 0.26 or shorter are skipped, which is the same tolerance used
                        // to match endpoints.
                        if (T3D.Distance.PointToPoint(piece.StartPoint, piece.EndPoint) > 0.26)
                        {
                            // The piece takes the template's attributes, which came from the
                            // original pipe beam.
                            cs_net_lib.Model.CopyPartData(piece, templateBeam);

                            if (resultClass != "")
                                piece.Class = resultClass;

                            int TUBE_STATE_VALUE = 1;

                            if (pipe.cuttedPipes.Contains(piece) == false)
                                pipe.cuttedPipes.Add(piece);

                            // Middle plane and depth centre the profile on the line between the
                            // two hits.
                            piece.Position.Plane = Position.PlaneEnum.MIDDLE;
                            piece.Position.Depth = Position.DepthEnum.MIDDLE;
                            piece.Insert();

                            // The state value 1 is stored after Insert, under the property name
                            // loaded from resource 5308.
                            piece.SetUserProperty(StringResourceLoader.GetString(5308), TUBE_STATE_VALUE);                            
                        }
                    }
                    else if (segmentHits.Count == 1)
                    {
                        // With one hit, one end of the segment lies over the slab. Vertical probes
                        // 2000 below and above each end show which end that is, because a probe
                        // over the slab crosses at least two faces.
                        ArrayList startHits = new ArrayList();
                        ArrayList endHits = new ArrayList();

                        startHits = slabSolid.Intersect(new Point(templateBeam.StartPoint.X, templateBeam.StartPoint.Y, templateBeam.StartPoint.Z - 2000),
                                              new Point(templateBeam.StartPoint.X, templateBeam.StartPoint.Y, templateBeam.StartPoint.Z + 2000));

                        endHits = slabSolid.Intersect(new Point(templateBeam.EndPoint.X, templateBeam.EndPoint.Y, templateBeam.EndPoint.Z - 2000),
                                              new Point(templateBeam.EndPoint.X, templateBeam.EndPoint.Y, templateBeam.EndPoint.Z + 2000));

                        // When the start is over the slab, the piece runs from the start to the
                        // single face hit. For example, a start at X 0 inside a slab spanning -100
                        // to 400 gives a piece from 0 to 400.
                        if (startHits.Count >= 2)
                        {
                            Beam piece = new Beam(templateBeam.StartPoint, segmentHits[0] as Point);
                            if (T3D.Distance.PointToPoint(piece.StartPoint, piece.EndPoint) > 0.26)
                            {
                                cs_net_lib.Model.CopyPartData(piece, templateBeam);

                                if (resultClass != "")
                                    piece.Class = resultClass;

                                int TUBE_STATE_VALUE = 1;

                                if (pipe.cuttedPipes.Contains(piece) == false)
                                    pipe.cuttedPipes.Add(piece);

                                piece.Position.Plane = Position.PlaneEnum.MIDDLE;
                                piece.Position.Depth = Position.DepthEnum.MIDDLE;
                                piece.Insert();

                                piece.SetUserProperty(StringResourceLoader.GetString(5308), TUBE_STATE_VALUE);
                            }
                        }

                        // This check is independent of the start check, so both pieces are made if
                        // both probes hit.
                        if (endHits.Count >= 2)
                        {
                            Beam piece = new Beam(segmentHits[0] as Point, templateBeam.EndPoint);
                            if (T3D.Distance.PointToPoint(piece.StartPoint, piece.EndPoint) > 0.26)
                            {
                                cs_net_lib.Model.CopyPartData(piece, templateBeam);

                                if (resultClass != "")
                                    piece.Class = resultClass;

                                int TUBE_STATE_VALUE = 1;

                                if (pipe.cuttedPipes.Contains(piece) == false)
                                    pipe.cuttedPipes.Add(piece);

                                piece.Position.Plane = Position.PlaneEnum.MIDDLE;
                                piece.Position.Depth = Position.DepthEnum.MIDDLE;
                                piece.Insert();

                                piece.SetUserProperty(StringResourceLoader.GetString(5308), TUBE_STATE_VALUE);
                            }
                        }
                    }
                    else if (segmentHits.Count == 0)
                    {
                        // With no hit left, the segment either lies wholly over the slab or misses
                        // it, and the same vertical probes decide which.
                        ArrayList startHits = new ArrayList();
                        ArrayList endHits = new ArrayList();

                        startHits = slabSolid.Intersect(new Point(templateBeam.StartPoint.X, templateBeam.StartPoint.Y, templateBeam.StartPoint.Z - 2000),
                                              new Point(templateBeam.StartPoint.X, templateBeam.StartPoint.Y, templateBeam.StartPoint.Z + 2000));

                        endHits = slabSolid.Intersect(new Point(templateBeam.EndPoint.X, templateBeam.EndPoint.Y, templateBeam.EndPoint.Z - 2000),
                                              new Point(templateBeam.EndPoint.X, templateBeam.EndPoint.Y, templateBeam.EndPoint.Z + 2000));


                        // Only when both ends are over the slab does the whole template segment
                        // become one piece.
                        if (startHits.Count >= 2 && endHits.Count >= 2)
                        {
                            Beam piece = new Beam(templateBeam.StartPoint, templateBeam.EndPoint);
                            if (T3D.Distance.PointToPoint(piece.StartPoint, piece.EndPoint) > 0.26)
                            {
                                cs_net_lib.Model.CopyPartData(piece, templateBeam);

                                if (resultClass != "")
                                    piece.Class = resultClass;

                                int TUBE_STATE_VALUE = 1;

                                if (pipe.cuttedPipes.Contains(piece) == false)
                                    pipe.cuttedPipes.Add(piece);

                                piece.Position.Plane = Position.PlaneEnum.MIDDLE;
                                piece.Position.Depth = Position.DepthEnum.MIDDLE;
                                piece.Insert();

                                piece.SetUserProperty(StringResourceLoader.GetString(5308), TUBE_STATE_VALUE);
                            }
                        }

                    }

                }

                // Closes the horizontal plane opened for this pipe before the next pipe sets its
                // own.
                setPlane.End();
            }
        }

        /// <summary>
        /// Keeps at most two entries of point1: its first and last entries, each kept only when it
        /// lies within 0.26 of the first or last entry of point2. Both lists must hold at least one
        /// point, because index 0 is read without a check. Example: segment hits at X 100 and 300
        /// with line hits at 100 and 300 keep both, while a lone segment hit at 100 against line
        /// hits 100 and 300 keeps just 100.
        /// </summary>
        void MergeEndpointPoints(ref ArrayList point1, ArrayList point2)
        {
            ArrayList newPoint = new ArrayList();

            if (Distance.PointToPoint((point1[0] as Point), (point2[0] as Point)) < 0.26)
            {
                newPoint.Add(point1[0]);
            }
            else if (Distance.PointToPoint((point1[0] as Point), (point2[point2.Count - 1] as Point)) < 0.26)
            {
                newPoint.Add(point1[0]);
            }

            if (Distance.PointToPoint((point1[point1.Count -1] as Point), (point2[0] as Point)) < 0.26)
            {
                // When point1 has one entry, its first and last index name the same object, and
                // this check stops it from being added twice.
                if (newPoint.Contains(point1[point1.Count - 1]) == false)
                    newPoint.Add(point1[point1.Count - 1]);
            }
            else if (Distance.PointToPoint((point1[point1.Count - 1] as Point), (point2[point2.Count - 1] as Point)) < 0.26)
            {
                if (newPoint.Contains(point1[point1.Count - 1]) == false)
                    newPoint.Add(point1[point1.Count - 1]);
            }            

            // The list passed in is emptied and refilled, so the caller's list holds the result.
            point1.Clear();
            point1.AddRange(newPoint);
        }

        /// <summary>
        /// Keeps the first of any points that lie within 0.01 of an already kept point and
        /// preserves the original order. An empty list stays empty.
        /// </summary>
        void RemoveDuplicatePoints(ref ArrayList point)
        {
            ArrayList newPoint = new ArrayList();
            int end = 1;
            if (point.Count > 0)
                newPoint.Add(point[0] as Point);

            // Index 0 is tested again and matches its own copy, so it is not added twice.
            for (int i = 0; i < point.Count; i++)
            {
                Point rPoint = point[i] as Point;

                for (int j = 0; j < newPoint.Count; j++)
                {
                    Point rRPoint = newPoint[j] as Point;
                    if (Distance.PointToPoint(rPoint, rRPoint) < 0.01)
                    {
                        end = 2;
                    }
                }

                // end switches to 2 when any kept point is near, and it is reset to 1 for the next
                // point.
                if (end == 1)
                {
                    newPoint.Add(rPoint);
                }
                end = 1;
            }

            point.Clear();
            point.AddRange(newPoint);
        }

        /// <summary>
        /// Reads the last pipe the same way CutPipesAcrossSlabs does and returns one of its two
        /// axis points. pipes must not be empty, because the last index is read directly.
        /// </summary>
        void GetPipeEndPoint(ref Point point, List<Pipes> pipes)
        {
            Pipes lastPipe = pipes[pipes.Count - 1];
            Beam pipeBeam = lastPipe.pipe;

            pipeBeam.Select();
            T3D.CoordinateSystem tempCS = pipeBeam.GetCoordinateSystem();
            T3D.Point pointM1 = new T3D.Point();
            T3D.Point pointM2 = new T3D.Point();

            setPlane.Begin(tempCS.Origin, tempCS.AxisX, tempCS.AxisY);

            pipeBeam.Select();
            tempCS = pipeBeam.GetCoordinateSystem();

            pointM1 = tempCS.Origin;
            pointM2 = new T3D.Point(tempCS.Origin.X + tempCS.AxisX.X, tempCS.Origin.Y, tempCS.Origin.Z);

            setPlane.AddPoints(new Point[] { pointM1 });
            setPlane.AddPoints(new Point[] { pointM2 });

            setPlane.End();

            pipeBeam.Select();

            // A reversed pipe runs backwards along its axis, so its end is pointM1 instead of
            // pointM2.
            if (lastPipe.reverse)
                point = new Point(pointM1);
            else
                point = new Point(pointM2);
        }

        /// <summary>
        /// pipes[0] must have at least one cut piece, because indexing cuttedPipes throws on an
        /// empty list. Mode 0 uses a profile cut, and modes 1 to 4 use a chamfer. Modes 3 and 4
        /// repeat 1 and 2 with bendShape Taper. side Start marks the start.
        /// </summary>
        void CutAtStartSide(ref List<Pipes> pipes, Point originNoCut, double distanceC, ref ArrayList levelGroups)
        {
            int mode = pluginData.startCBup;
            double extension = pluginData.e_start;
            Pipes pipe = pipes[0];
            double radius = pluginData.rValue;
            ConnectionType bendShape = ConnectionType.zero;
            ConnectionType face;
            ConnectionType side = ConnectionType.Start;
            object oo = pipe.cuttedPipes[0];

            switch (mode)
            {
                case 0:
                    {
                        double top = pluginData.sCBdownTop;
                        double middle = pluginData.sCBdownMid;
                        double bottom = pluginData.sCBdownDown;
                        double cutType = pluginData.startCBdown;
                        string profile = "";
                        // cutType 1 and 2 pick the profile prefix. Any other value leaves the
                        // prefix empty, and the check below then makes no cut.
                        if (cutType == 1)
                            profile = StringResourceLoader.GetString(956);
                        else if (cutType == 2)
                            profile = StringResourceLoader.GetString(951);

                        // The casts to int drop fractions, so a top value of 50.7 is written as
                        // 50. Top and bottom each appear twice, joined by the separators from
                        // resources 955 and 949.
                        profile = profile + ((int)top).ToString() + StringResourceLoader.GetString(955) + ((int)top).ToString() + StringResourceLoader.GetString(949) + ((int)bottom).ToString() + StringResourceLoader.GetString(955) + ((int)bottom).ToString();

                        if (cutType == 1 || cutType == 2)
                        {
                            CutSlabsWithProfile(profile, middle, originNoCut, pipe, side, distanceC);
                        }
                        break;
                    }
                case 1:
                    face = ConnectionType.Top;
                    CutPipeWithChamfer(ref pipes, originNoCut, extension, pipe, face, radius, bendShape, side, distanceC, ref levelGroups);
                    break;
                case 2:
                    face = ConnectionType.Bottom;
                    CutPipeWithChamfer(ref pipes, originNoCut, extension, pipe, face, radius, bendShape, side, distanceC, ref levelGroups);
                    break;
                case 3:
                    face = ConnectionType.Top;
                    bendShape = ConnectionType.Taper;
                    CutPipeWithChamfer(ref pipes, originNoCut, extension, pipe, face, radius, bendShape, side, distanceC, ref levelGroups);
                    break;
                case 4:
                    face = ConnectionType.Bottom;
                    bendShape = ConnectionType.Taper;
                    CutPipeWithChamfer(ref pipes, originNoCut, extension, pipe, face, radius, bendShape, side, distanceC, ref levelGroups);
                    break;
            }
        }

        /// <summary>
        /// This mirrors the start side but uses the last pipe and its last cut piece, with side
        /// End. Mode 2 uses a different resource for the profile prefix.
        /// </summary>
        void CutAtEndSide(ref List<Pipes> pipes, Point originNoCut, double distanceC, ref ArrayList levelGroups)
        {
            // The end side reads its own settings, e_end and rValueEnd, and not the start side's
            // values.
            int mode = pluginData.endCBup;
            double extension = pluginData.e_end;
            Pipes pipe = pipes[pipes.Count - 1];
            double radius = pluginData.rValueEnd;
            ConnectionType bendShape = ConnectionType.zero;
            ConnectionType face;
            ConnectionType side = ConnectionType.End;
            // This reads the last cut piece, so it throws if the last pipe has no pieces.
            object oo = pipe.cuttedPipes[pipe.cuttedPipes.Count - 1];

            switch (mode)
            {
                case 0:
                    {
                        double top = pluginData.eCBdownTop;
                        double middle = pluginData.eCBdownMid;
                        double bottom = pluginData.eCBdownDown;
                        double cutType = pluginData.endCBdown;
                        string profile = "";
                        if (cutType == 1)
                            profile = StringResourceLoader.GetString(956);
                        else if (cutType == 2)
                            profile = StringResourceLoader.GetString(3219);

                        profile = profile + ((int)top).ToString() + StringResourceLoader.GetString(955) + ((int)top).ToString() + StringResourceLoader.GetString(949) + ((int)bottom).ToString() + StringResourceLoader.GetString(955) + ((int)bottom).ToString();

                        if (cutType == 1 || cutType == 2)
                        {
                            CutSlabsWithProfile(profile, middle, originNoCut, pipe, side, distanceC);
                        }
                        break;
                    }
                case 1:
                    face = ConnectionType.Top;
                    CutPipeWithChamfer(ref pipes, originNoCut, extension, pipe, face, radius, bendShape, side, distanceC, ref levelGroups);
                    break;
                case 2:
                    face = ConnectionType.Bottom;
                    CutPipeWithChamfer(ref pipes, originNoCut, extension, pipe, face, radius, bendShape, side, distanceC, ref levelGroups);
                    break;
                case 3:
                    face = ConnectionType.Top;
                    bendShape = ConnectionType.Taper;
                    CutPipeWithChamfer(ref pipes, originNoCut, extension, pipe, face, radius, bendShape, side, distanceC, ref levelGroups);
                    break;
                case 4:
                    face = ConnectionType.Bottom;
                    bendShape = ConnectionType.Taper;
                    CutPipeWithChamfer(ref pipes, originNoCut, extension, pipe, face, radius, bendShape, side, distanceC, ref levelGroups);
                    break;
            }

        }

        /// <summary>
        /// side picks the piece: Start is the first cut piece of the start side and End is the last
        /// cut piece of the end side. reverse picks which end of that piece is the origin.
        /// </summary>
        void CutSlabsWithProfile(string profile, double middle, Point originNoCut, Pipes pipe, ConnectionType side, double distanceC)
        {
            // The caller's origin is saved and then replaced by the outer end of the chosen piece.
            Point savedOrigin = new Point(originNoCut);
            Point probeStart = new Point();
            Point probeEnd = new Point();

            Beam piece = new Beam();

            if (side == ConnectionType.Start)
            {
                piece = pipe.cuttedPipes[0] as Beam;

                piece.Select();
                if (pipe.reverse == true)
                    originNoCut = piece.EndPoint;
                else
                    originNoCut = piece.StartPoint;
            }
            else if (side == ConnectionType.End)
            {
                piece = pipe.cuttedPipes[pipe.cuttedPipes.Count - 1] as Beam;

                piece.Select();
                if (pipe.reverse == true)
                    originNoCut = piece.StartPoint;
                else
                    originNoCut = piece.EndPoint;
            }


            // Pieces from CutPipesAcrossSlabs have both ends at the same height, so this direction
            // has no Z part and the Y vector built from it is horizontal.
            T3D.Vector workPlaneVec1 = new T3D.Vector(piece.EndPoint - piece.StartPoint);

            setPlane.Begin(originNoCut, workPlaneVec1, new T3D.Vector(-workPlaneVec1.Y, workPlaneVec1.X, workPlaneVec1.Z));

            // The plane's origin is the chosen end, so in local coordinates that end is (0, 0, 0).
            originNoCut = new Point();

            // Selecting again rereads the piece in the new plane, which the vertical probes below
            // rely on.
            piece.Select();

            if (side == ConnectionType.Start)
            {
                if (pipe.reverse == true)
                {

                    probeStart = new Point(piece.EndPoint.X, piece.EndPoint.Y, piece.EndPoint.Z - 3000);
                    probeEnd = new Point(piece.EndPoint.X, piece.EndPoint.Y, piece.EndPoint.Z + 3000);
                }
                else
                {
                    probeStart = new Point(piece.StartPoint.X, piece.StartPoint.Y, piece.EndPoint.Z - 3000);
                    probeEnd = new Point(piece.StartPoint.X, piece.StartPoint.Y, piece.EndPoint.Z + 3000);
                }
            }
            else if (side == ConnectionType.End)
            {
                if (pipe.reverse == true)
                {
                    probeStart = new Point(piece.StartPoint.X, piece.StartPoint.Y, piece.EndPoint.Z - 3000);
                    probeEnd = new Point(piece.StartPoint.X, piece.StartPoint.Y, piece.EndPoint.Z + 3000);

                    // Negating middle lets the cut run back into the piece from its outer end. For
                    // example, with middle 100 on a non-reversed end side, the cut runs from local
                    // X 0 to -100.
                    middle = -1 * middle;
                }
                else
                {
                    probeStart = new Point(piece.EndPoint.X, piece.EndPoint.Y, piece.EndPoint.Z - 3000);
                    probeEnd = new Point(piece.EndPoint.X, piece.EndPoint.Y, piece.EndPoint.Z + 3000);

                    middle = -1 * middle;
                }
            }

            Part slab = pipe.slabs[0] as Part;
            slab.Select();
            for (int i = 0; i < pipe.slabs.Count; i++)
            {
                slab = pipe.slabs[i] as Part;
                slab.Select();

                // The first slab whose solid the probe crosses exactly twice gets the cut, and the
                // loop stops there, so one slab at most is cut.
                if (slab.GetSolid().Intersect(probeStart, probeEnd).Count == 2)
                {
                    Beam cutBeam = new Beam();
                    if (pipe.reverse == false)
                    {
                        cutBeam.StartPoint = originNoCut;
                        // The cut part extends middle along local X. For a reversed pipe the sign
                        // flips, so it still points along the pipe from the origin.
                        cutBeam.EndPoint = new Point(originNoCut.X + middle, originNoCut.Y, originNoCut.Z);
                    }
                    else
                    {
                        cutBeam.StartPoint = originNoCut;
                        cutBeam.EndPoint = new Point(originNoCut.X - middle, originNoCut.Y, originNoCut.Z);
                    }

                    // The profile string built by the caller sets the cross-section of the cutting
                    // part, which lies centred on the line from the origin.
                    cutBeam.Profile.ProfileString = profile;
                    cutBeam.Position.Plane = Position.PlaneEnum.MIDDLE;
                    cutBeam.Position.Depth = Position.DepthEnum.MIDDLE;

                    cs_net_lib.Model.PartCut(slab, cutBeam);

                    break;
                }
            }

            setPlane.End();

            // piece is removed from the plane's tracked objects after End(), so later plane
            // changes do not transform it.
            setPlane.RemoveModelObjects(new ModelObject[] { piece });
            originNoCut = new Point(savedOrigin);

        }
    }
}
