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
        void CutPipesAcrossSlabs(ref List<Pipes> pipes, ref double r)
        {
            cs_net_lib.Input.Def(ref pluginData.resultClass, ThirdStaticText);
            string cp = pluginData.resultClass;
            int p = pluginData.positionPlaneCB;

            cs_net_lib.Input.Def(ref pluginData.positionNumber, 0);
            double zpositionNumber = pluginData.positionNumber;

            for (int i = 0; i < pipes.Count; i++)
            {
                Pipes pTemp = pipes[i] as Pipes;

                #region set work plane for pipes as cut
                T3D.CoordinateSystem tempCS;
                T3D.Point pointM1 = new T3D.Point();
                T3D.Point pointM2 = new T3D.Point();
                Beam trTemp = pTemp.pipe as Beam;

                // Each pipe is reselected after every work plane change so that its coordinate
                // system and points are read in the plane that is current at that moment.
                trTemp.Select();
                tempCS = trTemp.GetCoordinateSystem();

                // This plane lies on the pipe's own axes. The pipe is reselected inside it so that
                // pointM1 and pointM2 come out in pipe-local coordinates, then are registered with
                // AddPoints so they follow the plane change on End().
                setPlane.Begin(tempCS.Origin, tempCS.AxisX, tempCS.AxisY);

                trTemp.Select();
                tempCS = trTemp.GetCoordinateSystem();

                pointM1 = tempCS.Origin;
                // This point is offset from the origin only in X, by the X component of the pipe
                // axis, so together with pointM1 it gives the pipe direction.
                pointM2 = new T3D.Point(tempCS.Origin.X + tempCS.AxisX.X, tempCS.Origin.Y, tempCS.Origin.Z);

                setPlane.AddPoints(new Point[] { pointM1 });
                setPlane.AddPoints(new Point[] { pointM2 });

                setPlane.End();

                trTemp.Select();
                T3D.Vector temp1 = new T3D.Vector(pointM2 - pointM1);
                // Dropping Z makes the next work plane horizontal, with X along the pipe's plan
                // direction. In that plane Z is a height, which is what cz is compared against.
                // The plane stays open until the setPlane.End() at the bottom of the loop.
                temp1.Z = 0;

                setPlane.Begin(pointM1, temp1, new T3D.Vector(-temp1.Y, temp1.X, temp1.Z));

                trTemp.Select();

                #endregion

                #region count on the position
                // cz is the height of the pipe axis. Only the first slab's bounding box sets it,
                // so every slab on this pipe is cut at that one height.
                double cz = 0;

                Beam cov = new Beam(new Point(pointM1), new Point(pointM2));

                Part p1 = pTemp.slabs[0] as Part;
                p1.Select();
                Solid s = p1.GetSolid();

                // 0 is the middle plus the offset, 1 is the top minus the offset, and 2 is the
                // bottom plus the offset. The 0.26 keeps the axis just inside the face. For a slab
                // from Z 0 to 200 with offset 50, the results are 150, 149.74 and 50.26. Any other
                // value leaves cz at 0.
                switch (p)
                {
                    case 0:
                        cz = (s.MaximumPoint.Z + s.MinimumPoint.Z) / 2 + zpositionNumber;
                        break;
                    case 1:
                        cz = s.MaximumPoint.Z - zpositionNumber - 0.26;
                        break;
                    case 2:
                        cz = s.MinimumPoint.Z + zpositionNumber + 0.26;
                        break;
                }

                #endregion

                // cov is a template that is never inserted. Its attributes are copied to every
                // piece created below.
                cs_net_lib.Model.CopyPartData(cov, trTemp);
                
                for (int j = 0; j < pTemp.slabs.Count; j++)
                {
                    Solid s5 = (pTemp.slabs[j] as Part).GetSolid();
                    ArrayList aP = new ArrayList();
                    ArrayList aM = new ArrayList();

                    // The box diagonal is at least as long as any straight path through the slab.
                    // Extending by it makes sure the extended segment reaches past both slab
                    // faces.
                    double l = T3D.Distance.PointToPoint(s5.MinimumPoint, s5.MaximumPoint);
                    
                    cov.StartPoint.Z = cz;
                    cov.EndPoint.Z = cz;

                    Point poStart = new Point(cov.StartPoint);
                    Point poEnd = new Point(cov.EndPoint);
                    
                    ExtendSegment(ref poStart, ref poEnd, l);

                    // Only the height from the last loop run is left for the caller.
                    r = cz;

                    // aP holds the hits of the real pipe segment and aM the hits of the extended
                    // line. After merging, aP keeps only those segment hits that match an end of
                    // the extended line, which are the outer faces of the slab.
                    aP = s5.Intersect(cov.StartPoint, cov.EndPoint);    //aP

                    aM = s5.Intersect(poStart, poEnd);    //aM

                    // Merging indexes both lists, so it runs only when each has at least one hit.
                    // Otherwise aP keeps its raw hits.
                    if (aP.Count != 0 && aM.Count != 0)
                    {
                        RemoveDuplicatePoints(ref aP);
                        RemoveDuplicatePoints(ref aM);
                        IComparer com = new PointXDescendingComparer();
                        aP.Sort(com);
                        aM.Sort(com);

                        aP.Reverse();
                        aM.Reverse();

                        MergeEndpointPoints(ref aP, aM);
                    }

                    // Two hits mean the pipe passes through the slab, so the piece between the two
                    // faces is created.
                    if (aP.Count == 2)
                    {
                        Beam t = new Beam(aP[0] as Point, aP[1] as Point);
                        // Pieces of 0.26 or shorter are skipped, so no near-zero parts are
                        // inserted.
                        if (T3D.Distance.PointToPoint(t.StartPoint, t.EndPoint) > 0.26)
                        {
                            cs_net_lib.Model.CopyPartData(t, cov);

                            if (cp != "")
                                t.Class = cp;

                            int TUBE_STATE_VALUE = 1;

                            // The piece is added to cuttedPipes before Insert. The start and end
                            // cuts later take the first and last entries of that list.
                            if (pTemp.cuttedPipes.Contains(t) == false)
                                pTemp.cuttedPipes.Add(t);

                            t.Position.Plane = Position.PlaneEnum.MIDDLE;
                            t.Position.Depth = Position.DepthEnum.MIDDLE;
                            t.Insert();

                            t.SetUserProperty(StringResourceLoader.GetString(5308), TUBE_STATE_VALUE);                            
                        }
                    }
                    else if (aP.Count == 1)
                    {
                        ArrayList aS = new ArrayList();
                        ArrayList aE = new ArrayList();

                        aS = s5.Intersect(new Point(cov.StartPoint.X, cov.StartPoint.Y, cov.StartPoint.Z - 2000),
                                              new Point(cov.StartPoint.X, cov.StartPoint.Y, cov.StartPoint.Z + 2000));

                        aE = s5.Intersect(new Point(cov.EndPoint.X, cov.EndPoint.Y, cov.EndPoint.Z - 2000),
                                              new Point(cov.EndPoint.X, cov.EndPoint.Y, cov.EndPoint.Z + 2000));

                        if (aS.Count >= 2)
                        {
                            Beam t = new Beam(cov.StartPoint, aP[0] as Point);
                            if (T3D.Distance.PointToPoint(t.StartPoint, t.EndPoint) > 0.26)
                            {
                                cs_net_lib.Model.CopyPartData(t, cov);

                                if (cp != "")
                                    t.Class = cp;

                                int TUBE_STATE_VALUE = 1;

                                if (pTemp.cuttedPipes.Contains(t) == false)
                                    pTemp.cuttedPipes.Add(t);

                                t.Position.Plane = Position.PlaneEnum.MIDDLE;
                                t.Position.Depth = Position.DepthEnum.MIDDLE;
                                t.Insert();

                                t.SetUserProperty(StringResourceLoader.GetString(5308), TUBE_STATE_VALUE);
                            }
                        }

                        if (aE.Count >= 2)
                        {
                            Beam t = new Beam(aP[0] as Point, cov.EndPoint);
                            if (T3D.Distance.PointToPoint(t.StartPoint, t.EndPoint) > 0.26)
                            {
                                cs_net_lib.Model.CopyPartData(t, cov);

                                if (cp != "")
                                    t.Class = cp;

                                int TUBE_STATE_VALUE = 1;

                                if (pTemp.cuttedPipes.Contains(t) == false)
                                    pTemp.cuttedPipes.Add(t);

                                t.Position.Plane = Position.PlaneEnum.MIDDLE;
                                t.Position.Depth = Position.DepthEnum.MIDDLE;
                                t.Insert();

                                t.SetUserProperty(StringResourceLoader.GetString(5308), TUBE_STATE_VALUE);
                            }
                        }
                    }
                    else if (aP.Count == 0)
                    {
                        ArrayList aS = new ArrayList();
                        ArrayList aE = new ArrayList();

                        aS = s5.Intersect(new Point(cov.StartPoint.X, cov.StartPoint.Y, cov.StartPoint.Z - 2000),
                                              new Point(cov.StartPoint.X, cov.StartPoint.Y, cov.StartPoint.Z + 2000));

                        aE = s5.Intersect(new Point(cov.EndPoint.X, cov.EndPoint.Y, cov.EndPoint.Z - 2000),
                                              new Point(cov.EndPoint.X, cov.EndPoint.Y, cov.EndPoint.Z + 2000));


                        if (aS.Count >= 2 && aE.Count >= 2)
                        {
                            Beam t = new Beam(cov.StartPoint, cov.EndPoint);
                            if (T3D.Distance.PointToPoint(t.StartPoint, t.EndPoint) > 0.26)
                            {
                                cs_net_lib.Model.CopyPartData(t, cov);

                                if (cp != "")
                                    t.Class = cp;

                                int TUBE_STATE_VALUE = 1;

                                if (pTemp.cuttedPipes.Contains(t) == false)
                                    pTemp.cuttedPipes.Add(t);

                                t.Position.Plane = Position.PlaneEnum.MIDDLE;
                                t.Position.Depth = Position.DepthEnum.MIDDLE;
                                t.Insert();

                                t.SetUserProperty(StringResourceLoader.GetString(5308), TUBE_STATE_VALUE);
                            }
                        }

                    }

                }

                setPlane.End();
            }
        }

        /// <summary>
        /// point1 keeps at most its first and last entries, and only those within 0.26 of either
        /// end of point2. Both lists must be non-empty. If neither end matches, point1 ends up
        /// empty.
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
                if (newPoint.Contains(point1[point1.Count - 1]) == false)
                    newPoint.Add(point1[point1.Count - 1]);
            }
            else if (Distance.PointToPoint((point1[point1.Count - 1] as Point), (point2[point2.Count - 1] as Point)) < 0.26)
            {
                if (newPoint.Contains(point1[point1.Count - 1]) == false)
                    newPoint.Add(point1[point1.Count - 1]);
            }            

            point1.Clear();
            point1.AddRange(newPoint);
        }

        /// <summary>
        /// Points closer than 0.01 to a point already kept are dropped. The first occurrence is
        /// kept and the order is preserved. An empty list stays empty.
        /// </summary>
        void RemoveDuplicatePoints(ref ArrayList point)
        {
            ArrayList newPoint = new ArrayList();
            int end = 1;
            if (point.Count > 0)
                newPoint.Add(point[0] as Point);

            // Index 0 was already added, so on the first pass it matches itself and is not added
            // again.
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
        /// pipes must be non-empty. The last pipe's end is pointM1 when it is reversed and pointM2
        /// otherwise. The point is taken after End(), in the coordinates that apply then.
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

            if (lastPipe.reverse)
                point = new Point(pointM1);
            else
                point = new Point(pointM2);
        }

        /// <summary>
        /// pipes[0] must have at least one cut piece, because indexing cuttedPipes throws on an
        /// empty list. Mode 0 uses a profile cut, and modes 1 to 4 use a chamfer. Modes 3 and 4
        /// repeat 1 and 2 with pCase three. side six marks the start.
        /// </summary>
        void CutAtStartSide(ref List<Pipes> pipes, Point originNoCut, double distanceC, ref ArrayList Output)
        {
            int end = pluginData.startCBup;
            double e_end = pluginData.e_start;
            Pipes rO = pipes[0];
            double test = pluginData.rValue;
            ConnectionType pCase = ConnectionType.zero;
            ConnectionType PC;
            ConnectionType side = ConnectionType.six;
            object oo = rO.cuttedPipes[0];

            switch (end)
            {
                case 0:
                    {
                        double tU = pluginData.sCBdownTop;
                        double tD = pluginData.sCBdownMid;
                        double tDD = pluginData.sCBdownDown;
                        double temp = pluginData.startCBdown;
                        string checkCB3 = "";
                        // A profile cut is made only when the mode is 1 or 2. Any other value
                        // still builds the string, but no cut is made.
                        if (temp == 1)
                            checkCB3 = StringResourceLoader.GetString(956);
                        else if (temp == 2)
                            checkCB3 = StringResourceLoader.GetString(951);

                        // The dimensions are truncated to whole numbers, so 12.7 becomes 12. Top
                        // and bottom each appear twice in the profile string.
                        checkCB3 = checkCB3 + ((int)tU).ToString() + StringResourceLoader.GetString(955) + ((int)tU).ToString() + StringResourceLoader.GetString(949) + ((int)tDD).ToString() + StringResourceLoader.GetString(955) + ((int)tDD).ToString();

                        if (temp == 1 || temp == 2)
                        {
                            CutSlabsWithProfile(checkCB3, tD, originNoCut, rO, side, distanceC);
                        }
                        break;
                    }
                case 1:
                    PC = ConnectionType.one;
                    CutPipeWithChamfer(ref pipes, originNoCut, e_end, rO, PC, test, pCase, side, distanceC, ref Output);
                    break;
                case 2:
                    PC = ConnectionType.two;
                    CutPipeWithChamfer(ref pipes, originNoCut, e_end, rO, PC, test, pCase, side, distanceC, ref Output);
                    break;
                case 3:
                    PC = ConnectionType.one;
                    pCase = ConnectionType.three;
                    CutPipeWithChamfer(ref pipes, originNoCut, e_end, rO, PC, test, pCase, side, distanceC, ref Output);
                    break;
                case 4:
                    PC = ConnectionType.two;
                    pCase = ConnectionType.three;
                    CutPipeWithChamfer(ref pipes, originNoCut, e_end, rO, PC, test, pCase, side, distanceC, ref Output);
                    break;
            }
        }

        /// <summary>
        /// This mirrors the start side but uses the last pipe and its last cut piece, with side
        /// seven. Mode 2 uses a different resource for the profile prefix.
        /// </summary>
        void CutAtEndSide(ref List<Pipes> pipes, Point originNoCut, double distanceC, ref ArrayList Output)
        {
            int end = pluginData.endCBup;
            double e_end = pluginData.e_end;
            Pipes rO = pipes[pipes.Count - 1];
            double test = pluginData.rValueEnd;
            ConnectionType pCase = ConnectionType.zero;
            ConnectionType PC;
            ConnectionType side = ConnectionType.seven;
            object oo = rO.cuttedPipes[rO.cuttedPipes.Count - 1];

            switch (end)
            {
                case 0:
                    {
                        double tU = pluginData.eCBdownTop;
                        double tD = pluginData.eCBdownMid;
                        double tDD = pluginData.eCBdownDown;
                        double temp = pluginData.endCBdown;
                        string checkCB3 = "";
                        if (temp == 1)
                            checkCB3 = StringResourceLoader.GetString(956);
                        else if (temp == 2)
                            checkCB3 = StringResourceLoader.GetString(3219);

                        checkCB3 = checkCB3 + ((int)tU).ToString() + StringResourceLoader.GetString(955) + ((int)tU).ToString() + StringResourceLoader.GetString(949) + ((int)tDD).ToString() + StringResourceLoader.GetString(955) + ((int)tDD).ToString();

                        if (temp == 1 || temp == 2)
                        {
                            CutSlabsWithProfile(checkCB3, tD, originNoCut, rO, side, distanceC);
                        }
                        break;
                    }
                case 1:
                    PC = ConnectionType.one;
                    CutPipeWithChamfer(ref pipes, originNoCut, e_end, rO, PC, test, pCase, side, distanceC, ref Output);
                    break;
                case 2:
                    PC = ConnectionType.two;
                    CutPipeWithChamfer(ref pipes, originNoCut, e_end, rO, PC, test, pCase, side, distanceC, ref Output);
                    break;
                case 3:
                    PC = ConnectionType.one;
                    pCase = ConnectionType.three;
                    CutPipeWithChamfer(ref pipes, originNoCut, e_end, rO, PC, test, pCase, side, distanceC, ref Output);
                    break;
                case 4:
                    PC = ConnectionType.two;
                    pCase = ConnectionType.three;
                    CutPipeWithChamfer(ref pipes, originNoCut, e_end, rO, PC, test, pCase, side, distanceC, ref Output);
                    break;
            }

        }

        /// <summary>
        /// pc picks the piece: six is the first cut piece of the start side and seven is the last
        /// cut piece of the end side. reverse picks which end of that piece is the origin.
        /// </summary>
        void CutSlabsWithProfile(string checkCB3, double tD, Point originNoCut, Pipes lastObject, ConnectionType pc, double distanceC)
        {
            Point temp = new Point(originNoCut);
            Point Point1 = new Point();
            Point Point2 = new Point();

            Beam eBeam = new Beam();
            ConnectionType pCase = pc;

            if (pCase == ConnectionType.six)
            {
                eBeam = lastObject.cuttedPipes[0] as Beam;

                eBeam.Select();
                if (lastObject.reverse == true)
                    originNoCut = eBeam.EndPoint;
                else
                    originNoCut = eBeam.StartPoint;
            }
            else if (pCase == ConnectionType.seven)
            {
                eBeam = lastObject.cuttedPipes[lastObject.cuttedPipes.Count - 1] as Beam;

                eBeam.Select();
                if (lastObject.reverse == true)
                    originNoCut = eBeam.StartPoint;
                else
                    originNoCut = eBeam.EndPoint;
            }


            T3D.Vector workPlaneVec1 = new T3D.Vector(eBeam.EndPoint - eBeam.StartPoint);

            // The work plane runs along the piece. After reselecting, the chosen end sits at the
            // local origin, which is why originNoCut is reset to zero.
            setPlane.Begin(originNoCut, workPlaneVec1, new T3D.Vector(-workPlaneVec1.Y, workPlaneVec1.X, workPlaneVec1.Z));

            originNoCut = new Point();

            eBeam.Select();

            if (pCase == ConnectionType.six)
            {
                if (lastObject.reverse == true)
                {

                    // A vertical probe of plus or minus 3000 through the chosen end finds the slab
                    // it stands in.
                    Point1 = new Point(eBeam.EndPoint.X, eBeam.EndPoint.Y, eBeam.EndPoint.Z - 3000);
                    Point2 = new Point(eBeam.EndPoint.X, eBeam.EndPoint.Y, eBeam.EndPoint.Z + 3000);
                }
                else
                {
                    Point1 = new Point(eBeam.StartPoint.X, eBeam.StartPoint.Y, eBeam.EndPoint.Z - 3000);
                    Point2 = new Point(eBeam.StartPoint.X, eBeam.StartPoint.Y, eBeam.EndPoint.Z + 3000);
                }
            }
            else if (pCase == ConnectionType.seven)
            {
                if (lastObject.reverse == true)
                {
                    Point1 = new Point(eBeam.StartPoint.X, eBeam.StartPoint.Y, eBeam.EndPoint.Z - 3000);
                    Point2 = new Point(eBeam.StartPoint.X, eBeam.StartPoint.Y, eBeam.EndPoint.Z + 3000);

                    // On the end side the cut length is negated, so the cut part points back along
                    // the pipe instead of beyond it.
                    tD = -1 * tD;
                }
                else
                {
                    Point1 = new Point(eBeam.EndPoint.X, eBeam.EndPoint.Y, eBeam.EndPoint.Z - 3000);
                    Point2 = new Point(eBeam.EndPoint.X, eBeam.EndPoint.Y, eBeam.EndPoint.Z + 3000);

                    tD = -1 * tD;
                }
            }

            Part p1 = lastObject.slabs[0] as Part;
            p1.Select();
            for (int i = 0; i < lastObject.slabs.Count; i++)
            {
                p1 = lastObject.slabs[i] as Part;
                p1.Select();

                // Only the first slab that the probe fully crosses gets cut. The loop stops after
                // that.
                if (p1.GetSolid().Intersect(Point1, Point2).Count == 2)
                {
                    Beam rOut = new Beam();
                    if (lastObject.reverse == false)
                    {
                        rOut.StartPoint = originNoCut;
                        // The cut part extends tD along local X. For a reversed pipe the sign
                        // flips, so it still points along the pipe from the origin.
                        rOut.EndPoint = new Point(originNoCut.X + tD, originNoCut.Y, originNoCut.Z);
                    }
                    else
                    {
                        rOut.StartPoint = originNoCut;
                        rOut.EndPoint = new Point(originNoCut.X - tD, originNoCut.Y, originNoCut.Z);
                    }

                    rOut.Profile.ProfileString = checkCB3;
                    rOut.Position.Plane = Position.PlaneEnum.MIDDLE;
                    rOut.Position.Depth = Position.DepthEnum.MIDDLE;

                    cs_net_lib.Model.PartCut(p1, rOut);

                    break;
                }
            }

            setPlane.End();

            // eBeam is removed from the plane's tracked objects after End(), so later plane
            // changes do not transform it.
            setPlane.RemoveModelObjects(new ModelObject[] { eBeam });
            originNoCut = new Point(temp);

        }
    }
}
