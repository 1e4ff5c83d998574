/*
 * Works out where pipes pass through floor slabs and sets the heights of the cut pipe segments so
 * that each run slopes between the given levels. GetPartEndPoints chooses a part's working end
 * points. ProcessPipes stores four border points of each slab around a pipe. PlaceCuttingLevels
 * reads offsets and level lists from pluginData and sets up a plane. It then hands over to
 * BuildLevelChanges, which groups the cut segments by slab and passes them to ApplyBeamElevations
 * to write Z values. Throughout, setPlane is given points and objects, then Begin with an origin
 * and axes, then matching End and Remove calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using cs_net_lib;

using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Tekla.Structures.Geometry3d;
using CoordinateSystem = Tekla.Structures.Geometry3d.CoordinateSystem;
using Point = Tekla.Structures.Geometry3d.Point;


namespace CS_Tubes_in_floor_slabs_Net_m063
{
    public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase
    {
        /// <summary>
        /// Returns the part's two end points through startPoint and endPoint, and orders them into
        /// firstPoint and lastPoint by reverse. With reverse set, firstPoint is the start;
        /// otherwise the pair is swapped and firstPoint is the end.
        /// </summary>
        private void GetPartEndPoints(Part part, ref Point startPoint, ref Point endPoint, bool reverse, ref Point firstPoint, ref Point lastPoint)
        {
            // The part takes the PolyBeam branch only when its string form equals resource string
            // 1013; any other part is read as a Beam.
            bool isPolyBeam = part.ToString() == StringResourceLoader.GetString(1013);
            if (isPolyBeam)
            {
                PolyBeam polyBeam = part as PolyBeam;
                polyBeam.Select();
                // Reads contour points 0, 1 and 2, so the contour must hold at least three points.
                ArrayList contourPoints = polyBeam.Contour.ContourPoints;
                ContourPoint first = contourPoints[0] as ContourPoint;
                ContourPoint second = contourPoints[1] as ContourPoint;
                ContourPoint third = contourPoints[2] as ContourPoint;
                // If the first two contour points share X and Y, the first segment runs only along
                // Z, and the working segment becomes points 1 to 2. If neither check below
                // matches, startPoint and endPoint keep the values the caller passed in.
                if (Compare.EQ(first.X, second.X))
                {
                    if (Compare.EQ(first.Y, second.Y))
                    {
                        startPoint = new Point(second.X, second.Y, second.Z);
                        endPoint = new Point(third.X, third.Y, third.Z);
                    }
                }
                // If points 1 and 2 share X and Y, the last of the three segments runs only along
                // Z, and the working segment becomes points 0 to 1. This check runs after the one
                // above, so when both hold it wins.
                if (Compare.EQ(second.X, third.X) && Compare.EQ(second.Y, third.Y))
                {
                    endPoint = new Point(second.X, second.Y, second.Z);
                    startPoint = new Point(first.X, first.Y, first.Z);
                }
                // Gives the same mapping as the Beam branch below: reverse keeps start-to-end
                // order, and non-reverse swaps it.
                if (reverse)
                {
                    lastPoint = endPoint;
                    firstPoint = startPoint;
                    return;
                }
                firstPoint = endPoint;
                lastPoint = startPoint;
                return;
            }

            Beam beam = part as Beam;
            beam.Select();
            startPoint = beam.StartPoint;
            endPoint = beam.EndPoint;
            if (reverse)
            {
                firstPoint = startPoint;
                lastPoint = endPoint;
                return;
            }
            firstPoint = endPoint;
            lastPoint = startPoint;
        }

        /// <summary>
        /// Empties the cutOutBox list of every pipe, so no Pipes.Intersection entries from an
        /// earlier pass remain, and then reruns CutAllPipes on the whole list.
        /// </summary>
        private void ClearCutOutBoxes(ref List<Pipes> pipesList)
        {
            for (int index = 0; index < pipesList.Count; index++)
            {
                ArrayList cutOutBox = pipesList[index].cutOutBox;
                cutOutBox.Clear();
            }
            CutAllPipes(ref pipesList);
        }

        /// <summary>
        /// For every cut-out box of every pipe, finds four points on the slab along the pipe's line
        /// at a chosen height and appends them to that intersection's partBorderPoints.
        /// </summary>
        private void ProcessPipes(ref List<Pipes> pipesList)
        {
            for (int pipeIndex = 0; pipeIndex < pipesList.Count; pipeIndex++)
            {
                Pipes pipes = pipesList[pipeIndex];
                pipes.pipe.Select();
                Point pipeStart = new Point(pipes.pipe.StartPoint);
                Point pipeEnd = new Point(pipes.pipe.EndPoint);
                // The pipe's own end points are registered once for the whole box loop and removed
                // only after it.
                this.setPlane.AddPoints(new Point[]
				{
					pipeStart
				});
                this.setPlane.AddPoints(new Point[]
				{
					pipeEnd
				});
                for (int boxIndex = 0; boxIndex < pipes.cutOutBox.Count; boxIndex++)
                {
                    Pipes.Intersection intersection = pipes.cutOutBox[boxIndex] as Pipes.Intersection;
                    Part slab = intersection.slab;
                    slab.Select();
                    CoordinateSystem slabCoordinateSystem = slab.GetCoordinateSystem();
                    this.setPlane.AddModelObjects(new ModelObject[]
					{
						slab
					});
                    // The first Begin uses the slab origin with global X and Y directions. The
                    // slab solid below is measured after it.
                    this.setPlane.Begin(slabCoordinateSystem.Origin, new Vector(1000.0, 0.0, 0.0), new Vector(0.0, 1000.0, 0.0));
                    Solid solid = slab.GetSolid();
                    // The diagonal of the solid's bounding box is long enough to reach across the
                    // whole slab, so it is passed to ExtendSegment as the extension length.
                    double diagonal = Distance.PointToPoint(solid.MinimumPoint, solid.MaximumPoint);
                    double planeZ = 0.0;
                    int positionPlane = this.pluginData.positionPlaneCB;
                    Input.Def(ref this.pluginData.positionNumber, 0.0);
                    double positionOffset = this.pluginData.positionNumber;
                    // Chooses the cutting height from the bounding box. Example: with
                    // MinimumPoint.Z 0, MaximumPoint.Z 200 and positionNumber 20, case 0 gives 100
                    // + 20 = 120 (mid-height raised), case 1 gives 200 - 20 = 180 (below the top),
                    // and case 2 gives 0 + 20 = 20 (above the bottom). Any other value leaves 0.
                    switch (positionPlane)
                    {
                    case 0:
                        planeZ = (solid.MaximumPoint.Z + solid.MinimumPoint.Z) / 2.0 + positionOffset;
                        break;
                    case 1:
                        planeZ = solid.MaximumPoint.Z - positionOffset;
                        break;
                    case 2:
                        planeZ = solid.MinimumPoint.Z + positionOffset;
                        break;
                    }
                    Point lineStart = new Point(pipeStart);
                    Point lineEnd = new Point(pipeEnd);
                    // Lengthens the pipe line by the slab diagonal and then flattens it to planeZ,
                    // so the line crosses the slab fully at the chosen height.
                    this.ExtendSegment(ref lineStart, ref lineEnd, diagonal);
                    lineStart.Z = planeZ;
                    lineEnd.Z = planeZ;
                    CoordinateSystem pipeCoordinateSystem = intersection.cuttedPipe.GetCoordinateSystem();
                    // The cross product AxisY × AxisX points opposite to AxisX × AxisY. The new
                    // system keeps the pipe's X axis and uses that perpendicular as its Y axis.
                    Vector axisY = pipeCoordinateSystem.AxisY.Cross(pipeCoordinateSystem.AxisX);
                    CoordinateSystem lineCoordinateSystem = new CoordinateSystem(pipeCoordinateSystem.Origin, pipeCoordinateSystem.AxisX, axisY);
                    this.setPlane.AddPoints(new Point[]
					{
						lineStart
					});
                    this.setPlane.AddPoints(new Point[]
					{
						lineEnd
					});
                    this.setPlane.Begin(lineCoordinateSystem.Origin, lineCoordinateSystem.AxisX, lineCoordinateSystem.AxisY);
                    slab.Select();
                    // The solid is fetched again after the second Begin, and the intersections
                    // below come from this second solid, not the one used for the height.
                    solid = slab.GetSolid();
                    // Two lines run parallel to the pipe line, shifted 5 up and 5 down in Y. Each
                    // is intersected with the slab to find where it enters and leaves.
                    double sideOffset = 5.0;
                    Point upperStart = new Point(lineStart.X, lineStart.Y + sideOffset, lineStart.Z);
                    Point upperEnd = new Point(lineEnd.X, lineEnd.Y + sideOffset, lineEnd.Z);
                    Point lowerStart = new Point(lineStart.X, lineStart.Y - sideOffset, lineStart.Z);
                    Point lowerEnd = new Point(lineEnd.X, lineEnd.Y - sideOffset, lineEnd.Z);
                    ArrayList upperIntersections = solid.Intersect(upperStart, upperEnd);
                    ArrayList lowerIntersections = solid.Intersect(lowerStart, lowerEnd);
                    // Duplicates are removed before sorting so that the first and last entries are
                    // distinct crossings. Each list must still hold at least one point, or the
                    // indexing below fails.
                    this.RemoveDuplicatePoints(ref upperIntersections);
                    this.RemoveDuplicatePoints(ref lowerIntersections);
                    IComparer comparer = new CSTubesinfloorslabsNetm063Plugin.PointXDescendingComparer();
                    upperIntersections.Sort(comparer);
                    lowerIntersections.Sort(comparer);
                    // The points are ordered upper-first, lower-first, lower-last, upper-last by
                    // descending X. This order walks around the four corners as a closed loop, not
                    // crosswise.
                    ArrayList borderPoints = new ArrayList();
                    borderPoints.Add(upperIntersections[0]);
                    borderPoints.Add(lowerIntersections[0]);
                    borderPoints.Add(lowerIntersections[lowerIntersections.Count - 1]);
                    borderPoints.Add(upperIntersections[upperIntersections.Count - 1]);
                    intersection.partBorderPoints.AddRange(borderPoints);
                    foreach (Point borderPoint in borderPoints)
                    {
                        this.setPlane.AddPoints(new Point[]
						{
							borderPoint
						});
                    }
                    // Three End calls follow in order. The first comes after the border points are
                    // added, the second after the line points are removed, and the third after the
                    // slab is removed.
                    this.setPlane.End();
                    this.setPlane.RemovePoints(new Point[]
					{
						lineStart
					});
                    this.setPlane.RemovePoints(new Point[]
					{
						lineEnd
					});
                    this.setPlane.End();
                    this.setPlane.RemoveModelObjects(new ModelObject[]
					{
						slab
					});
                    this.setPlane.End();
                }
                this.setPlane.RemovePoints(new Point[]
				{
					pipeStart
				});
                this.setPlane.RemovePoints(new Point[]
				{
					pipeEnd
				});
            }
        }

        /// <summary>
        /// Resolves the start and end offsets, parses the right and left level lists, and sets a
        /// plane on the reference pipe and slab. It then runs BuildLevelChanges inside that plane.
        /// </summary>
        private void PlaceCuttingLevels(ref List<Pipes> pipesList, ref double elevation, double minDistance, Point startPoint, Point endPoint, ref ArrayList levelGroups, double tolerance)
        {
            Input.Def(ref this.pluginData.levelCB1, 0.0);
            Input.Def(ref this.pluginData.off_st, Constants.DEF);
            Input.Def(ref this.pluginData.off_end, Constants.DEF);
            double off_st = this.pluginData.off_st;
            double off_end = this.pluginData.off_end;
            // Constants.DEF is treated as "not given". If both offsets are missing, both become 0.
            // If only one is given, the other copies it; for example, off_st DEF and off_end 50
            // gives 50 for both.
            if (off_st == Constants.DEF && off_end == Constants.DEF)
            {
                off_st = 0.0;
                off_end = 0.0;
            }
            else if (off_st != Constants.DEF && off_end == Constants.DEF)
            {
                off_end = off_st;
            }
            else if (off_st == Constants.DEF && off_end != Constants.DEF)
            {
                off_st = off_end;
            }
            string rdl = this.pluginData.rdl;
            string ldl = this.pluginData.ldl;
            List<double> rightLevels = new List<double>();
            List<double> leftLevels = new List<double>();
            // rdl and ldl are text lists of numbers. They are parsed into rightLevels and
            // leftLevels, which BuildLevelChanges consumes.
            Input.ParseFloatList(rdl, ref rightLevels);
            Input.ParseFloatList(ldl, ref leftLevels);
            // The first pipe and its first slab are the reference. The pipe's first cut segment is
            // preferred, and the uncut pipe beam is used only when no cut segments exist.
            Pipes pipes = pipesList[0];
            Part part = pipes.slabs[0] as Part;
            Beam beam = new Beam();
            if (pipes.cuttedPipes.Count != 0)
            {
                beam = (pipes.cuttedPipes[0] as Beam);
            }
            else
            {
                beam = pipes.pipe;
            }
            this.setPlane.AddModelObjects(new ModelObject[]
			{
				part
			});
            this.setPlane.AddModelObjects(new ModelObject[]
			{
				beam
			});
            for (int pipeIndex = 0; pipeIndex < pipesList.Count; pipeIndex++)
            {
                Pipes currentPipes = pipesList[pipeIndex];
                for (int boxIndex = 0; boxIndex < currentPipes.cutOutBox.Count; boxIndex++)
                {
                    Pipes.Intersection intersection = currentPipes.cutOutBox[boxIndex] as Pipes.Intersection;
                    Point point = new Point();
                    // Every collision point of every cut-out box is registered with setPlane
                    // before Begin, along with the two end points.
                    for (int collisionIndex = 0; collisionIndex < intersection.collision.Count; collisionIndex++)
                    {
                        point = (intersection.collision[collisionIndex] as Point);
                        this.setPlane.AddPoints(new Point[]
						{
							point
						});
                    }
                }
            }
            this.setPlane.AddPoints(new Point[]
			{
				startPoint
			});
            this.setPlane.AddPoints(new Point[]
			{
				endPoint
			});
            Point origin = new Point();
            // The plane origin is the end where the run begins: EndPoint for a reversed pipe,
            // StartPoint otherwise. Its axes are the slab's X and Y axes.
            if (pipes.reverse)
            {
                origin = beam.EndPoint;
            }
            else
            {
                origin = beam.StartPoint;
            }
            this.setPlane.Begin(origin, part.GetCoordinateSystem().AxisX, part.GetCoordinateSystem().AxisY);
            this.BuildLevelChanges(elevation, pipesList, ref leftLevels, ref rightLevels, off_st, off_end, minDistance, startPoint, endPoint, ref levelGroups, tolerance);
            this.setPlane.End();
            this.setPlane.RemoveModelObjects(new ModelObject[]
			{
				part
			});
            this.setPlane.RemoveModelObjects(new ModelObject[]
			{
				beam
			});
            this.setPlane.RemovePoints(new Point[]
			{
				startPoint
			});
            this.setPlane.RemovePoints(new Point[]
			{
				endPoint
			});
        }

        /// <summary>
        /// Splits the cut pipe segments into groups of consecutive segments in the same slab. It
        /// then fills the level list through BuildCollisionPoints and applies the slopes with
        /// ApplyBeamElevations. levelGroups is appended to, not reset, before the empty groups are
        /// filtered out.
        /// </summary>
        private void BuildLevelChanges(double elevation, List<Pipes> pipesList, ref List<double> leftLevels, ref List<double> rightLevels, double offsetStart, double offsetEnd, double minDistance, Point startPoint, Point endPoint, ref ArrayList levelGroups, double tolerance)
        {
            this.AllValuesEqual(leftLevels, offsetStart);
            this.AllValuesEqual(rightLevels, offsetStart);
            List<double> levels = new List<double>();
            double totalLength = 0.0;
            ArrayList group = new ArrayList();
            for (int pipeIndex = 0; pipeIndex < pipesList.Count; pipeIndex++)
            {
                Pipes pipes = pipesList[pipeIndex];
                // A pipe with no cut-out boxes adds one LevelChange built from its first cut
                // segment to the current group, whatever slab that group is in.
                if (pipes.cutOutBox.Count == 0)
                {
                    LevelChange levelChange = new LevelChange();
                    levelChange.cuttedPipe = pipes.cuttedPipes[0] as Beam;
                    levelChange.reverse = pipes.reverse;
                    levelChange.slab = (pipes.slabs[0] as Part);
                    levelChange.thickness = pipes.thickness;
                    Beam beam = levelChange.cuttedPipe as Beam;
                    totalLength += Distance.PointToPoint(beam.StartPoint, beam.EndPoint);
                    group.Add(levelChange);
                }
                else
                {
                    for (int boxIndex = 0; boxIndex < pipes.cutOutBox.Count; boxIndex++)
                    {
                        Pipes.Intersection intersection = pipes.cutOutBox[boxIndex] as Pipes.Intersection;
                        // Segments join the current group while their slab Identifier matches the
                        // last change in it. A new slab closes the group.
                        if (group.Count != 0)
                        {
                            LevelChange lastChange = group[group.Count - 1] as LevelChange;
                            if (intersection.slab.Identifier == lastChange.slab.Identifier)
                            {
                                LevelChange sameSlabChange = new LevelChange();
                                sameSlabChange.cuttedPipe = intersection.cuttedPipe;
                                sameSlabChange.cuttedPipe.Select();
                                sameSlabChange.reverse = pipes.reverse;
                                sameSlabChange.slab = intersection.slab;
                                sameSlabChange.thickness = pipes.thickness;
                                sameSlabChange.collision.AddRange(intersection.collision);
                                totalLength += Distance.PointToPoint(pipes.pipe.StartPoint, pipes.pipe.EndPoint);
                                group.Add(sameSlabChange);
                            }
                            else
                            {
                                ArrayList singleGroup = new ArrayList();
                                LevelChange otherSlabChange = new LevelChange();
                                otherSlabChange.cuttedPipe = intersection.cuttedPipe;
                                otherSlabChange.cuttedPipe.Select();
                                otherSlabChange.reverse = pipes.reverse;
                                otherSlabChange.slab = intersection.slab;
                                otherSlabChange.thickness = pipes.thickness;
                                otherSlabChange.collision.AddRange(intersection.collision);
                                singleGroup.Add(otherSlabChange);
                                // Example: boxes in slabs A, A, B and C give groups [A, A], [B]
                                // and [C]. If B has exactly two collisions, it is added at once as
                                // its own group and an empty group follows. Otherwise B starts the
                                // next group and is closed when C arrives.
                                levelGroups.Add(group);
                                if (otherSlabChange.collision.Count == 2)
                                {
                                    levelGroups.Add(singleGroup);
                                }
                                group = new ArrayList();
                                if (otherSlabChange.collision.Count != 2)
                                {
                                    group.Add(otherSlabChange);
                                }
                            }
                        }
                        else
                        {
                            LevelChange firstChange = new LevelChange();
                            firstChange.cuttedPipe = intersection.cuttedPipe;
                            firstChange.reverse = pipes.reverse;
                            firstChange.cuttedPipe.Select();
                            firstChange.slab = intersection.slab;
                            firstChange.thickness = pipes.thickness;
                            firstChange.collision.AddRange(intersection.collision);
                            totalLength += Distance.PointToPoint(pipes.pipe.StartPoint, pipes.pipe.EndPoint);
                            group.Add(firstChange);
                        }
                    }
                }
            }
            // Closes the last open group. The filter below then drops any group left empty, such
            // as the one opened after a two-collision change.
            levelGroups.Add(group);
            ArrayList nonEmptyGroups = new ArrayList();
            for (int groupIndex = 0; groupIndex < levelGroups.Count; groupIndex++)
            {
                ArrayList currentGroup = levelGroups[groupIndex] as ArrayList;
                if (currentGroup.Count != 0)
                {
                    nonEmptyGroups.Add(currentGroup);
                }
            }
            levelGroups.Clear();
            levelGroups.AddRange(nonEmptyGroups);
            this.BuildCollisionPoints(ref levelGroups, offsetStart, leftLevels, offsetEnd, rightLevels, ref pipesList, startPoint, endPoint, minDistance, ref levels);
            this.ApplyBeamElevations(ref levelGroups, levels, elevation, tolerance);
        }

        /// <summary>
        /// Sets the final Z heights on every cut segment, group by group. Within a group, the
        /// height falls linearly from levels[groupIndex] to levels[groupIndex + 1], so levels must
        /// hold at least one more entry than there are groups.
        /// </summary>
        private void ApplyBeamElevations(ref ArrayList levelGroups, List<double> levels, double elevation, double tolerance)
        {
            // The current work plane is saved and a default TransformationPlane is set, so the
            // work below runs in global coordinates. The saved plane is restored at the end.
            TransformationPlane currentTransformationPlane = this.model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            TransformationPlane plane = new TransformationPlane();
            this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(plane);
            // The first change of the first group supplies the reference beam for the plane origin
            // and the slab for the base elevation.
            LevelChange levelChange = (levelGroups[0] as ArrayList)[0] as LevelChange;
            Beam beam = levelChange.cuttedPipe as Beam;
            beam.Select();
            Point origin = new Point();
            if (levelChange.reverse)
            {
                origin = beam.EndPoint;
            }
            else
            {
                origin = beam.StartPoint;
            }
            this.setPlane.Begin(origin, new Vector(1000.0, 0.0, 0.0), new Vector(0.0, 1000.0, 0.0));
            beam.Select();
            Part part = levelChange.slab;
            part.Select();
            Solid solid = part.GetSolid();
            int slopeType = this.pluginData.j_slopesCB1;
            Input.Def(ref this.pluginData.levelCB1, 0.0);
            double level = this.pluginData.levelCB1;
            // Sets the base elevation from the slab bounding box and levelCB1, overriding the
            // passed value. Example: with Z from 0 to 200 and level 50, case 0 gives 150, case 1
            // gives 50, and case 2 gives 50. Any other slopeType keeps the passed elevation.
            switch (slopeType)
            {
            case 0:
                elevation = solid.MaximumPoint.Z - level;
                break;
            case 1:
                elevation = (solid.MinimumPoint.Z + solid.MaximumPoint.Z) / 2.0 - level;
                break;
            case 2:
                elevation = solid.MinimumPoint.Z + level;
                break;
            }
            for (int groupIndex = 0; groupIndex < levelGroups.Count; groupIndex++)
            {
                double currentLevel = levels[groupIndex];
                double nextLevel = levels[groupIndex + 1];
                double levelDifference = currentLevel - nextLevel;
                ArrayList group = levelGroups[groupIndex] as ArrayList;
                double groupLength = 0.0;
                for (int changeIndex = 0; changeIndex < group.Count; changeIndex++)
                {
                    LevelChange change = group[changeIndex] as LevelChange;
                    Beam changeBeam = change.cuttedPipe as Beam;
                    groupLength = groupLength + Distance.PointToPoint(changeBeam.StartPoint, changeBeam.EndPoint) + change.addedLengthTotal;
                }
                // The slope is the level change divided by the group's total length, including
                // each change's addedLengthTotal. Example: levels 0 and -30 over 3000 give a slope
                // of 0.01, so a 1000-long segment drops 10. A group whose total length is zero
                // would divide by zero.
                double slope = levelDifference / groupLength;
                for (int changeIndex = 0; changeIndex < group.Count; changeIndex++)
                {
                    double addedDrop = 0.0;
                    LevelChange change = group[changeIndex] as LevelChange;
                    if (changeIndex == 0)
                    {
                        // Only the group's first segment takes an extra drop for its leading added
                        // length. This reads addedLength[0], so every first change needs at least
                        // one entry.
                        addedDrop = change.addedLength[0] * slope;
                    }
                    Beam pipeBeam = change.cuttedPipe as Beam;
                    pipeBeam.Select();
                    double drop = Distance.PointToPoint(pipeBeam.StartPoint, pipeBeam.EndPoint) * slope;
                    double slopeOffset = this.GetSlopeOffset(change.thickness);
                    // For a reversed pipe the run starts at EndPoint, so the two branches mirror
                    // each other with StartPoint and EndPoint swapped.
                    if (change.reverse)
                    {
                        change.cuttedPipe.Select();
                        // An added length below 0.26 is ignored, and the segment starts exactly at
                        // the current level.
                        if (changeIndex == 0 && change.addedLength[0] < 0.26)
                        {
                            pipeBeam.EndPoint.Z = elevation + slopeOffset + currentLevel;
                        }
                        else
                        {
                            pipeBeam.EndPoint.Z = elevation + slopeOffset + currentLevel - addedDrop;
                        }
                        // The last segment of the last group, or a last segment whose final added
                        // length is below 0.26, ends exactly on nextLevel. Any other segment ends
                        // at the current level minus its own drop.
                        if (changeIndex == group.Count - 1 && groupIndex == levelGroups.Count - 1)
                        {
                            pipeBeam.StartPoint.Z = elevation + slopeOffset + nextLevel;
                        }
                        else if (changeIndex == group.Count - 1 && change.addedLength[change.addedLength.Count - 1] < 0.26)
                        {
                            pipeBeam.StartPoint.Z = elevation + slopeOffset + nextLevel;
                        }
                        else
                        {
                            pipeBeam.StartPoint.Z = elevation + slopeOffset + currentLevel - drop;
                        }
                        // The running level falls by each segment's drop, so the next segment
                        // starts where this one ended. In the example, 0 becomes -10, then -20,
                        // and the group reaches -30.
                        currentLevel -= drop;
                        change.cuttedPipe.Modify();
                    }
                    else
                    {
                        change.cuttedPipe.Select();
                        if (changeIndex == 0 && change.addedLength[0] < 0.26)
                        {
                            pipeBeam.StartPoint.Z = elevation + slopeOffset + currentLevel;
                        }
                        else
                        {
                            pipeBeam.StartPoint.Z = elevation + slopeOffset + currentLevel - addedDrop;
                        }
                        if (changeIndex == group.Count - 1 && groupIndex == levelGroups.Count - 1)
                        {
                            pipeBeam.EndPoint.Z = elevation + slopeOffset + nextLevel;
                        }
                        else if (changeIndex == group.Count - 1 && change.addedLength[change.addedLength.Count - 1] < 0.26)
                        {
                            pipeBeam.EndPoint.Z = elevation + slopeOffset + nextLevel;
                        }
                        else
                        {
                            pipeBeam.EndPoint.Z = elevation + slopeOffset + currentLevel - drop;
                        }
                        currentLevel -= drop;
                        change.cuttedPipe.Modify();
                    }
                }
            }
            this.setPlane.End();
            this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(currentTransformationPlane);
        }
    }
}
