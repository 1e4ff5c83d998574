/*
 * Tekla Structures plugin that takes one picked beam, finds the pipe beams in that beam's
 * outermost assembly and the slab parts crossed by those pipes, and then cuts the slabs and pipes
 * where they meet. DefineInput stores the picked beam in pluginData. Run checks permission, then
 * RunLicensed runs a fixed pipeline: collect pipes and slabs, keep per pipe only the slabs at the
 * highest top level, classify crossing points, fill setting defaults from pipe thickness, and cut
 * either with one contour polybeam or separately at the start and end sides. Level work switches
 * the model's work plane to global and restores it afterwards, so Z values are global heights.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Tekla.Structures.Plugins;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Model;
using T3D = Tekla.Structures.Geometry3d;

using cs_net_lib;

namespace CS_Tubes_in_floor_slabs_Net_m063
{
    [Plugin("CS_Tubes_in_floor_slabs_Net_m063")]
    [PluginUserInterface("CS_Tubes_in_floor_slabs_Net_m063.CS_Tubes_in_floor_slabs_Net_m063Form")]
    public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase
    {
        /// <summary>
        /// Holds the dialog settings and the selected object; RunLicensed reads it, and
        /// ApplyThicknessDefaults writes fallback values back into it before the cutting steps read
        /// them.
        /// </summary>
        private CS_Tubes_in_floor_slabs_Net_m063.StructuresDataPlugin pluginData;
        /// <summary>
        /// Set by DefineInput; RunLicensed only passes the Run input to pluginData when this is
        /// still null, which is the case when DefineInput was not called on this instance.
        /// </summary>
        private List<InputDefinition> inputDefinitions;
        private readonly Tekla.Structures.Model.Model model = new Tekla.Structures.Model.Model();
        /// <summary>
        /// Bound to the same model as every other call here; RunLicensed uses it in a Begin,
        /// AddPoints, End sequence around the selected beam's coordinate system.
        /// </summary>
        private cs_net_lib.SetPlane setPlane;
        private static readonly string DefaultValue;
        private static readonly string DefaultUnit;
        private static readonly string ThirdStaticText;
        /// <summary>
        /// Created by InitializeLocalization at the start of Run; every prompt in RunLicensed and
        /// ComputeSlabLimits translates its text through it, so it must be set before those run.
        /// </summary>
        private cs_net_lib.CSLocalization localization;
        public CSTubesinfloorslabsNetm063Plugin(
              StructuresData data)
        {
            // The settings wrapper gets a reference back to the plugin as well as the raw
            // structures data.
            this.pluginData = new CS_Tubes_in_floor_slabs_Net_m063.StructuresDataPlugin(
                      this, data);
            this.setPlane = new cs_net_lib.SetPlane(this.model);
        }
        public override List<InputDefinition> DefineInput()
        {
            List<InputDefinition> input = new List<InputDefinition>();
            // Picking one part can throw (for example when picking is cancelled), and an object
            // that is not a Beam gives null, so reading Identifier then throws too; both cases end
            // in the empty catch with an empty input list.
            Picker picker = new Picker();
            try
            {
                Beam pickedBeam = picker.PickObject(
                    Picker.PickObjectEnum.PICK_ONE_PART) as Beam;
                InputDefinition item = new InputDefinition(pickedBeam.Identifier);
                input.Add(item);
            }
            catch
            {
            }
            // The list goes to pluginData even when it is empty, so the validity flag that
            // RunLicensed checks reflects a failed pick.
            pluginData.SetInputObjects(input);
            this.inputDefinitions = input;
            return input;
        }
        public override bool Run(List<InputDefinition> input)
        {
            // Localization is set up before the permission check because RunLicensed shows
            // translated prompts.
            InitializeLocalization();
            try
            {
                Security security = Security.GetInstance();
                security.SecretProgramNameString = StringResourceLoader.GetString(359);
                security.SecretVersionNumberString = StringResourceLoader.GetString(697);
                // RunLicensed runs only when permission is obtained; otherwise nothing is changed
                // in the model.
                if (security.ObtainPermission(true))
                {
                    this.RunLicensed(input);
                }
            }
            catch (Exception exception)
            {
                exception.ToString();
            }
            // Run reports true on every path, including a refused permission or an exception
            // caught above.
            return true;
        }
        /// <summary>
        /// The run behind the licence check: Run calls it only when permission is granted.
        /// </summary>
        private void RunLicensed(List<InputDefinition> input)
        {
            // A beam built from resource strings for class and profile is inserted along X from
            // the origin and deleted again straight away, before any input is read.
            Beam testBeam = new Beam();
            testBeam.Class = StringResourceLoader.GetString(699);
            testBeam.StartPoint = new Point(0, 0, 0);
            testBeam.EndPoint = new Point(10, 0, 0);
            testBeam.Profile.ProfileString = StringResourceLoader.GetString(688);
            testBeam.Insert();
            testBeam.Delete();
            if (this.inputDefinitions == null)
            {
                this.inputDefinitions = input;
                this.pluginData.SetInputObjects(this.inputDefinitions);
            }
            // All model work is skipped unless pluginData marks the input as valid.
            if (this.pluginData.isInputValid == true)
            {
                // The four lists select pipes by class and name and slabs by class, name and the
                // single material setting.
                List<int> pipeClasses = new List<int>();
                cs_net_lib.Input.ParseIntList(this.pluginData.classListPipe,
                                              ref pipeClasses);
                List<string> pipeNames = new List<string>();
                cs_net_lib.Input.ParseStringList(this.pluginData.nameListPipe,
                                                 ref pipeNames);
                string slabMaterial = this.pluginData.slabMaterial;
                List<int> slabClasses = new List<int>();
                cs_net_lib.Input.ParseIntList(this.pluginData.slabClassList,
                                              ref slabClasses);
                List<string> slabNames = new List<string>();
                cs_net_lib.Input.ParseStringList(this.pluginData.slabNameList,
                                                 ref slabNames);
                Beam selectedBeam = this.pluginData.selectedObject as Beam;
                Assembly mainAssembly = selectedBeam.GetAssembly();
                ArrayList assemblyObjects = new ArrayList();
                // Climbs parent assemblies until none is left, so beams in every sub-assembly of
                // the outermost assembly are candidates, not just those next to the picked beam.
                while (mainAssembly.GetAssembly() != null)
                {
                    mainAssembly = mainAssembly.GetAssembly();
                }
                this.GetAllBeamsAndSubAssemblies(mainAssembly, ref assemblyObjects);
                ArrayList pipeBeams = new ArrayList();
                this.CollectBeamsByClassAndName(pipeClasses, pipeNames, assemblyObjects, ref pipeBeams);
                // With no matching pipe beams a prompt is shown and nothing else happens.
                if (pipeBeams.Count == 0)
                {
                    Tekla.Structures.Model.Operations.Operation.DisplayPrompt(
                    this.localization.GetText(StringResourceLoader.GetString(718)));
                }
                else
                {
                    ArrayList uncutObjects = new ArrayList();
                    ArrayList slabs = new ArrayList();
                    // Slabs are chosen from the collected uncut objects, and any part that is also
                    // a pipe beam is then removed, so a pipe cannot be treated as its own slab.
                    CollectUncutObjects(ref uncutObjects);
                    CollectPartsByClassAndName(slabClasses, slabNames, slabMaterial, uncutObjects,
                                               ref slabs);
                    RemoveDuplicateParts(pipeBeams, ref slabs);
                    if (slabs.Count == 0)
                    {
                        Tekla.Structures.Model.Operations.Operation.DisplayPrompt(
                        this.localization.GetText(StringResourceLoader.GetString(759)));
                    }
                    else
                    {
                        List<Pipes> pipes = new List<Pipes>();
                        Point startPoint = new Point();
                        Point endPoint = new Point();
                        Point origin = new Point();
                        T3D.CoordinateSystem coordinateSystem =
                                                    selectedBeam.GetCoordinateSystem();
                        // The selected beam's coordinate system is passed to setPlane, the beam is
                        // re-selected to refresh its data, and its origin is read again and added
                        // between Begin and End.
                        this.setPlane.Begin(coordinateSystem.Origin,
                                            coordinateSystem.AxisX,
                                            coordinateSystem.AxisY);
                        selectedBeam.Select();
                        coordinateSystem = selectedBeam.GetCoordinateSystem();
                        origin = new Point(coordinateSystem.Origin);
                        this.setPlane.AddPoints(new Point[]{origin
                                                           });
                        this.setPlane.End();
                        ProcessBeamGroup(ref startPoint, selectedBeam, origin,
                                         pipeBeams, ref pipes);
                        // Filled by CollectPipes and later passed to PlaceCuttingLevels.
                        double pipeDistance = 0;
                        CollectPipes(startPoint, pipeBeams, ref pipes,
                                     ref pipeDistance);
                        GetPipeEndPoint(ref endPoint, pipes);
                        UpdatePipeThickness(ref pipes);
                        // Each level limit is then compared with Constants.DEF; if either still
                        // equals it, a prompt is shown and no cutting happens.
                        cs_net_lib.Input.Def(ref this.pluginData.bottomLevelLimit,
                                             Constants.DEF);
                        cs_net_lib.Input.Def(ref this.pluginData.topLevelLimit,
                                             Constants.DEF);
                        string missingLimitText = string.Empty;
                        bool limitMissing = false;
                        if (this.pluginData.bottomLevelLimit == Constants.DEF)
                        {
                            // When both limits are missing, the top-level message assigned next
                            // replaces this one, so only one prompt appears.
                            missingLimitText = StringResourceLoader.GetString(572);
                            limitMissing = true;
                        }
                        if (this.pluginData.topLevelLimit == Constants.DEF)
                        {
                            missingLimitText = StringResourceLoader.GetString(604);
                            limitMissing = true;
                        }
                        if (limitMissing)
                        {
                            Tekla.Structures.Model.Operations.Operation.DisplayPrompt(
                            this.localization.GetText(missingLimitText));
                        }
                        else
                        {
                            FindSlabsAlongPipes(ref pipes, slabs);
                            // If no pipe found any slab along its path, the run stops with a
                            // prompt.
                            if (AllPipesHaveNoSlabs(pipes) == true)
                            {
                                Tekla.Structures.Model.Operations.Operation.DisplayPrompt(
                                this.localization.GetText(StringResourceLoader.GetString(611)));
                            }
                            else
                            {
                                // Run once before AssignSlabsToPipes and again after, so slabs
                                // added by the assignment are also filtered down to the highest
                                // top level.
                                ComputeSlabLimits(ref pipes);
                                AssignSlabsToPipes(ref pipes, slabs);
                                ComputeSlabLimits(ref pipes);
                                // CutPipesAcrossSlabs sets cutLevel; currentLevel starts as a copy
                                // that PlaceCuttingLevels may update and that ProcessCutOutBoxes
                                // then receives, while cutLevel keeps the first value for the side
                                // cuts.
                                double cutLevel = 0;
                                CutPipesAcrossSlabs(ref pipes, ref cutLevel);
                                SortPipeCuts(ref pipes);
                                double currentLevel = cutLevel;
                                CutAllPipes(ref pipes);
                                List<Point> startPoints =
                                                         new List<Point>();
                                List<Point> endPoints =
                                                         new List<Point>();
                                List<Point> insidePoints =
                                                         new List<Point>();
                                List<Point> outsidePoints =
                                                         new List<Point>();
                                // Reads each pipe's cut pieces and cut-out boxes, so it must
                                // follow the cutting steps; the four lists it fills feed
                                // ProcessCutOutBoxes.
                                CollectCutPoints(pipes, ref startPoints,
                                                 ref endPoints, ref insidePoints,
                                                 ref outsidePoints);
                                ProcessPipes(ref pipes);
                                ArrayList cutObjects = new ArrayList();
                                PlaceCuttingLevels(ref pipes, ref currentLevel,
                                                   pipeDistance, startPoint, endPoint,
                                                   ref cutObjects, cutLevel);
                                // Must run before ReplaceWithContourBeam and the box processing,
                                // which read the extension, radius, width and depth settings it
                                // fills in.
                                ApplyThicknessDefaults(pipes);
                                ProcessCutOutBoxes(ref pipes, currentLevel,
                                                   startPoints, endPoints, insidePoints,
                                                   outsidePoints);
                                // The single contour beam is used only for one pipe cut
                                // into exactly one piece, and only when the start up/down
                                // setting and both end settings are non-zero; every other
                                // case cuts the start and end sides separately.
                                if (pipes.Count == 1 &&
                                    pipes[0].cuttedPipes.Count == 1 &&
                                    this.pluginData.startCBup != 0 &&
                                    this.pluginData.endCBup != 0 &&
                                    this.pluginData.endCBdown != 0)
                                {
                                    ReplaceWithContourBeam(ref pipes);
                                }
                                else
                                {
                                    CutAtStartSide(ref pipes, startPoint,
                                                   cutLevel, ref cutObjects);
                                    CutAtEndSide(ref pipes, endPoint,
                                                 cutLevel, ref cutObjects);
                                }
                                // Cut objects gathered by the level and side steps are grouped,
                                // and the groups are then applied to the slabs.
                                ArrayList connectionGroups = new ArrayList();
                                BuildConnectionGroups(ref cutObjects, ref connectionGroups);
                                ApplyTubesToSlabs(connectionGroups);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Classifies every collision point of every cut-out box as start, end, outside or inside,
        /// and records a matching pipeSlabExit entry in the same order in that box's slabsExits
        /// list. The outside and inside labels alternate, and the alternation carries on across
        /// boxes and pipes because nextIsOutside is shared for the whole call.
        /// </summary>
        private void CollectCutPoints(List<Pipes> pipes,
                             ref List<Point> startPoints,
                             ref List<Point> endPoints,
                             ref List<Point> insidePoints,
                             ref List<Point> outsidePoints)
        {
            // Starts with outside, so the first point that is neither start nor end becomes an
            // outside point.
            bool nextIsOutside = true;
            int pipeIndex = 0;
            Pipes pipe;
            int boxIndex;
            Pipes.Intersection intersection;
            ArrayList collision;
            while (pipeIndex < pipes.Count)
            {
                pipe = pipes[pipeIndex];
                boxIndex = 0;
                while (boxIndex < pipe.cutOutBox.Count)
                {
                    intersection = pipe.cutOutBox[boxIndex] as
                                Pipes.Intersection;
                    collision = intersection.collision;
                    // Only the first pipe can give a start point. A single pipe always takes this
                    // branch, so for it the end check further down never runs.
                    if (pipeIndex == 0 && collision.Count > 0)
                    {
                        Beam firstBeam = pipe.cuttedPipes[0] as Beam;
                        Point firstPoint = null;
                        // A reversed pipe runs from the end point of its first piece, so that
                        // point is the pipe's start.
                        if (pipe.reverse == true)
                        {
                            firstPoint = firstBeam.EndPoint;
                        }
                        else
                        {
                            firstPoint = firstBeam.StartPoint;
                        }
                        // A collision closer than 0.1 to the pipe's start is the start itself. For
                        // example, with collisions P0, P1, P2 and P0 at the start: P0 is start, P1
                        // outside, P2 inside, and nextIsOutside is true again afterwards.
                        if (Distance.PointToPoint(firstPoint,
                                                  (Point)collision[0])
                            <
                            0.1)
                        {
                            startPoints.Add((Point)collision[0]);
                            intersection.slabsExits.Add(
                                                  pipeSlabExit.start);
                            // The alternation begins after the start point, which is not counted
                            // as outside or inside.
                            int index = 1;
                            while (index < collision.Count)
                            {
                                if (nextIsOutside == true)
                                {
                                    outsidePoints.Add((Point)collision[index]);
                                    intersection.slabsExits.Add(
                                                          pipeSlabExit.outside);
                                    nextIsOutside = false;
                                }
                                else
                                {
                                    insidePoints.Add((Point)collision[index]);
                                    intersection.slabsExits.Add(
                                                          pipeSlabExit.inside);
                                    nextIsOutside = true;
                                }
                                index = index + 1;
                            }
                        }
                        else
                        {
                            // The first collision is away from the pipe start, so every point, the
                            // first included, alternates from the current state.
                            int index = 0;
                            while (index < collision.Count)
                            {
                                if (nextIsOutside == true)
                                {
                                    outsidePoints.Add((Point)collision[index]);
                                    intersection.slabsExits.Add(
                                                          pipeSlabExit.outside);
                                    nextIsOutside = false;
                                }
                                else
                                {
                                    insidePoints.Add((Point)collision[index]);
                                    intersection.slabsExits.Add(
                                                          pipeSlabExit.inside);
                                    nextIsOutside = true;
                                }
                                index = index + 1;
                            }
                        }
                    }
                    else if ((pipeIndex > 0) && (pipeIndex < pipes.Count - 1))
                    {
                        int index = 0;
                        while (index < collision.Count)
                        {
                            if (nextIsOutside == true)
                            {
                                outsidePoints.Add((Point)collision[index]);
                                intersection.slabsExits.Add(
                                                      pipeSlabExit.outside);
                                nextIsOutside = false;
                            }
                            else
                            {
                                insidePoints.Add((Point)collision[index]);
                                intersection.slabsExits.Add(
                                                      pipeSlabExit.inside);
                                nextIsOutside = true;
                            }
                            index = index + 1;
                        }
                    }
                    else if ((pipeIndex == pipes.Count - 1) &&
                             (collision.Count > 0))
                    {
                        // For a reversed pipe the last piece's start point is the pipe's end;
                        // otherwise its end point is.
                        Beam lastBeam = pipe.cuttedPipes[pipe.cuttedPipes.Count - 1] as Beam;
                        Point lastPoint = null;
                        if (pipe.reverse == true)
                        {
                            lastPoint = lastBeam.StartPoint;
                        }
                        else
                        {
                            lastPoint = lastBeam.EndPoint;
                        }
                        // A final collision within 0.1 of the pipe end is recorded as the end
                        // point after the points before it have alternated; that point leaves
                        // nextIsOutside unchanged.
                        if (Distance.PointToPoint(lastPoint, (Point)collision[collision.Count - 1])
                            <
                            0.1)
                        {
                            int index = 0;
                            while (index < collision.Count - 1)
                            {
                                if (nextIsOutside == true)
                                {
                                    outsidePoints.Add((Point)collision[index]);
                                    intersection.slabsExits.Add(
                                                          pipeSlabExit.outside);
                                    nextIsOutside = false;
                                }
                                else
                                {
                                    insidePoints.Add((Point)collision[index]);
                                    intersection.slabsExits.Add(
                                                          pipeSlabExit.inside);
                                    nextIsOutside = true;
                                }
                                index = index + 1;
                            }
                            endPoints.Add((Point)collision[collision.Count - 1]);
                            intersection.slabsExits.Add(
                                                  pipeSlabExit.end);
                        }
                        else
                        {
                            int index = 0;
                            while (index < collision.Count)
                            {
                                if (nextIsOutside == true)
                                {
                                    outsidePoints.Add((Point)collision[index]);
                                    intersection.slabsExits.Add(
                                                          pipeSlabExit.outside);
                                    nextIsOutside = false;
                                }
                                else
                                {
                                    insidePoints.Add((Point)collision[index]);
                                    intersection.slabsExits.Add(
                                                          pipeSlabExit.inside);
                                    nextIsOutside = true;
                                }
                                index = index + 1;
                            }
                        }
                    }
                    boxIndex = boxIndex + 1;
                }
                pipeIndex = pipeIndex + 1;
            }
        }
        /// <summary>
        /// Fills in fallback values for the start, end, middle, inside and outside settings from
        /// pipe thickness. Start-side values use the first pipe's thickness and end-side values the
        /// last pipe's. The general, inside and outside widths use the largest thickness of all
        /// pipes. pipes must not be empty, since both ends are indexed directly.
        /// </summary>
        private void ApplyThicknessDefaults(List<Pipes> pipes)
        {
            cs_net_lib.Input.Def(ref this.pluginData.e_start, 0);
            cs_net_lib.Input.Def(ref this.pluginData.e_end, 0);
            double thickness = pipes[0].thickness;
            // Widths are twice the thickness rounded to two decimals: thickness 4.5 gives 9.
            cs_net_lib.Input.Def(ref this.pluginData.sCBdownTop,
                                 Math.Round(2 * thickness, 2));
            cs_net_lib.Input.Def(ref this.pluginData.sCBdownMid,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.sCBdownDown,
                                 Math.Round(2 * thickness, 2));
            // Radius fallbacks round to a whole number with .NET's default midpoint rule, to even:
            // thickness 4.5 gives 4 and 5.5 gives 6.
            cs_net_lib.Input.Def(ref this.pluginData.rValue,
                                 Math.Round(thickness, 0));
            thickness = pipes[pipes.Count - 1].thickness;
            cs_net_lib.Input.Def(ref this.pluginData.eCBdownTop,
                                 Math.Round(2 * thickness, 2));
            cs_net_lib.Input.Def(ref this.pluginData.eCBdownMid,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.eCBdownDown,
                                 Math.Round(2 * thickness, 2));
            cs_net_lib.Input.Def(ref this.pluginData.rValueEnd,
                                 Math.Round(thickness, 0));
            cs_net_lib.Input.Def(ref this.pluginData.d_minEnd,
                                 50);
            cs_net_lib.Input.Def(ref this.pluginData.h1End,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.d_extEnd,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.wlEnd,
                                 Math.Round(2 * thickness, 2));
            cs_net_lib.Input.Def(ref this.pluginData.wrEnd,
                                 Math.Round(2 * thickness, 2));
            cs_net_lib.Input.Def(ref this.pluginData.d_min,
                                 50);
            cs_net_lib.Input.Def(ref this.pluginData.h1,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.d_ext,
                                 100);
            // The maximum search starts from the last pipe's thickness, so the result is the
            // largest thickness over all pipes.
            int index = 0;
            while (index < pipes.Count)
            {
                if (thickness < pipes[index].thickness)
                {
                    thickness = pipes[index].thickness;
                }
                index = index + 1;
            }
            // If only one of wl and wr differs from Constants.DEF, the other copies it; if both
            // equal it, both take twice the largest thickness. For example, wl 20 with wr unset
            // gives wr 20.
            if (cs_net_lib.Compare.NE(this.pluginData.wl, Constants.DEF))
            {
                if (cs_net_lib.Compare.EQ(this.pluginData.wr, Constants.DEF))
                {
                    cs_net_lib.Input.Def(ref this.pluginData.wr,
                                         this.pluginData.wl);
                }
            }
            else
            {
                if (cs_net_lib.Compare.NE(this.pluginData.wr, Constants.DEF))
                {
                    if (cs_net_lib.Compare.EQ(this.pluginData.wl, Constants.DEF))
                    {
                        cs_net_lib.Input.Def(ref this.pluginData.wl,
                                             this.pluginData.wr);
                    }
                }
                else
                {
                    cs_net_lib.Input.Def(ref this.pluginData.wl,
                                         Math.Round(2 * thickness, 2));
                    cs_net_lib.Input.Def(ref this.pluginData.wr,
                                         Math.Round(2 * thickness, 2));
                }
            }
            cs_net_lib.Input.Def(ref this.pluginData.d_minIn,
                                 50);
            cs_net_lib.Input.Def(ref this.pluginData.h1In,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.d_extIn,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.wlIn,
                                 Math.Round(2 * thickness, 2));
            cs_net_lib.Input.Def(ref this.pluginData.wrIn,
                                 Math.Round(2 * thickness, 2));
            cs_net_lib.Input.Def(ref this.pluginData.d_minOut,
                                 50);
            cs_net_lib.Input.Def(ref this.pluginData.h1Out,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.d_extOut,
                                 100);
            cs_net_lib.Input.Def(ref this.pluginData.wlOut,
                                 Math.Round(2 * thickness, 2));
            cs_net_lib.Input.Def(ref this.pluginData.wrOut,
                                 Math.Round(2 * thickness, 2));
        }
        /// <summary>
        /// Replaces the single pipe piece with a four-point polybeam that runs through the pipe's
        /// start and end and turns vertically out of the slab at each side, then cuts the slab at
        /// the two exit points. Types 1 and 3 exit upward through the slab top, 2 and 4 downward
        /// through the bottom, and 3 and 4 also round the bends with the start or end radius. Work
        /// is done in the global plane, which is restored at the end.
        /// </summary>
        private void ReplaceWithContourBeam(
                     ref List<Pipes> pipes)
        {
            int startType = this.pluginData.startCBup;
            double startExtension = this.pluginData.e_start;
            double startRadius = this.pluginData.rValue;
            int endType = this.pluginData.endCBup;
            double endExtension = this.pluginData.e_end;
            double endRadius = this.pluginData.rValueEnd;
            Pipes pipe = pipes[0];
            Beam pipeBeam = pipe.cuttedPipes[0] as
                          Beam;
            Part slab = pipe.slabs[0] as
                         Part;
            // The current plane is saved so it can be restored after the global-plane work, since
            // the Z comparisons and vertical lines below need global coordinates.
            TransformationPlane currentPlane = this.model
                                               .GetWorkPlaneHandler()
                                               .GetCurrentTransformationPlane();
            TransformationPlane globalPlane = new
                                TransformationPlane();
            this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(
                                                          globalPlane);
            pipeBeam.Select();
            slab.Select();
            pipeBeam.Delete();
            Solid slabSolid = slab.GetSolid();
            // The pipe beam's points are copied into new objects, so later changes to the first
            // and last points do not touch them.
            Point startPoint = new Point(pipeBeam.StartPoint);
            Point endPoint = new Point(pipeBeam.EndPoint);
            Point firstPoint = new Point(pipeBeam.StartPoint);
            Point lastPoint = new Point(pipeBeam.EndPoint);
            Point startCutPoint = new Point();
            Point endCutPoint = new Point();
            // A vertical line from the pipe start to 10 above the slab's highest point is
            // intersected with the slab solid, and the first hit is the exit point. If there is no
            // hit, indexing [0] throws and Run's catch ends the run.
            if ((startType == 1) || (startType == 3))
            {
                Point intersection = slabSolid
                                  .Intersect(startPoint, new Point(startPoint.X,
                                                                   startPoint.Y,
                                                                   slabSolid.MaximumPoint.Z + 10))[0]
                              as Point;
                firstPoint = new Point(intersection);
                // The extension is added to Z in both directions, so a positive value lifts the
                // outer point whether the exit is through the top or the bottom. For example, an
                // exit at Z 3000 with extension 50 gives a first point at Z 3050.
                firstPoint.Z = firstPoint.Z + startExtension;
                startCutPoint = new Point(intersection);
            }
            if ((startType == 2) || (startType == 4))
            {
                // Same as above, but the line goes to 10 below the slab's lowest point, so the hit
                // is on the underside.
                Point intersection = slabSolid
                                  .Intersect(startPoint, new Point(startPoint.X,
                                                                   startPoint.Y,
                                                                   slabSolid.MinimumPoint.Z - 10))[0]
                              as Point;
                firstPoint = new Point(intersection);
                firstPoint.Z = firstPoint.Z + startExtension;
                startCutPoint = new Point(intersection);
            }
            if ((endType == 1) || (endType == 3))
            {
                Point intersection = slabSolid
                                  .Intersect(endPoint, new Point(endPoint.X,
                                                                 endPoint.Y,
                                                                 slabSolid.MaximumPoint.Z + 10))[0]
                              as Point;
                lastPoint = new Point(intersection);
                lastPoint.Z = lastPoint.Z + endExtension;
                endCutPoint = new Point(intersection);
            }
            if ((endType == 2) || (endType == 4))
            {
                Point intersection = slabSolid
                                  .Intersect(endPoint, new Point(endPoint.X,
                                                                 endPoint.Y,
                                                                 slabSolid.MinimumPoint.Z - 10))[0]
                              as Point;
                lastPoint = new Point(intersection);
                lastPoint.Z = lastPoint.Z + endExtension;
                endCutPoint = new Point(intersection);
            }
            // Contour order is outer start, pipe start, pipe end, outer end; only the two pipe
            // points can carry a rounding chamfer.
            ContourPoint firstContourPoint = new ContourPoint(firstPoint,
                                                 (Chamfer) null);
            ContourPoint startContourPoint;
            if ((startType == 3) || (startType == 4))
            {
                startContourPoint = new ContourPoint(startPoint,
                                        new Chamfer(startRadius, 0,
                                                    Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
            }
            else
            {
                startContourPoint = new ContourPoint(startPoint, (Chamfer) null);
            }
            ContourPoint endContourPoint;
            if ((endType == 3) || (endType == 4))
            {
                endContourPoint = new ContourPoint(endPoint,
                                         new Chamfer(endRadius, 0,
                                                     Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
            }
            else
            {
                endContourPoint = new ContourPoint(endPoint, (Chamfer) null);
            }
            ContourPoint lastContourPoint = new ContourPoint(lastPoint, (Chamfer)
                                                  null);
            PolyBeam contourBeam = new PolyBeam();
            contourBeam.AddContourPoint(firstContourPoint);
            contourBeam.AddContourPoint(startContourPoint);
            contourBeam.AddContourPoint(endContourPoint);
            contourBeam.AddContourPoint(lastContourPoint);
            // Part data is copied from the pipe beam so the polybeam takes its attributes before
            // insertion.
            cs_net_lib.Model.CopyPartData(contourBeam, pipeBeam);
            contourBeam.Insert();
            pipeBeam.Delete();
            // The new polybeam is placed at the head of this pipe's slabs list.
            pipe.slabs.Insert(0, contourBeam);
            double startTop = this.pluginData.sCBdownTop;
            double startMiddle = this.pluginData.sCBdownMid;
            double startBottom = this.pluginData.sCBdownDown;
            int startCutType = this.pluginData.startCBdown;
            double endTop = this.pluginData.eCBdownTop;
            double endMiddle = this.pluginData.eCBdownMid;
            double endBottom = this.pluginData.eCBdownDown;
            int endCutType = this.pluginData.endCBdown;
            // Each side cuts the slab at its exit point, using the type to choose the cut
            // direction; a cut type of 0 adds no cut.
            this.CreateCutBeam(startTop, startMiddle, startBottom,
                               startCutType, startCutPoint, startType, slab);
            this.CreateCutBeam(endTop, endMiddle, endBottom,
                               endCutType, endCutPoint, endType, slab);
            this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(
                                                        currentPlane);
        }
        /// <summary>
        /// Builds a beam from the exit point straight into the slab by the middle length and cuts
        /// the part with it. Cut types 1 and 2 only differ in the resource string that starts the
        /// profile; the top and bottom sizes are cut to whole numbers by the int cast, so 9.6
        /// becomes 9.
        /// </summary>
        private void CreateCutBeam(double top, double middle,
                              double bottom, int cutType,
                              Point point, int side,
                              Part part)
        {
            if (cutType == 0)
            {
                return;
            }
            string profile = "";
            if (cutType == 1)
            {
                profile = StringResourceLoader.GetString(956) + ((int) top).ToString() +
                          StringResourceLoader.GetString(955) + ((int) top).ToString() +
                          StringResourceLoader.GetString(949) + ((int) bottom).ToString() +
                          StringResourceLoader.GetString(955) + ((int) bottom).ToString();
            }
            if (cutType == 2)
            {
                profile = StringResourceLoader.GetString(951) + ((int) top).ToString() +
                          StringResourceLoader.GetString(955) + ((int) top).ToString() +
                          StringResourceLoader.GetString(949) + ((int) bottom).ToString() +
                          StringResourceLoader.GetString(955) + ((int) bottom).ToString();
            }
            Point endPoint = new Point();
            if (cutType != 0)
            {
                // Sides 1 and 3 exit through the top, so the cut runs down: point Z 3000 with
                // middle 100 gives an end at Z 2900. Sides 2 and 4 run up to Z 3100. Any other
                // side leaves the end at the origin.
                if ((side == 1) || (side == 3))
                {
                    endPoint = new Point(point);
                    endPoint.Z = endPoint.Z - middle;
                }
                if ((side == 2) || (side == 4))
                {
                    endPoint = new Point(point);
                    endPoint.Z = endPoint.Z + middle;
                }
            }
            Beam cutBeam = new Beam(point, endPoint);
            cutBeam.Profile.ProfileString = profile;
            // Centring plane and depth puts the profile's middle on the line from the exit point.
            cutBeam.Position.Plane =
                                   Position.PlaneEnum.MIDDLE;
            cutBeam.Position.Depth =
                                   Position.DepthEnum.MIDDLE;
            cs_net_lib.Model.PartCut(part, cutBeam);
        }
        /// <summary>
        /// For each pipe, keeps only the slabs at the highest top level, and among them only those
        /// that reach the lowest bottom of that group. Example: tops 300, 300, 250 and bottoms 0,
        /// 50, 0 give top 300 and bottom 0, so only the first slab stays. One prompt is shown if
        /// any pipe lost a slab.
        /// </summary>
        private void ComputeSlabLimits(ref List<Pipes> pipes)
        {
            TransformationPlane currentPlane = this.model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
            TransformationPlane globalPlane = new TransformationPlane();
            // Solid extremes are read in the global plane, so the Z values compare slab heights in
            // model terms.
            this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(globalPlane);
            bool slabsRemoved = false;
            int pipeIndex = 0;
            while (pipeIndex < pipes.Count)
            {
                Pipes pipe = pipes[pipeIndex];
                List<double> bottomLevels = new List<double>();
                List<double> topLevels = new List<double>();
                double topLevel;
                double bottomLevel;
                int slabIndex = 0;
                while (slabIndex < pipe.slabs.Count)
                {
                    // The level lists are filled in the same order as pipe.slabs;
                    // FilterSlabsByLevel depends on the indexes matching.
                    Part slab = pipe.slabs[slabIndex] as Part;
                    slab.Select();
                    Solid slabSolid = slab.GetSolid();
                    bottomLevels.Add(slabSolid.MinimumPoint.Z);
                    topLevels.Add(slabSolid.MaximumPoint.Z);
                    slabIndex = slabIndex + 1;
                }
                // With no slabs both levels stay 0 and the filter keeps nothing, which matches the
                // empty list.
                topLevel = 0;
                if (topLevels.Count != 0)
                {
                    topLevel = topLevels[0];
                }
                bottomLevel = 0;
                this.FindHighestLevel(topLevels, ref topLevel);
                if (bottomLevels.Count != 0)
                {
                    // Starting the bottom at the highest top lets ApplySlabBounds lower it to the
                    // real lowest bottom of the top-level slabs.
                    bottomLevel = topLevel;
                }
                this.ApplySlabBounds(bottomLevels, ref bottomLevel, topLevel, topLevels);
                this.FilterSlabsByLevel(ref pipe, topLevels, bottomLevels,
                                        topLevel, bottomLevel, ref slabsRemoved);
                pipeIndex = pipeIndex + 1;
            }
            if (slabsRemoved == true)
            {
                Tekla.Structures.Model.Operations.Operation.DisplayPrompt(
                this.localization.GetText(StringResourceLoader.GetString(947)));
            }
            this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(
                                                        currentPlane);
        }
        /// <summary>
        /// Rebuilds pipe.slabs from the slabs whose top matches topLevel and whose bottom matches
        /// bottomLevel using Compare.EQ. It sets slabsRemoved when the count drops and never clears
        /// it, so the flag gathers results over all pipes of one ComputeSlabLimits call.
        /// </summary>
        private void FilterSlabsByLevel(ref Pipes pipe, List<double> topLevels,
                               List<double> bottomLevels, double topLevel,
                               double bottomLevel, ref bool slabsRemoved)
        {
            ArrayList keptSlabs = new ArrayList();
            int slabIndex = 0;
            while (slabIndex < pipe.slabs.Count)
            {
                Part slab = pipe.slabs[slabIndex] as
                              Part;
                Solid slabSolid = slab.GetSolid();
                bool sameTop = (cs_net_lib.Compare.EQ(topLevels[slabIndex], topLevel));
                if (sameTop)
                {
                    if (cs_net_lib.Compare.EQ(bottomLevels[slabIndex], bottomLevel))
                    {
                        keptSlabs.Add(slab);
                    }
                }
                slabIndex = slabIndex + 1;
            }
            if (keptSlabs.Count != pipe.slabs.Count)
            {
                slabsRemoved = true;
            }
            // The list is cleared and refilled in place, so the Pipes object the caller holds sees
            // the filtered slabs.
            pipe.slabs.Clear();
            pipe.slabs.AddRange(keptSlabs);
        }
        /// <summary>
        /// Lowers bottomLevel to the smallest bottom among slabs whose top exactly equals topLevel;
        /// slabs with any other top are ignored. Because bottomLevel starts at topLevel, any
        /// matching slab lowers it.
        /// </summary>
        private void ApplySlabBounds(List<double> bottomLevels,
                               ref double bottomLevel,
                               double topLevel, List<double> topLevels)
        {
            int index = 0;
            while (index < bottomLevels.Count)
            {
                double slabBottom = bottomLevels[index];
                double slabTop = topLevels[index];
                double highestTop = topLevel;
                if (slabTop == highestTop)
                {
                    if (bottomLevel > slabBottom)
                    {
                        bottomLevel = slabBottom;
                    }
                }
                index = index + 1;
            }
        }
        /// <summary>
        /// Raises highestLevel to the largest value in levels; the caller seeds it with the first
        /// entry, and an empty list leaves it unchanged.
        /// </summary>
        private void FindHighestLevel(List<double> levels,
                             ref double highestLevel)
        {
            int index = 0;
            while (index < levels.Count)
            {
                double level = levels[index];
                if (highestLevel < level)
                {
                    highestLevel = level;
                }
                index = index + 1;
            }
        }
    }
}
