/*
 * Connects a pipe that changes floor level by joining the cut pipe on one floor to the cut pipe on
 * the next, and records each part it touches in a Connections list. BuildConnection finds the plan
 * corner where the two pipe axes meet and switches the model work plane to a local frame at that
 * corner. It then trims both pipes with cut planes and inserts either a straight beam (concrete)
 * or a rounded polybeam (steel) between them, with properties copied from the pipe of the thicker
 * floor. BuildPlanarConnection makes no connecting part; it fits both pipes to one plane along the
 * bisector of their corner. CollectBeams and MarkBeams consume a model object enumerator to gather
 * plain Beams or tag them with BAR_SYMBOL.
 */
using System;
using System.Collections;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Plugins;
using T3D = Tekla.Structures.Geometry3d;

namespace CS_Tubes_in_floor_slabs_Net_m063
{
    public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase
    {
        #region CollectBeams
        /// <summary>
        /// Only model objects whose type name is the Beam type are collected. Other objects are
        /// skipped.
        /// </summary>
        private void CollectBeams(ModelObjectEnumerator moen, ref Connections con)
        {

            // This loop runs the enumerator to its end, so a caller that needs the same objects
            // again must fetch a new enumerator.
            while (moen.MoveNext())
            {
                ModelObject mo = moen.Current;
                // The test compares the exact type name text, so a PolyBeam or any other part
                // class with a different name is not collected.
                if (mo.ToString() == "Tekla.Structures.Model.Beam")
                {
                    Beam b = mo as Beam;
                    con.partsForConnection.Add(b);
                }
            }
        }
        #endregion
        #region MarkBeams
        /// <summary>
        /// Every Beam in the enumerator is tagged with BAR_SYMBOL = 1. A null enumerator is
        /// ignored.
        /// </summary>
        private void MarkBeams(ModelObjectEnumerator moen)
        {
            if (moen != null)
            {
                while (moen.MoveNext())
                {
                    ModelObject mo = moen.Current;
                    if (mo.ToString() == "Tekla.Structures.Model.Beam")
                    {
                        (mo as Beam).SetUserProperty("BAR_SYMBOL", 1);
                    }
                }
            }
        }

        #endregion
        // In case of Change layer connection, This function is creating connection parts on 
        // both level 
        private void BuildConnection(LevelChange beforeFloor, LevelChange afterFloor, ConnectionType menuChoice,
            double Offset,
            ref Connections con)
        {
            // The method works in three stages: it builds a local frame at the plan corner, finds
            // where lines near the bisector hit each pipe solid, and then cuts the pipes and
            // inserts the connector in that local frame.
            double myOffset = Offset;
            // With the DEF marker, the offset is 1.5 times the thicker floor. It serves as the
            // steel bend radius and as the spacing of the test lines. For example, thicknesses 200
            // and 250 give 375.
            if (myOffset == cs_net_lib.Constants.DEF)
            {
                if (beforeFloor.thickness <= afterFloor.thickness)
                {
                    myOffset = afterFloor.thickness * 1.5;

                }
                else
                {
                    myOffset = beforeFloor.thickness * 1.5;
                }

            }



            Point beBegin = new T3D.Point();
            Point beEnd = new T3D.Point();

            Point afBegin = new T3D.Point();
            Point afEnd = new T3D.Point();



            Part beCut = beforeFloor.cuttedPipe;
            Part afCut = afterFloor.cuttedPipe;

            // Select reloads both pipes from the model, so the endpoints and solids read below
            // match their current state.
            beCut.Select();
            afCut.Select();

            // The later steps treat beBegin and afEnd as the far ends of the runs, and beEnd and
            // afBegin as the ends at the corner.
            GetEndPoints(beCut, ref beBegin, ref beEnd, beforeFloor.reverse);

            GetEndPoints(afCut, ref afBegin, ref afEnd, afterFloor.reverse);

            // A point 100 straight above beBegin makes the plane through the before pipe vertical.
            // The after pipe's axis therefore crosses it at the plan corner, even though the two
            // runs lie at different heights.
            Point topPoint = new T3D.Point(beBegin.X, beBegin.Y, beBegin.Z + 100);
            Line v2 = new Line(afBegin, afEnd);

            GeometricPlane geometricPlane = new GeometricPlane(beBegin, new Vector(beEnd - beBegin), new Vector(topPoint - beBegin));
            Point intersectionPoint = Intersection.LineToPlane(v2, geometricPlane);

            Point origPointA = new Point();

            T3D.Point p2 = afEnd;

            origPointA = beBegin;

            // The local frame has its origin at the corner and its X axis pointing toward beBegin.
            // The double cross product below removes the X part of the direction to afEnd, so the
            // after pipe's axis lies in the local XY plane.
            Vector vec_x = new Vector(origPointA - intersectionPoint);
            Vector vec_y = new Vector(p2.X - intersectionPoint.X, p2.Y - intersectionPoint.Y, p2.Z - intersectionPoint.Z);
            TransformationPlane currentTransformationPlane = this.model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            // cs is the global frame. ByCoordinateSystems(cs, cs2) gives the matrix that converts
            // points from cs into cs2, so the four endpoints are expressed in the same frame that
            // becomes the work plane.
            CoordinateSystem cs = new CoordinateSystem(new Point(0, 0, 0), new Vector(1000, 0, 0), new Vector(0, 1000, 0));
            vec_y = vec_x.Cross(vec_y);
            vec_y = vec_y.Cross(vec_x);
            TransformationPlane transformationPlane = new TransformationPlane(intersectionPoint, vec_x, vec_y);
            CoordinateSystem cs2 = new CoordinateSystem(intersectionPoint, vec_x, vec_y);
            T3D.Matrix matrixFromCS = MatrixFactory.ByCoordinateSystems(cs, cs2);
            // From here on, inserted cut planes and beams are read in this local frame until the
            // saved plane is restored at the end.
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(transformationPlane);
            beBegin = matrixFromCS.Transform(beBegin);
            beEnd = matrixFromCS.Transform(beEnd);
            afBegin = matrixFromCS.Transform(afBegin);
            afEnd = matrixFromCS.Transform(afEnd);

            Vector vec_p1 = new Vector(beBegin - beEnd);
            Vector vec_p2 = new Vector(afEnd - afBegin);
            // This is half the corner angle, with both run directions pointing away from the
            // corner.
            double angle = vec_p1.GetAngleBetween(vec_p2) / 2;



            // This gives dist2 = offset / tan(angle) + 0.26, the distance from the corner to where
            // a fillet of radius offset touches each run. For perpendicular runs, angle is 45°, so
            // an offset of 375 gives dist = 530.3 and dist2 = 375.26. The runs must meet at a
            // nonzero angle, or the sine is zero.
            double dist = myOffset / Math.Sin(angle);
            double dist2 = Math.Cos(angle) * dist + 0.26;



            vec_p1.Normalize(dist2);
            vec_p2.Normalize(dist2);



            // Because the corner is the local origin, these vectors read as points are the tangent
            // points on the before and after runs.
            Point moveOrigPoint = new Point(vec_p1);
            Point moveHeadPoint = new Point(vec_p2);



            Point new_Porig = new Point();
            Point new_P0 = new Point();

            new_Porig = beEnd;

            // beVec and afVec both point away from the corner and are 500 long. Their equal length
            // puts the midpoint of their tips on the corner's bisector.
            Vector beVec = new Vector(beBegin - new_Porig);
            beVec.Normalize(500);
            Point pieceLine1_p1 = new Point(0 + beVec.X, 0 + beVec.Y, 0 + beVec.Z);



            new_P0 = afBegin;

            Vector afVec = new Vector(afEnd - new_P0);
            afVec.Normalize(500);
            Point pieceLine2_p1 = new Point(0 + afVec.X, 0 + afVec.Y, 0 + afVec.Z);


            // Mid point
            Point halfMidPoint = new Point((pieceLine1_p1.X + pieceLine2_p1.X) / 2, (pieceLine1_p1.Y + pieceLine2_p1.Y) / 2, (pieceLine1_p1.Z + pieceLine2_p1.Z) / 2);


            Vector guideLineVector = new Vector(halfMidPoint - new Point(0, 0, 0));
            // Swapping X and Y and negating one gives the plan perpendicular to the bisector.
            // Scaled to half the offset, it shifts two test lines, parallel to the bisector,
            // offset/2 to either side of it.
            Vector offsetVector = new Vector(guideLineVector.Y,
                                            -guideLineVector.X,
                                            guideLineVector.Z);
            double halfOffset = myOffset / 2;

            offsetVector.Normalize(halfOffset);


            Point pieceOrig = new Point(halfMidPoint.X + offsetVector.X, halfMidPoint.Y + offsetVector.Y, 0 + offsetVector.Z);
            Point pieceEnd = new Point(0 + offsetVector.X, 0 + offsetVector.Y, 0);


            Point pieceOrig2 = new Point(halfMidPoint.X - offsetVector.X, halfMidPoint.Y - offsetVector.Y, 0 - offsetVector.Z);
            Point pieceEnd2 = new Point(0 - offsetVector.X, 0 - offsetVector.Y, 0);


            // The solids are read while the local work plane is active, which is the same frame as
            // the test lines.
            Solid s1 = beCut.GetSolid();

            Solid s2 = afCut.GetSolid();


            // Each test line is intersected with one pipe solid. If neither pairing hits, the
            // sides are swapped, because which side each pipe lies on depends on the direction of
            // the turn.
            ArrayList interList2 = s2.Intersect(pieceOrig2, pieceEnd2);
            ArrayList interList1 = s1.Intersect(pieceOrig, pieceEnd);


            if (interList2.Count == 0 && interList1.Count == 0)
            {

                interList2 = s2.Intersect(pieceOrig, pieceEnd);
                interList1 = s1.Intersect(pieceOrig2, pieceEnd2);
            }



            Point pointInter11 = new Point();

            Point pointInter21 = new Point();


            // Cuts and a connector are made only when both pipes are hit. Otherwise the pipes are
            // just listed and the work plane is restored.
            if (interList2.Count != 0 && interList1.Count != 0)
            {

                pointInter21 = interList2[0] as T3D.Point;
                pointInter11 = interList1[0] as T3D.Point;

                Vector newvecX1 = new Vector();
                Vector newvecX2 = new Vector();

                if (menuChoice == ConnectionType.ConcreteCurve)
                {

                    // For ConcreteCurve, each cut axis is the bisector between the pipe's own direction
                    // and the line to the other intersection point. This gives a mitre-like cut at
                    // each end.
                    Vector newpointVec1 = new Vector((pointInter21.X - pointInter11.X), (pointInter21.Y - pointInter11.Y), (pointInter21.Z - pointInter11.Z));
                    // The 500 length matches beVec and afVec, so averaging the two tips yields a
                    // point on the bisector.
                    newpointVec1.Normalize(500);

                    Point moveBeInter1 = new Point(pointInter11.X + beVec.X, pointInter11.Y + beVec.Y, pointInter11.Z + beVec.Z);

                    Point newpoint11 = new Point(pointInter11.X + newpointVec1.X, pointInter11.Y + newpointVec1.Y, pointInter11.Z + newpointVec1.Z);

                    Point midPoint = new Point((moveBeInter1.X + newpoint11.X) / 2, (moveBeInter1.Y + newpoint11.Y) / 2, (moveBeInter1.Z + newpoint11.Z) / 2);

                    Vector vec11 = new Vector(pointInter11.X - pointInter21.X, pointInter11.Y - pointInter21.Y, pointInter11.Z - pointInter21.Z);
                    vec11.Normalize(500);


                    Point normalGuideLinePoint11 = new Point(pointInter21.X + afVec.X, pointInter21.Y + afVec.Y, pointInter21.Z + afVec.Z);

                    Point normalGuideLinePoint116 = new Point(pointInter21.X + vec11.X, pointInter21.Y + vec11.Y, pointInter21.Z + vec11.Z);

                    Point newcalMid11 = new Point((normalGuideLinePoint11.X + normalGuideLinePoint116.X) / 2, (normalGuideLinePoint11.Y + normalGuideLinePoint116.Y) / 2, (normalGuideLinePoint11.Z + normalGuideLinePoint116.Z) / 2);

                    newvecX1 = new Vector(midPoint - pointInter11);
                    newvecX2 = new Vector(newcalMid11 - pointInter21);
                }
                if (menuChoice == ConnectionType.SteelCurve)
                {

                    // For SteelCurve, each cut is perpendicular to its pipe in plan, placed at the
                    // trimmed distance dist2 from the corner.
                    newvecX1 = new Vector(beVec.Y, -beVec.X, beVec.Z);
                    newvecX2 = new Vector(afVec.Y, -afVec.X, afVec.Z);

                }


                Tekla.Structures.Model.CutPlane cutOrig = new Tekla.Structures.Model.CutPlane();
                cutOrig.Plane = new Tekla.Structures.Model.Plane();

                // Steel cuts sit at the tangent points, so the straight pipes end where the
                // rounded bend starts. Concrete cuts sit at the solid hit points.
                if (menuChoice == ConnectionType.SteelCurve)
                {
                    cutOrig.Plane.Origin = new T3D.Point(moveOrigPoint);
                }
                else
                {
                    cutOrig.Plane.Origin = new T3D.Point(pointInter11);
                }

                cutOrig.Plane.AxisX = new Vector(newvecX1);

                // Crossing the line from the hit point to the corner with the cut direction gives
                // a Y axis perpendicular to both. The cut plane is spanned by these two axes.
                Vector vec_t0 = new Vector(new Point(0, 0, 0) - pointInter11);

                Vector vec_c0 = vec_t0.Cross(newvecX1);


                cutOrig.Plane.AxisY = new Vector(vec_c0);
                cutOrig.Father = beCut;
                cutOrig.Insert();



                Tekla.Structures.Model.CutPlane cutOrig2 = new Tekla.Structures.Model.CutPlane();
                cutOrig2.Plane = new Tekla.Structures.Model.Plane();

                if (menuChoice == ConnectionType.SteelCurve)
                {
                    cutOrig2.Plane.Origin = new T3D.Point(moveHeadPoint);
                }
                else
                {
                    cutOrig2.Plane.Origin = new T3D.Point(pointInter21);
                }

                cutOrig2.Plane.AxisX = new Vector(newvecX2);

                Vector vec_t2 = new Vector(new Point(0, 0, 0) - pointInter21);

                Vector vec_c2 = vec_t2.Cross(newvecX2);

                cutOrig2.Plane.AxisY = new Vector(vec_c2);
                cutOrig2.Father = afCut;
                cutOrig2.Insert();

                // Planes with the same axes through the hit points are intersected with each pipe
                // axis. The results are the ends of the concrete connector, and their Z values set
                // the height of the steel bend's corner.
                GeometricPlane sectionMinus = new GeometricPlane(pointInter11, newvecX1, vec_c0);
                Point checkpoint1 = Intersection.LineToPlane(new Tekla.Structures.Geometry3d.Line(beBegin, beEnd), sectionMinus);

                GeometricPlane sectionMinus2 = new GeometricPlane(pointInter21, newvecX2, vec_c2);
                Point checkpoint2 = Intersection.LineToPlane(new Tekla.Structures.Geometry3d.Line(afBegin, afEnd), sectionMinus2);


                // The list order is before pipe, connector, after pipe. The after pipe is still
                // appended when no connector is made.
                con.partsForConnection.Add(beCut);



                if (menuChoice == ConnectionType.ConcreteCurve)
                {

                    Beam connectingBeam = new Beam(checkpoint1, checkpoint2);


                    Part newpart2 = connectingBeam;

                    // Profile and material data come from the thicker floor's pipe and are copied
                    // before Insert, so the new part is created with them.
                    CopyPartDataByThickness(beforeFloor.thickness, afterFloor.thickness, ref newpart2, ref beCut, ref afCut);

                    connectingBeam.Insert();

                    con.partsForConnection.Add(connectingBeam);

                    // The marker is set after Insert, on the part that now exists in the model.
                    connectingBeam.SetUserProperty("BAR_SYMBOL", 1);
                }
                else
                {
                    PolyBeam curveBeam = new PolyBeam();

                    // This is the average height of the two axis cut points. The bend's middle
                    // vertex sits above the local origin, which is the plan corner, at that
                    // height.
                    double midY = (checkpoint1.Z + checkpoint2.Z) / 2;

                    Tekla.Structures.Model.ContourPoint cp1 = new Tekla.Structures.Model.ContourPoint(moveOrigPoint, null);
                    // The rounding radius equals myOffset, the same radius used for dist2, so the
                    // arc meets the straight legs at the tangent points cp1 and cp3.
                    Tekla.Structures.Model.ContourPoint cp2 = new Tekla.Structures.Model.ContourPoint(new Point(0, 0, midY), new Chamfer(myOffset, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
                    Tekla.Structures.Model.ContourPoint cp3 = new Tekla.Structures.Model.ContourPoint(moveHeadPoint, null);

                    curveBeam.AddContourPoint(cp1);
                    curveBeam.AddContourPoint(cp2);
                    curveBeam.AddContourPoint(cp3);

                    Part newpart3 = curveBeam;

                    CopyPartDataByThickness(beforeFloor.thickness, afterFloor.thickness, ref newpart3, ref beCut, ref afCut);

                    curveBeam.Insert();


                    con.partsForConnection.Add(curveBeam);


                    curveBeam.SetUserProperty("BAR_SYMBOL", 1);
                }
            }





            con.partsForConnection.Add(afCut);

            // The saved plane is restored on both paths, and both pipes are reselected so they
            // reflect the inserted cuts.
            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(currentTransformationPlane);
            beCut.Select();
            afCut.Select();


        }
        void GetEndPoints(Part part, ref T3D.Point pt1, ref Point pt2, bool reverse)
        {
            // This returns the horizontal run of a pipe; reverse swaps which end is pt1.
            if (part.ToString() == "Tekla.Structures.Model.PolyBeam")
            {

                PolyBeam polb1 = part as PolyBeam;


                // Select loads the contour from the model. The first three contour points are then
                // read, so at least three must exist.
                polb1.Select();
                ArrayList polArray = polb1.Contour.ContourPoints;


                Tekla.Structures.Model.ContourPoint c0 = polArray[0] as Tekla.Structures.Model.ContourPoint;

                Tekla.Structures.Model.ContourPoint c1 = polArray[1] as Tekla.Structures.Model.ContourPoint;

                Tekla.Structures.Model.ContourPoint c2 = polArray[2] as Tekla.Structures.Model.ContourPoint;

                // If the first two points share X and Y, the first leg is vertical and the run is
                // c1 to c2.
                if (cs_net_lib.Compare.EQ(c0.X, c1.X))
                {

                    if (cs_net_lib.Compare.EQ(c0.Y, c1.Y))
                    {

                        if (reverse)
                        {
                            pt1 = new Point(c2.X, c2.Y, c2.Z);

                            pt2 = new Point(c1.X, c1.Y, c1.Z);
                        }
                        else
                        {
                            pt1 = new Point(c1.X, c1.Y, c1.Z);

                            pt2 = new Point(c2.X, c2.Y, c2.Z);
                        }
                    }
                }
                // If the last two points share X and Y, the run is c0 to c1, and this result wins
                // when both tests hold. If neither holds, pt1 and pt2 keep the values passed in.
                if (cs_net_lib.Compare.EQ(c1.X, c2.X) && cs_net_lib.Compare.EQ(c1.Y, c2.Y))
                {
                    if (reverse)
                    {
                        pt1 = new Point(c1.X, c1.Y, c1.Z);

                        pt2 = new Point(c0.X, c0.Y, c0.Z);
                    }
                    else
                    {
                        pt1 = new Point(c0.X, c0.Y, c0.Z);

                        pt2 = new Point(c1.X, c1.Y, c1.Z);
                    }
                }
            }
            else
            {
                // Any part other than a PolyBeam is read as a Beam, using its start and end
                // points.
                Beam b1 = part as Beam;
                if (reverse)
                {
                    pt1 = b1.EndPoint;

                    pt2 = b1.StartPoint;
                }
                else
                {
                    pt1 = b1.StartPoint;

                    pt2 = b1.EndPoint;
                }
            }
        }
        void CopyPartDataByThickness(double beforeFloorHeight, double afterFloorHeight, ref Part newPart, ref Part beforePipe, ref Part afterPipe)
        {

            // The arguments are floor thicknesses, and ties go to the before pipe. For example,
            // 250 versus 200 copies from the before pipe, while 200 versus 250 copies from the
            // after pipe.
            if (beforeFloorHeight >= afterFloorHeight)
            {
                cs_net_lib.Model.CopyPartData(newPart, beforePipe);
            }
            else
            {
                cs_net_lib.Model.CopyPartData(newPart, afterPipe);
            }

        }

        private void InsertFitting(Point origP, Vector guideVector, Vector normalVector, Tekla.Structures.Model.Part part)
        {
            // The plane's origin and axes are given in the current work plane. The fitting ends
            // the part at the plane spanned by the two axes.
            Tekla.Structures.Model.Fitting fitt = new Tekla.Structures.Model.Fitting();
            fitt.Plane = new Tekla.Structures.Model.Plane();
            fitt.Plane.Origin = new T3D.Point(origP);
            fitt.Plane.AxisX = new Vector(guideVector);
            fitt.Plane.AxisY = new Vector(normalVector);
            fitt.Father = part;
            fitt.Insert();

        }
        private void InsertCutPlane(Point origP, Vector guideVector, Vector normalVector, Tekla.Structures.Model.Part part)
        {
            // This works like InsertFitting but adds a cut plane to the part instead of a fitting.
            Tekla.Structures.Model.CutPlane cutOrig = new Tekla.Structures.Model.CutPlane();
            cutOrig.Plane = new Tekla.Structures.Model.Plane();
            cutOrig.Plane.Origin = new T3D.Point(origP);
            cutOrig.Plane.AxisX = new Vector(guideVector);
            cutOrig.Plane.AxisY = new Vector(normalVector);
            cutOrig.Father = part;
            cutOrig.Insert();
        }

        private void BuildPlanarConnection(LevelChange beforeFloor, LevelChange afterFloor, ref Connections con)
        {


            // Both pipes are fitted to one plane through the corner, placed along the bisector of
            // their runs, and no connecting part is created.
            Point origP1 = new Point();
            Point origP2 = new Point();

            Point origP3 = new Point();
            Point origP4 = new Point();

            Point origP5 = new Point();
            Point origP6 = new Point();
            Point origP7 = new Point();
            Point origP8 = new Point();

            Part beforepart = beforeFloor.cuttedPipe;

            bool reverse1 = beforeFloor.reverse;

            // Two point pairs are filled for each pipe. For the after pipe, the second pair is
            // passed as origP8 then origP7, the reverse of the before pipe's order.
            GetPartEndPoints(beforepart, ref origP1, ref origP2, reverse1, ref origP5, ref origP6);

            Part afterpart = afterFloor.cuttedPipe;

            bool reverse2 = afterFloor.reverse;

            GetPartEndPoints(afterpart, ref origP3, ref origP4, reverse2, ref origP8, ref origP7);



            // As in BuildConnection, a vertical plane through the before pipe locates the plan
            // corner on the after pipe's axis.
            Point middlePoint = new Point(origP1.X, origP1.Y, origP1.Z + 100);



            Tekla.Structures.Geometry3d.Line v2 = new Tekla.Structures.Geometry3d.Line(origP3, origP4);


            GeometricPlane geometricPlane = new GeometricPlane(origP1, new Vector(origP2 - origP1), new Vector(middlePoint - origP1));
            Point intersectionPoint = Intersection.LineToPlane(v2, geometricPlane);




            // The two 500-long directions are laid off from the corner, so their tips' midpoint
            // gives the bisector direction.
            Vector vecX = new Vector(origP6 - origP5);
            vecX.Normalize(500);

            Point pieceLine2_p1 = new Point(intersectionPoint.X + vecX.X, intersectionPoint.Y + vecX.Y, intersectionPoint.Z + vecX.Z);


            Vector vecX0 = new Vector(origP8 - origP7);
            vecX0.Normalize(500);



            Point pieceLine1_p1 = new Point(intersectionPoint.X + vecX0.X, intersectionPoint.Y + vecX0.Y, intersectionPoint.Z + vecX0.Z);

            Point halfMidPoint = new Point((pieceLine1_p1.X + pieceLine2_p1.X) / 2, (pieceLine1_p1.Y + pieceLine2_p1.Y) / 2, (pieceLine1_p1.Z + pieceLine2_p1.Z) / 2);

            Vector guideLineVector = new Vector(halfMidPoint - intersectionPoint);
            // Adding 100 to Z and crossing with the guide line equals crossing world up with it.
            // Since (g + 100z) × g = 100 z × g, the result is a horizontal vector perpendicular to
            // the bisector in plan.
            Vector normalVector = new Vector(halfMidPoint.X - intersectionPoint.X, halfMidPoint.Y - intersectionPoint.Y, halfMidPoint.Z - intersectionPoint.Z + 100);
            normalVector = normalVector.Cross(guideLineVector);




            // Begin receives the corner, the bisector and that perpendicular. The fittings between
            // Begin and End are given with the origin and fixed axes.
            setPlane.Begin(intersectionPoint, guideLineVector, normalVector);



            beforepart.Select();
            afterpart.Select();

            // Both fittings lie in the same plane through the origin, spanned by the X and Z
            // directions. Both axes are negated for the before pipe, so the two fittings face
            // opposite ways.
            InsertFitting(new Point(0, 0, 0), new Vector(-1000, 0, 0), new Vector(0, 0, -1000), beforepart);
            InsertFitting(new Point(0, 0, 0), new Vector(1000, 0, 0), new Vector(0, 0, 1000), afterpart);

            con.partsForConnection.Add(beforepart);

            con.partsForConnection.Add(afterpart);


            setPlane.End();



            // Both pipes are reselected after End so they reflect the inserted fittings.
            beforepart.Select();

            afterpart.Select();


        }


    }
}
