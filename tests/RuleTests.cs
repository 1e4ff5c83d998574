/*
 * Calls the plug-in's private steps one at a time through reflection, each on a model or data
 * built for just that rule, and checks the result left in the args array, the model, the plug-in's
 * data or the printed output. Tests are grouped by the part of the plug-in that each method
 * belongs to. Results are read back from the same args array, since ref parameters come back
 * there. ConnectionType values are made from their names because the enum is not public.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CS_Tubes_in_floor_slabs_Net_m063;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

namespace Tests
{
    /// <summary>The rules, branches and error paths that the run rests on, by the plug-in's parts.</summary>
    public class RuleTests : Host
    {
        // StructuresDataPlugin

        [Fact]
        public void SetInputObjects_NoInputOrAnUnknownIdIsInvalid_APartIsSelected()
        {
            Beam pipe = Pipe(0, 1000);
            StructuresDataPlugin data = (StructuresDataPlugin)Data(Plugin());
            // An empty input list leaves the data invalid.
            data.SetInputObjects(new List<PluginBase.InputDefinition>());
            Assert.False(data.isInputValid);
            data = (StructuresDataPlugin)Data(Plugin());
            // No object has id 9999, so selecting it fails and the data must stay invalid.
            data.SetInputObjects(new List<PluginBase.InputDefinition> { new PluginBase.InputDefinition(new Identifier(9999)) });
            Assert.False(data.isInputValid);
            data = (StructuresDataPlugin)Data(Plugin());
            data.SetInputObjects(new List<PluginBase.InputDefinition> { new PluginBase.InputDefinition(pipe.Identifier) });
            Assert.True(data.isInputValid);
            // The selected object is compared by id rather than by reference.
            Assert.Equal(pipe.Identifier.ID, data.selectedObject.Identifier.ID);
        }

        [Fact]
        public void DefaultAssignment_ResetsOnlyThePlaneAndSlopeChoices()
        {
            // In a fresh plug-in's data, the plane and first slope choices are reset to 0, while
            // j_slopesCB2, e_start and resultClass keep the unset markers int.MinValue,
            // -2147483648.0 and the empty string.
            StructuresDataPlugin data = (StructuresDataPlugin)Data(Plugin());
            Assert.Equal(0, data.positionPlaneCB);
            Assert.Equal(0, data.j_slopesCB1);
            Assert.Equal(int.MinValue, data.j_slopesCB2);
            Assert.Equal(-2147483648.0, data.e_start);
            Assert.Equal("", data.resultClass);
        }

        // CSTubesinfloorslabsNetm063Plugin.cs

        [Fact]
        public void ApplyThicknessDefaults_StartFromFirstPipe_EndFromLast_InOutFromThickest_SetValuesKept()
        {
            // Only wl (15) and sCBdownMid (7) are set; every other value starts unset.
            PluginBase plugin = Plugin("sCBdownMid=7", "wl=15");
            // With thicknesses 10, 30 and 20, the first pipe is 10, the last is 20 and the
            // thickest is 30; the expected start values 20 and 10, end values 40 and 20, and
            // in/out widths 60 are what the rule gives for those, while sCBdownMid keeps its set
            // 7.
            Call(plugin, "ApplyThicknessDefaults", Thick(10, 30, 20));
            StructuresDataPlugin data = (StructuresDataPlugin)Data(plugin);
            Assert.Equal(new double[] { 20, 7, 10, 40, 20 }, new double[] { data.sCBdownTop, data.sCBdownMid, data.rValue, data.eCBdownTop, data.rValueEnd });
            // A set wl also gives wr its value of 15, while the inner and outer widths still fall
            // back to 60.
            Assert.Equal(new double[] { 15, 15, 60, 60 }, new double[] { data.wl, data.wr, data.wlIn, data.wrOut });
            plugin = Plugin("wr=12");
            Call(plugin, "ApplyThicknessDefaults", Thick(10, 30, 20));
            // The copy works the other way too: a set wr of 12 fills the unset wl.
            Assert.Equal(12, ((StructuresDataPlugin)Data(plugin)).wl);
            plugin = Plugin();
            Call(plugin, "ApplyThicknessDefaults", Thick(10, 30, 20));
            // With neither set, both fall back to 60.
            Assert.Equal(new double[] { 60, 60 }, new double[] { ((StructuresDataPlugin)Data(plugin)).wl, ((StructuresDataPlugin)Data(plugin)).wr });
        }

        [Fact]
        public void ComputeSlabLimits_KeepsTheSlabOfTheHighestTopAndLowestBottom_AndPromptsWhenOneIsDropped()
        {
            // Three slabs of different heights and thicknesses lie along one pipe.
            ContourPlate first = Slab(0, 1000, 2900, 200);
            ContourPlate second = Slab(1000, 2000, 2875, 250);
            ContourPlate lower = Slab(2000, 3000, 2700, 200);
            PluginBase plugin = Plugin();
            Call(plugin, "InitializeLocalization");
            Pipes pipe = new Pipes(Pipe(0, 3000), false);
            pipe.slabs.AddRange(new object[] { first, second, lower });
            List<Pipes> pipes = new List<Pipes> { pipe };
            // The first pass must drop slabs and print 947, leaving only the second slab in the
            // list.
            Assert.Contains("947", Output(() => Call(plugin, "ComputeSlabLimits", pipes)));
            Assert.Equal(new int[] { second.Identifier.ID }, pipe.slabs.Cast<Part>().Select(slab => slab.Identifier.ID));
            // A second pass over the single remaining slab drops nothing and prints no 947.
            Assert.DoesNotContain("947", Output(() => Call(plugin, "ComputeSlabLimits", pipes)));
        }

        // .2

        [Fact]
        public void ReadConnectionFile_SplitsOnSpacesAndTabs_AnEmptyLineGivesAnEmptyRow()
        {
            string file = Path.GetTempFileName();
            // Tabs, double spaces and a leading tab all separate items; the blank line must become
            // an empty row, and the final newline must add no extra row.
            File.WriteAllText(file, "P 80\t100  1 4\n\n\tQ  5\n");
            object[] args = { new ArrayList(), file };
            // The rows come back through the ArrayList in args[0].
            Call(Plugin(), "ReadConnectionFile", args);
            File.Delete(file);
            Assert.Equal(new string[][] { new[] { "P", "80", "100", "1", "4" }, new string[0], new[] { "Q", "5" } },
                         ((ArrayList)args[0]).Cast<List<string>>().Select(row => row.ToArray()));
        }

        [Fact]
        public void CalculateBendAngle_IsInPlan_180ForAStraightRun_90ForACorner()
        {
            // The second segment rises 500 in Z, yet the angle written to args[4] stays exactly
            // 180, so heights play no part; turning that segment to run along Y gives 90.
            object[] straight = { new Point(1000, 0, 0), new Point(0, 0, 0), new Point(1000, 0, 0), new Point(2000, 0, 500), 0.0 };
            Call(Plugin(), "CalculateBendAngle", straight);
            Assert.Equal(180, (double)straight[4], 6);
            object[] corner = { new Point(1000, 0, 0), new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 1000, 0), 0.0 };
            Call(Plugin(), "CalculateBendAngle", corner);
            Assert.Equal(90, (double)corner[4], 6);
        }

        [Fact]
        public void CreateConnectionsFromRules_TakesTheFirstMatchingRow_SkippingShortAndUnreadableRows()
        {
            // Both pieces have profile P, so rows written for another profile must not match.
            LevelChange before = new LevelChange { cuttedPipe = Pipe(0, 1000, profile: "P") };
            LevelChange after = new LevelChange { cuttedPipe = Pipe(1000, 2000, profile: "P") };
            ArrayList rows = new ArrayList();
            // Rows are tried in order: one too short, one with an unparsable number, one with the
            // wrong profile, one whose angle range of 0 to 10 excludes 90, one with a different
            // fourth column, and then two rows that both match.
            foreach (string row in new[] { "P 80", "P x 100 1 7 unreadable", "Q 80 100 1 7 otherProfile", "P 0 10 1 7 otherAngle", "P 80 100 2 7 otherSlope", "P 80 100 1 7 first", "P 80 100 1 7 second" })
            {
                rows.Add(row.Split(' ').ToList());
            }
            // The joint angle is 90 and j_slopesCB2 is 0; the last column of the chosen row
            // becomes the attributes file of the connection that is made.
            Call(Plugin("j_slopesCB2=0"), "CreateConnectionsFromRules", before, after, rows, 90.0, new Connections());
            // Exactly one connection must exist, made from the first matching row and not the
            // second.
            Assert.Equal(new[] { "first" }, AllObjects().OfType<Connection>().Select(connection => connection.AttributesFile));
        }

        // .3

        [Fact]
        public void GetEndPoints_OfABeamAndOfAPolyBeam_PlainAndReversed()
        {
            Beam beam = Pipe(0, 1000);
            Assert.Equal(new[] { beam.StartPoint, beam.EndPoint }, EndPoints(beam, false));
            // Reversing swaps the two points.
            Assert.Equal(new[] { beam.EndPoint, beam.StartPoint }, EndPoints(beam, true));
            PolyBeam polyBeam = new PolyBeam();
            foreach (Point point in new[] { new Point(0, 0, 500), new Point(0, 0, 0), new Point(1000, 0, 0) })
            {
                polyBeam.AddContourPoint(new ContourPoint(point, null));
            }
            polyBeam.Insert();
            // For the poly beam, the expected ends are the second and last contour points, (0,0,0)
            // and (1000,0,0), not the first point raised to 500.
            Assert.Equal(new[] { new Point(0, 0, 0), new Point(1000, 0, 0) }, EndPoints(polyBeam, false));
            Assert.Equal(new[] { new Point(1000, 0, 0), new Point(0, 0, 0) }, EndPoints(polyBeam, true));
        }

        [Fact]
        public void MarkBeams_MarksTheBeamsItIsGiven()
        {
            Beam beam = Pipe(0, 1000);
            ContourPlate slab = Slab(0, 1000);
            // The method is handed every object in the model, and only the beam must get the mark.
            Call(Plugin(), "MarkBeams", new Model().GetModelObjectSelector().GetAllObjects());
            int beamMark = 0;
            int slabMark = 0;
            new Model().SelectModelObject(beam.Identifier).GetUserProperty("BAR_SYMBOL", ref beamMark);
            new Model().SelectModelObject(slab.Identifier).GetUserProperty("BAR_SYMBOL", ref slabMark);
            // Both marks are read from fresh selections, so they must have been written to the
            // model: 1 on the beam and 0 on the slab.
            Assert.Equal(new[] { 1, 0 }, new[] { beamMark, slabMark });
        }

        [Fact]
        public void BuildConnection_AtACornerOfThickPipesWhereTheFirstProbesMiss_ProbesTheOtherSides()
        {
            // Two D400 pipes meet at a right angle at (0,1500,2900): the first runs along X and
            // ends there, and the second leaves along Y.
            Beam before = Pipe(-1000, 0, profile: "D400");
            Beam after = new Beam(new Point(0, 1500, 2900), new Point(0, 2500, 2900));
            after.Profile.ProfileString = "D400";
            after.Insert();
            // The pieces are 200 thick and 300 is passed as the fourth argument; args[4] collects
            // the parts made for the connection.
            object[] args = { new LevelChange { cuttedPipe = before, thickness = 200 }, new LevelChange { cuttedPipe = after, thickness = 200 }, ConnectionType("ConcreteCurve"), 300.0, new Connections() };
            Call(Plugin(), "BuildConnection", args);
            Assert.Equal(3, ((Connections)args[4]).partsForConnection.Count);
            // Three connection parts and two cut planes are expected once the probes on the other
            // sides have found the pipes.
            Assert.Equal(2, AllObjects().OfType<CutPlane>().Count());
        }

        // .5

        [Fact]
        public void CopyLevelValues_TakesFromBothSides_OrFillsTheShortSideFromTheOther()
        {
            // With two values from each side, 1 and 2 come from down and 8 and 9 from the end of
            // up; when down has one value, up's 7 fills its place, and when up has one, down's 3
            // fills the gap before 9.
            Assert.Equal(new double[] { 1, 2, 8, 9 }, CopyLevels(new double[] { 1, 2, 3 }, new double[] { 7, 8, 9 }));
            Assert.Equal(new double[] { 1, 7, 8, 9 }, CopyLevels(new double[] { 1 }, new double[] { 7, 8, 9 }));
            Assert.Equal(new double[] { 1, 2, 3, 9 }, CopyLevels(new double[] { 1, 2, 3 }, new double[] { 9 }));
        }

        [Fact]
        public void ComputeInterpolatedLevels_WithNoEdgeValues_GoesByTheLengthWalked()
        {
            ArrayList groups = new ArrayList();
            for (int index = 0; index < 3; index++)
            {
                // There are three groups, each holding one piece 250 long.
                groups.Add(List(new LevelChange { cuttedPipe = new Beam(new Point(0, 0, 0), new Point(250, 0, 0)) }));
            }
            // The level runs from 10 to 20 over a length of 1000, with empty edge-value lists; the
            // output goes to args[9].
            object[] args = { groups, new ArrayList(), 10.0, new List<double>(), new List<double>(), 20.0, 1000.0, 1, 1, new List<double>() };
            Call(Plugin(), "ComputeInterpolatedLevels", args);
            // After 250 walked, the level is 10 + 10 × 250 / 1000 = 12.5; after 500 walked it is
            // 15.
            Assert.Equal(new double[] { 12.5, 15 }, (List<double>)args[9]);
        }

        [Fact]
        public void GetSlopeOffset_IsHalfTheHeightDownOrUp_OrNone()
        {
            PluginBase plugin = Plugin();
            double[] offsets = new double[4];
            for (int choice = 0; choice < 4; choice++)
            {
                ((StructuresDataPlugin)Data(plugin)).j_slopesCB2 = choice;
                // With a height of 200, choices 0 to 3 give -100, 0, 100 and 0: half the height
                // down, none, half the height up, none.
                offsets[choice] = (double)Call(plugin, "GetSlopeOffset", 200.0);
            }
            Assert.Equal(new double[] { -100, 0, 100, 0 }, offsets);
        }

        [Fact]
        public void SortPipeCuts_RunsAReversedPipesPiecesFromItsEnd()
        {
            // A reversed pipe whose pieces start at 300, 100 and 200 must come out in falling
            // start X, running from the pipe's end back.
            Pipes pipe = new Pipes(new Beam(), true);
            foreach (double x in new double[] { 300, 100, 200 })
            {
                pipe.cuttedPipes.Add(new Beam(new Point(x, 0, 0), new Point(x + 50, 0, 0)));
            }
            Call(Plugin(), "SortPipeCuts", new List<Pipes> { pipe });
            Assert.Equal(new double[] { 300, 200, 100 }, pipe.cuttedPipes.Cast<Beam>().Select(piece => piece.StartPoint.X));
        }

        [Fact]
        public void ProjectPipesToLevel_KeepsThePiecesChainedFromTheRunStart_AndDropsADetachedOne()
        {
            // The pieces lie along X from 0: the one at 1100 starts 100 after the first ends, and
            // the one at 2200 starts 600 after that; they are added out of order.
            Pipes pipe = new Pipes(Pipe(0, 3000), false);
            Beam first = Pipe(0, 1000);
            Beam chained = Pipe(1100, 1600);
            Beam detached = Pipe(2200, 3000);
            pipe.cuttedPipes.AddRange(new object[] { chained, detached, first });
            Call(Plugin(), "ProjectPipesToLevel", new List<Pipes> { pipe }, 2900.0);
            // Only the first and the chained piece stay, in order from the start of the run.
            Assert.Equal(new object[] { first, chained }, pipe.cuttedPipes.ToArray());
        }

        // .6

        [Fact]
        public void ExtendSegment_MovesBothEndsOutward()
        {
            // Each end moves 5 along the segment, away from the other end: 0 becomes -5 and 100
            // becomes 105.
            object[] args = { new Point(0, 0, 0), new Point(100, 0, 0), 5.0 };
            Call(Plugin(), "ExtendSegment", args);
            Assert.Equal(new[] { new Point(-5, 0, 0), new Point(105, 0, 0) }, new[] { (Point)args[0], (Point)args[1] });
        }

        [Fact]
        public void RemoveDuplicateParts_RemovesOnlyTheFirstPartWithTheSameId()
        {
            Beam pipe = Pipe(0, 1000);
            ContourPlate slab = Slab(0, 1000);
            // These are two separate selections of the same pipe; the second list holds the slab
            // and both copies.
            ModelObject secondCopy = new Model().SelectModelObject(pipe.Identifier);
            object[] args = { List(pipe), List(slab, new Model().SelectModelObject(pipe.Identifier), secondCopy) };
            Call(Plugin(), "RemoveDuplicateParts", args);
            // Only the first copy of the pipe is removed; the later copy with the same id stays.
            Assert.Equal(new object[] { slab, secondCopy }, ((ArrayList)args[1]).ToArray());
        }

        // .7

        [Fact]
        public void RemoveDuplicatePoints_AndMergeEndpointPoints_KeepOnlyDistinctAndMatchingEnds()
        {
            // Points 0.005 and 0.001 from the origin count as the origin, so only (0,0,0) and
            // (5,0,0) remain, in the order first seen.
            object[] args = { List(new Point(0, 0, 0), new Point(0.005, 0, 0), new Point(5, 0, 0), new Point(0, 0, 0.001)) };
            Call(Plugin(), "RemoveDuplicatePoints", args);
            Assert.Equal(new object[] { new Point(0, 0, 0), new Point(5, 0, 0) }, ((ArrayList)args[0]).ToArray());
            args = new object[] { List(new Point(0, 0, 0), new Point(50, 0, 0), new Point(100, 0, 0)), List(new Point(100.1, 0, 0), new Point(-500, 0, 0)) };
            // Of 0, 50 and 100, only 100 has a match in the second list, at 100.1; the point at
            // -500 matches nothing.
            Call(Plugin(), "MergeEndpointPoints", args);
            Assert.Equal(new object[] { new Point(100, 0, 0) }, ((ArrayList)args[0]).ToArray());
        }

        [Fact]
        public void CutPipesAcrossSlabs_MakesThePieceBetweenTheFacesAtTheChosenHeight_NoneOf026OrShorter()
        {
            // The pipe runs from -1000 to 5000, across a slab from 0 to 4000 and one that is only
            // 0.2 wide.
            Pipes pipe = new Pipes(Pipe(-1000, 5000), false);
            pipe.slabs.AddRange(new object[] { Slab(0, 4000), Slab(4500, 4500.2) });
            // Plane choice 1 with a position number of 50 sets the piece's height, and class 99
            // must go to the piece that is made.
            Call(Plugin("positionPlaneCB=1", "positionNumber=50", "resultClass=99"), "CutPipesAcrossSlabs", new List<Pipes> { pipe }, 0.0);
            // The piece is read again from the model, so the checks see what was inserted.
            Beam piece = (Beam)new Model().SelectModelObject(((Beam)Assert.Single(pipe.cuttedPipes)).Identifier);
            Assert.Equal("99", piece.Class);
            // The piece must span exactly the slab's faces at X 0 and 4000 and lie flat at the
            // expected height, and the narrow slab must give no piece.
            Assert.Equal(new[] { 0, 4000, 2949.74, 2949.74 }, new[] { piece.StartPoint.X, piece.EndPoint.X, piece.StartPoint.Z, piece.EndPoint.Z }.Select(value => Math.Round(value, 6)));
        }

        // .8

        [Fact]
        public void FindSlabsAlongPipes_ProbesEachEnd_AndStepsInwardFromAnEndThatFindsNone()
        {
            ContourPlate first = Slab(0, 1000);
            ContourPlate second = Slab(1000, 3000);
            Pipes pipe = new Pipes(Pipe(-300, 2700), false);
            // Height limits from 0 to 5000 admit both slabs, which lie at 2900.
            Call(Plugin("topLevelLimit=5000", "bottomLevelLimit=0"), "FindSlabsAlongPipes", new List<Pipes> { pipe }, List(first, second));
            // The end at 2700 lies over the second slab, while the start at -300 lies over none
            // and must step inward until it reaches the first slab, so the first slab comes second
            // in the list.
            Assert.Equal(new object[] { second, first }, pipe.slabs.ToArray());
        }

        [Fact]
        public void ApplyProfileCut_StartsTheCuttingBodyOutsideTheFaceItEntersBy()
        {
            ContourPlate slab = Slab(0, 1000);
            Pipes pipe = new Pipes(Pipe(0, 1000), false);
            pipe.slabs.Add(slab);
            foreach (string face in new[] { "Top", "Bottom" })
            {
                // The same pipe and slab are cut once from each face, along the vertical line at X
                // 500, Y 1500.
                Call(Plugin(), "ApplyProfileCut", pipe, 60.0, 40.0, 60.0, 1, new Point(500, 1500, 0), new Point(500, 1500, 2900), ConnectionType(face), new Point());
            }
            // The slab's faces are at 3000 and 2800: the Top body runs from 3001 down to 2960 and
            // the Bottom body from 2799 up to 2840, so each starts 1 outside its face and reaches
            // 40 in.
            Assert.Equal(new double[] { 3001, 2960, 2799, 2840 }, AllObjects().OfType<BooleanPart>().SelectMany(cut => new[] { ((Beam)cut.OperativePart).StartPoint.Z, ((Beam)cut.OperativePart).EndPoint.Z }));
        }

        [Fact]
        public void AddConnectedBeams_TakesABeamMetAtItsSecondEndReversed()
        {
            Beam first = Pipe(0, 1000);
            Beam second = Pipe(2000, 1000);
            PluginBase plugin = Plugin();
            object addPipes = ConnectionType("AddPipes");
            // The search starts at (1000,1500,2900) with 50 passed as the radius and excludes the
            // first beam by id; args[0] holds the point as it moves along the chain.
            object[] args = { new Point(1000, 1500, 2900), 50.0, List(first, second), first.Identifier.ID, new List<Pipes>(), addPipes, 0.0 };
            Call(plugin, "AddConnectedBeams", args);
            Pipes taken = Assert.Single((List<Pipes>)args[4]);
            Assert.Equal(second.Identifier.ID, taken.pipe.Identifier.ID);
            Assert.True(taken.reverse);
            // The second beam runs from 2000 to 1000, so it is met at its end point and taken
            // reversed, and the search point moves on to its far end at 2000.
            Assert.Equal(new Point(2000, 1500, 2900), (Point)args[0]);
        }

        // .9

        [Fact]
        public void Comparers_XDescending_FarthestFirst_StartXAscending()
        {
            ArrayList points = List(new Point(5, 0, 0), new Point(9, 0, 0), new Point(1, 0, 0));
            points.Sort(new CSTubesinfloorslabsNetm063Plugin.PointXDescendingComparer());
            Assert.Equal(new double[] { 9, 5, 1 }, points.Cast<Point>().Select(point => point.X));
            // From X 4 the points lie 5, 3 and 1 away, so farthest first gives 9, 1, 5.
            points.Sort(new CSTubesinfloorslabsNetm063Plugin.FarthestPointFirstComparer { startPoint = new Point(4, 0, 0) });
            Assert.Equal(new double[] { 9, 1, 5 }, points.Cast<Point>().Select(point => point.X));
            ArrayList beams = List(new Beam(new Point(5, 0, 0), new Point(0, 0, 0)), new Beam(new Point(1, 0, 0), new Point(0, 0, 0)));
            beams.Sort(new CSTubesinfloorslabsNetm063Plugin.BeamStartXComparer());
            // The beams sort by start X, rising.
            Assert.Equal(new double[] { 1, 5 }, beams.Cast<Beam>().Select(beam => beam.StartPoint.X));
        }

        [Fact]
        public void CollectPartsAndBeamsByClassAndName_EmptyFiltersTakeAll_NameAndMaterialFilter()
        {
            ContourPlate slab = Slab(0, 1000);
            ContourPlate otherSlab = Slab(1000, 2000);
            otherSlab.Material.MaterialString = "C25/30";
            Beam pipe = Pipe(0, 1000);
            // Empty class and name lists with an empty material take every part.
            Assert.Equal(new object[] { slab, otherSlab, pipe }, CollectParts(new int[0], new string[0], "", slab, otherSlab, pipe));
            Assert.Equal(new object[] { slab, otherSlab }, CollectParts(new int[0], new[] { "SLAB" }, "", slab, otherSlab, pipe));
            // Class 5 with material C30/37 keeps only the first slab, since the other slab was
            // changed to C25/30.
            Assert.Equal(new object[] { slab }, CollectParts(new[] { 5 }, new string[0], "C30/37", slab, otherSlab, pipe));
            Beam drain = Pipe(0, 1000, name: "DRAIN");
            Beam otherClass = Pipe(0, 1000);
            otherClass.Class = "4";
            // Class 3 drops the class 4 beam, adding the name PIPE also drops DRAIN, and the name
            // PIPE alone keeps both PIPE beams whatever their class.
            Assert.Equal(new object[] { pipe, drain }, CollectBeams(new[] { 3 }, new string[0], pipe, drain, otherClass));
            Assert.Equal(new object[] { pipe }, CollectBeams(new[] { 3 }, new[] { "PIPE" }, pipe, drain, otherClass));
            Assert.Equal(new object[] { pipe, otherClass }, CollectBeams(new int[0], new[] { "PIPE" }, pipe, drain, otherClass));
        }

        [Fact]
        public void GetAllBeamsAndSubAssemblies_GathersSecondariesMainPartAndSubAssemblies()
        {
            Beam main = Pipe(0, 1000);
            Beam secondary = Pipe(1000, 2000);
            Beam inSubAssembly = Pipe(2000, 3000);
            Tekla.Structures.Model.Assembly assembly = main.GetAssembly();
            assembly.Add(secondary);
            assembly.Add(inSubAssembly.GetAssembly());
            // Modify stores the added part and sub-assembly in the assembly before the method
            // reads it back.
            assembly.Modify();
            object[] args = { main.GetAssembly(), new ArrayList() };
            Call(Plugin(), "GetAllBeamsAndSubAssemblies", args);
            // The expected order is the secondary part, then the main part, then the parts of the
            // sub-assembly.
            Assert.Equal(new[] { secondary.Identifier.ID, main.Identifier.ID, inSubAssembly.Identifier.ID }, ((ArrayList)args[1]).Cast<Beam>().Select(beam => beam.Identifier.ID));
        }

        private static List<Pipes> Thick(params double[] thicknesses)
        {
            // These pipe runs carry only a thickness, which is all the thickness defaults read.
            return thicknesses.Select(thickness => new Pipes(new Beam(), false) { thickness = thickness }).ToList();
        }

        /// <summary>A value of the plug-in's private ConnectionType, by its name.</summary>
        private static object ConnectionType(string name)
        {
            return Enum.Parse(typeof(CSTubesinfloorslabsNetm063Plugin).GetNestedType("ConnectionType", BindingFlags.NonPublic), name);
        }

        private static IEnumerable<ModelObject> AllObjects()
        {
            // Walks every object in the model so tests can check what a method inserted.
            ModelObjectEnumerator objects = new Model().GetModelObjectSelector().GetAllObjects();
            while (objects.MoveNext())
            {
                yield return objects.Current;
            }
        }

        private static Point[] EndPoints(Part part, bool reverse)
        {
            object[] args = { part, new Point(), new Point(), reverse };
            // The two points are filled in place through args.
            Call(Plugin(), "GetEndPoints", args);
            return new[] { (Point)args[1], (Point)args[2] };
        }

        private static double[] CopyLevels(double[] down, double[] up)
        {
            // Two values are taken from each side, and args[5] receives the merged list.
            object[] args = { down.ToList(), up.ToList(), 2, 2, new ArrayList(), new List<double>() };
            Call(Plugin(), "CopyLevelValues", args);
            return ((List<double>)args[5]).ToArray();
        }

        private static object[] CollectParts(int[] classes, string[] names, string material, params object[] parts)
        {
            object[] args = { classes.ToList(), names.ToList(), material, List(parts), new ArrayList() };
            Call(Plugin(), "CollectPartsByClassAndName", args);
            return ((ArrayList)args[4]).ToArray();
        }

        private static object[] CollectBeams(int[] classes, string[] names, params object[] beams)
        {
            object[] args = { classes.ToList(), names.ToList(), List(beams), new ArrayList() };
            Call(Plugin(), "CollectBeamsByClassAndName", args);
            return ((ArrayList)args[3]).ToArray();
        }
    }
}
