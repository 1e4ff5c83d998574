/*
 * Turns groups of level-change pipe pieces into connections between consecutive pieces, then joins
 * the resulting parts to their slab. BuildConnectionGroups makes one Connections record per group
 * and takes the slab from the group's first change. ProcessPipePair measures the plan-view angle
 * between each consecutive pair of cut pipes. It sends pairs at 180 degrees down the splice path
 * and other nonzero angles down the curve path. Each path either runs a fixed mode from the plugin
 * settings or looks up the first pipe's profile in a whitespace-separated rule file, and appends
 * created pipes and component children to partsForConnection in order. ApplyTubesToSlabs then uses
 * those records to add parts or assemblies to the slab assembly, or to weld them.
 */
using cs_net_lib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;

namespace CS_Tubes_in_floor_slabs_Net_m063
{
  public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase
  {
    /// <summary>
    /// Returns true when every pipe has an empty slabs list, which includes an empty pipe list; the
    /// loop stops at the first pipe that has any slab.
    /// </summary>
    private bool AllPipesHaveNoSlabs(List<Pipes> pipes)
    {
      bool flag = true;
      for (int index = 0; index < pipes.Count; ++index)
      {
        int count = pipes[index].slabs.Count;
        if (count != 0)
        {
          flag = false;
          break;
        }
      }
      return flag;
    }

    /// <summary>
    /// Chooses how the collected parts join their slab from resultTubesToSlabs: 0 nests each part's
    /// own assembly, 1 adds the parts directly, 2 shop-welds them; any other value leaves the model
    /// untouched.
    /// </summary>
    private void ApplyTubesToSlabs(ArrayList connectionsWithSameChildren)
    {
      switch (this.pluginData.resultTubesToSlabs)
      {
        case 0:
          this.AddPartAssembliesToSlabAssemblies(connectionsWithSameChildren);
          break;
        case 1:
          this.AddPartsToSlabAssemblies(connectionsWithSameChildren);
          break;
        case 2:
          this.CreateWelds(connectionsWithSameChildren);
          break;
      }
    }

    /// <summary>
    /// For each record, adds every collected part to the slab's assembly, and calls Modify once per
    /// record only after all its parts are added.
    /// </summary>
    private void AddPartsToSlabAssemblies(ArrayList connectionsWithSameChildren)
    {
      for (int index1 = 0; index1 < connectionsWithSameChildren.Count; ++index1)
      {
        Connections connections = connectionsWithSameChildren[index1] as Connections;
        Assembly assembly = connections.slab.GetAssembly();
        for (int index2 = 0; index2 < connections.partsForConnection.Count; ++index2)
        {
          Part component = connections.partsForConnection[index2] as Part;
          assembly.Add(component);
        }
        assembly.Modify();
      }
    }

    /// <summary>
    /// Same walk as AddPartsToSlabAssemblies, but each part's own assembly is added under the slab
    /// assembly rather than the bare part.
    /// </summary>
    private void AddPartAssembliesToSlabAssemblies(ArrayList connectionsWithSameChildren)
    {
      for (int index1 = 0; index1 < connectionsWithSameChildren.Count; ++index1)
      {
        Connections connections = connectionsWithSameChildren[index1] as Connections;
        Assembly parentAssembly = connections.slab.GetAssembly();
        for (int index2 = 0; index2 < connections.partsForConnection.Count; ++index2)
        {
          Assembly assembly = (connections.partsForConnection[index2] as Part).GetAssembly();
          parentAssembly.Add(assembly);
        }
        parentAssembly.Modify();
      }
    }

    /// <summary>
    /// Builds a fresh Weld marked as a shop weld for every collected part, so no weld object is
    /// shared, and lets cs_net_lib.Connection.CreateWeld join it between the slab and that part.
    /// </summary>
    private void CreateWelds(ArrayList connectionsWithSameChildren)
    {
      for (int index1 = 0; index1 < connectionsWithSameChildren.Count; ++index1)
      {
        Connections connections = connectionsWithSameChildren[index1] as Connections;
        for (int index2 = 0; index2 < connections.partsForConnection.Count; ++index2)
        {
          Weld weld = new Weld();
          weld.ShopWeld = true;
          cs_net_lib.Connection.CreateWeld(connections.slab, connections.partsForConnection[index2] as Part, weld);
        }
      }
    }

    /// <summary>
    /// Produces one Connections record per level group, appended to connectionsWithSameChildren in
    /// group order. A single-change group contributes only its cut pipe, while larger groups have
    /// each consecutive pair connected by ProcessPipePair, which fills partsForConnection.
    /// </summary>
    private void BuildConnectionGroups(ref ArrayList levelGroups, ref ArrayList connectionsWithSameChildren)
    {
      for (int index1 = 0; index1 < levelGroups.Count; ++index1)
      {
        ArrayList group = levelGroups[index1] as ArrayList;
        Connections connections = new Connections();
        LevelChange firstChange = group[0] as LevelChange;
        connections.slab = firstChange.slab;
        if (group.Count <= 1)
        {
          if (group.Count == 1)
            connections.partsForConnection.Add(firstChange.cuttedPipe);
        }
        else
          this.ProcessPipePair(ref group, index1, levelGroups.Count - 1, ref connections);
        connectionsWithSameChildren.Add(connections);
      }
    }

    /// <summary>
    /// Rule files are reread for every group that reaches here, and only when the matching mode is
    /// 1. Pairs are taken as (0,1), (1,2) and so on, so a group of n changes yields n-1 connection
    /// attempts.
    /// </summary>
    private void ProcessPipePair(
      ref ArrayList levelChanges,
      int groupIndex,
      int lastGroupIndex,
      ref Connections connections)
    {
      ArrayList curveRules = new ArrayList();
      ArrayList spliceRules = new ArrayList();
      if (this.pluginData.curvesPicCB == 1)
      {
        string curvesBrowse = this.pluginData.curvesBrowse;
        this.ReadConnectionFile(ref curveRules, curvesBrowse);
      }
      if (this.pluginData.splicesPicCB == 1)
      {
        string splicesBrowse = this.pluginData.splicesBrowse;
        this.ReadConnectionFile(ref spliceRules, splicesBrowse);
      }
      for (int index = 0; index < levelChanges.Count - 1; ++index)
      {
        Point point1 = new Point();
        Point point2 = new Point();
        Point point3 = new Point();
        Point point4 = new Point();
        LevelChange firstChange = levelChanges[index] as LevelChange;
        LevelChange secondChange = levelChanges[index + 1] as LevelChange;
        // Select reloads both pipes from the model before their end points are read, so a change
        // that the previous pair's connection made to the shared pipe is picked up.
        firstChange.cuttedPipe.Select();
        secondChange.cuttedPipe.Select();
        // The first pipe's points are passed in swapped order compared with the second pipe's, so
        // the two direction vectors measured are point1 to point2 and point3 to point4.
        this.GetEndPoints(firstChange.cuttedPipe, ref point2, ref point1, firstChange.reverse);
        this.GetEndPoints(secondChange.cuttedPipe, ref point3, ref point4, secondChange.reverse);
        double angle = 0.0;
        this.CalculateBendAngle(point1, point2, point3, point4, ref angle);
        // An angle equal to 180 degrees is treated as a splice, any other nonzero angle as a
        // curve, and an angle of 0 creates no connection for this pair.
        if (Compare.EQ(angle, 180.0))
        {
          int settingSplicesUserDefinedFittings = this.pluginData.splicesPicCB;
          // The Input.Def calls run on the pluginData fields themselves before the values are
          // copied out, so whatever they leave there is what reaches CreateConnectionByType;
          // splicesPicCB selects the splice mode.
          Input.Def(ref this.pluginData.splicesConf, "CS_Tubes_in_floor_slabs_Net_m063.txt");
          string splicesConfigFile = this.pluginData.splicesConf;
          Input.Def(ref this.pluginData.splicesValue, 0.0);
          double splicesValue = this.pluginData.splicesValue;
          string splicesNameCpp = this.pluginData.splicesNameCpp;
          int splicesCb = this.pluginData.splicesCB;
          this.CreateConnectionByType(firstChange, secondChange, spliceRules, settingSplicesUserDefinedFittings, splicesConfigFile, splicesValue, splicesNameCpp, splicesCb, ref connections);
        }
        else if (Compare.NE(angle, 0.0))
        {
          // As for splices, the curve fields pass through Input.Def before being copied, and
          // curvesPicCB selects the curve mode; curveRules holds rows only when that mode is 1.
          Input.Def(ref this.pluginData.curvesValue, Constants.DEF);
          Input.Def(ref this.pluginData.curvesConf, "CS_Tubes_in_floor_slabs_Net_m063.txt");
          Input.Def(ref this.pluginData.curvesCB, 0);
          string curvesConf = this.pluginData.curvesConf;
          string curvesNameCpp = this.pluginData.curvesNameCpp;
          int curvesCb = this.pluginData.curvesCB;
          double curvesValue = this.pluginData.curvesValue;
          int curvesPicCb = this.pluginData.curvesPicCB;
          this.CreateConnectionByMode(firstChange, secondChange, curveRules, angle, curvesConf, curvesNameCpp, curvesCb, curvesValue, curvesPicCb, ref connections);
        }
      }
    }

    /// <summary>
    /// Flattens all four points to Z = 0 and returns the angle between the two vectors in degrees,
    /// so it is a plan-view angle from 0 to 180. Point is a reference type, so the aliases and
    /// parameters change the caller's points too. Example: (0,0) to (1000,0) against (0,0) to
    /// (0,500) gives π/2 radians, which is 90 degrees.
    /// </summary>
    private void CalculateBendAngle(
      Point point1,
      Point point2,
      Point point3,
      Point point4,
      ref double angle)
    {
      Point point2_1 = point1;
      point2_1.Z = 0.0;
      Point point2_2 = point2;
      point2_2.Z = 0.0;
      point3.Z = 0.0;
      point4.Z = 0.0;
      angle = new Vector(point2 - point1).GetAngleBetween(new Vector(point4 - point3)) * 180.0 / Math.PI;
    }

    /// <summary>
    /// Runs one splice mode. Mode 1 looks up the profile in the splice rules, 2 inserts the
    /// component named splicesName, 3 lengthens a pipe by splicesLength, and 4 inserts the fixed
    /// component from splicesConfigFile. splicesNumber is the direction index. Other values do
    /// nothing.
    /// </summary>
    private void CreateConnectionByType(
      LevelChange firstChange,
      LevelChange secondChange,
      ArrayList spliceRules,
      int settingSplicesUserDefinedFittings,
      string splicesConfigFile,
      double splicesLength,
      string splicesName,
      int splicesNumber,
      ref Connections connections)
    {
      switch (settingSplicesUserDefinedFittings)
      {
        case 1:
          this.CreateConnectionsFromLists(firstChange, secondChange, spliceRules, ref connections);
          break;
        case 2:
          this.CreateComponentFromDefinition(firstChange, secondChange, splicesName, splicesConfigFile, splicesNumber, ref connections);
          break;
        case 3:
          this.CreateBeamConnection(firstChange, secondChange, splicesLength, ref connections);
          break;
        case 4:
          this.CreateComponentConnection(firstChange, secondChange, splicesConfigFile, splicesNumber, ref connections);
          break;
      }
    }

    /// <summary>
    /// A row applies when it has at least two tokens and its first token equals the first pipe's
    /// profile string; the second token is the rule type, and rows whose numbers do not parse are
    /// skipped. The loop does not stop at a match, so every matching row creates its own
    /// connection.
    /// </summary>
    private void CreateConnectionsFromLists(
      LevelChange firstChange,
      LevelChange secondChange,
      ArrayList spliceRules,
      ref Connections connections)
    {
      string profile = firstChange.cuttedPipe.Profile.ProfileString;
      for (int index = 0; index < spliceRules.Count; ++index)
      {
        List<string> rule = spliceRules[index] as List<string>;
        if (rule.Count >= 2 && rule[0] == profile)
        {
          string componentName = "";
          string configFile = "";
          int direction = 0;
          double length = 0.0;
          int ruleType = 0;
          try
          {
            ruleType = Convert.ToInt32(rule[1]);
          }
          catch
          {
            continue;
          }
          int count = rule.Count;
          string directionCode = "";
          // Type 3 reads component name, settings file and direction code from the tokens at
          // indexes 2 to 4, with DefaultValue and DefaultUnit filling a missing tail; a two-token
          // row leaves all three empty.
          if (ruleType == 3)
          {
            if (count >= 5)
            {
              componentName = rule[2];
              configFile = rule[3];
              directionCode = rule[4];
            }
            else if (count == 4)
            {
              componentName = rule[2];
              configFile = rule[3];
              directionCode = DefaultUnit;
            }
            else if (count == 3)
            {
              componentName = rule[2];
              configFile = DefaultValue;
              directionCode = DefaultUnit;
            }
          }
          // Type 4 reads a length from the token at index 2, or uses 0 for a two-token row.
          // Example: row "D50 4 25" gives length 25 and reaches mode 3, the pipe lengthening.
          if (ruleType == 4)
          {
            if (count >= 3)
            {
              try
              {
                length = Convert.ToDouble(rule[2]);
              }
              catch
              {
                continue;
              }
            }
            else if (count == 2)
              length = 0.0;
          }
          // Type 5 reads settings file and direction code from the tokens at indexes 2 and 3, with
          // the same defaults for missing ones.
          if (ruleType == 5)
          {
            if (count >= 4)
            {
              configFile = rule[2];
              directionCode = rule[3];
            }
            else if (count == 3)
            {
              configFile = rule[2];
              directionCode = DefaultUnit;
            }
            else if (count == 2)
            {
              configFile = DefaultValue;
              directionCode = DefaultUnit;
            }
          }
          // A direction code matching none of the resource strings becomes 0, which covers the
          // empty code left by type 4 rows.
          this.ParseCode(directionCode, ref direction);
          // File types are shifted down by one to mode numbers, so 3, 4 and 5 become modes 2, 3
          // and 4. Type 2 is excluded because it would become mode 1 and reenter this lookup. Type
          // 1 becomes 0, which no mode handles.
          if (ruleType != 2)
            this.CreateConnectionByType(firstChange, secondChange, spliceRules, ruleType - 1, configFile, length, componentName, direction, ref connections);
        }
      }
    }

    /// <summary>
    /// Extends one pipe toward the other along its own direction instead of inserting a component.
    /// The change with the smaller or equal thickness is moved, the first one on a tie. Both pipes
    /// are then recorded, first then second.
    /// </summary>
    private void CreateBeamConnection(
      LevelChange firstChange,
      LevelChange secondChange,
      double distance,
      ref Connections connections)
    {
      Part cuttedPipe1 = firstChange.cuttedPipe;
      Part cuttedPipe2 = secondChange.cuttedPipe;
      cuttedPipe1.Select();
      cuttedPipe2.Select();
      Point point1 = new Point();
      Point point2 = new Point();
      Point point3 = new Point();
      Point point4 = new Point();
      this.GetEndPoints(cuttedPipe1, ref point1, ref point2, firstChange.reverse);
      this.GetEndPoints(cuttedPipe2, ref point3, ref point4, secondChange.reverse);
      if (firstChange.thickness <= secondChange.thickness)
        this.MoveContourPoint(ref cuttedPipe1, ref point1, ref point2, ref point3, distance);
      else
        this.MoveContourPoint(ref cuttedPipe2, ref point4, ref point3, ref point2, distance);
      connections.partsForConnection.Add(cuttedPipe1);
      connections.partsForConnection.Add(cuttedPipe2);
    }

    /// <summary>
    /// Places the end at point2 at point3 plus a vector of length distanceX pointing from point1
    /// toward point2. Example: point1 (0,0,0), point2 (1000,0,0), point3 (1200,0,0) and a distance
    /// of 50 give the vector (50,0,0), so the end becomes (1250,0,0).
    /// </summary>
    private void MoveContourPoint(
      ref Part part,
      ref Point point1,
      ref Point point2,
      ref Point point3,
      double distanceX)
    {
      Vector vector = new Vector(point2 - point1);
      vector.Normalize(distanceX);
      // Only a part whose type name is exactly PolyBeam has its contour searched. The first
      // contour point equal to point2 in all three coordinates is moved. If none matches, the
      // contour is unchanged but Modify still runs.
      if (part.ToString() == "Tekla.Structures.Model.PolyBeam")
      {
        ArrayList contourPoints = (part as PolyBeam).Contour.ContourPoints;
        for (int index = 0; index < contourPoints.Count; ++index)
        {
          ContourPoint contourPoint = contourPoints[index] as ContourPoint;
          if (Compare.EQ(point2.X, contourPoint.X) && Compare.EQ(point2.Y, contourPoint.Y) && Compare.EQ(point2.Z, contourPoint.Z))
          {
            contourPoint.X = point3.X + vector.X;
            contourPoint.Y = point3.Y + vector.Y;
            contourPoint.Z = point3.Z + vector.Z;
            break;
          }
        }
      }
      else
      {
        // For any other part, only the point2 object is reassigned before Modify.
        point2.X = point3.X + vector.X;
        point2.Y = point3.Y + vector.Y;
        point2.Z = point3.Z + vector.Z;
      }
      part.Modify();
    }

    /// <summary>
    /// Inserts a component with a fixed name and number, with attributes loaded from configFile. A
    /// cb of 0 leaves the direction automatic; any other cb sets an explicit up vector. The change
    /// with the larger thickness is primary, the second one on a tie. Parts are recorded as first
    /// pipe, child beams, second pipe, and MarkBeams runs on the children last.
    /// </summary>
    private void CreateComponentConnection(
      LevelChange firstChange,
      LevelChange secondChange,
      string configFile,
      int cb,
      ref Connections connections)
    {
      Vector vector = new Vector();
      this.SetDirectionVector(cb, ref vector);
      Tekla.Structures.Model.Connection connection = new Tekla.Structures.Model.Connection();
      connection.Name = "UD13 10 StLifeC";
      connection.Number = 195;
      connection.LoadAttributesFromFile(configFile);
      if (cb == 0)
        connection.AutoDirectionType = AutoDirectionTypeEnum.AUTODIR_BASIC;
      else
      {
        connection.UpVector = vector;
        connection.AutoDirectionType = AutoDirectionTypeEnum.AUTODIR_NA;
      }
      if (firstChange.thickness <= secondChange.thickness)
      {
        connection.SetPrimaryObject(secondChange.cuttedPipe);
        connection.SetSecondaryObject(firstChange.cuttedPipe);
      }
      else
      {
        connection.SetPrimaryObject(firstChange.cuttedPipe);
        connection.SetSecondaryObject(secondChange.cuttedPipe);
      }
      connection.Insert();
      connections.partsForConnection.Add(firstChange.cuttedPipe);
      this.CollectBeams(connection.GetChildren(), ref connections);
      connections.partsForConnection.Add(secondChange.cuttedPipe);
      this.MarkBeams(connection.GetChildren());
    }

    /// <summary>
    /// Runs one curve mode. Mode 1 searches the curve rules by profile and angle, 2 inserts the
    /// named component, and 3 builds a planar connection. Modes 4 and 5 build concrete and steel
    /// curves with curvesValue, and 6 inserts the collision-plane component. Other values do
    /// nothing.
    /// </summary>
    private void CreateConnectionByMode(
      LevelChange firstChange,
      LevelChange secondChange,
      ArrayList curveRules,
      double angle,
      string curvesConf,
      string curvesNameCpp,
      int curvesCB,
      double curvesValue,
      int curvesPicCB,
      ref Connections connections)
    {
      switch (curvesPicCB)
      {
        case 1:
          this.CreateConnectionsFromRules(firstChange, secondChange, curveRules, angle, ref connections);
          break;
        case 2:
          this.CreateComponentFromDefinition(firstChange, secondChange, curvesNameCpp, curvesConf, curvesCB, ref connections);
          break;
        case 3:
          this.BuildPlanarConnection(firstChange, secondChange, ref connections);
          break;
        case 4:
          this.BuildConnection(firstChange, secondChange, ConnectionType.ConcreteCurve, curvesValue, ref connections);
          break;
        case 5:
          this.BuildConnection(firstChange, secondChange, ConnectionType.SteelCurve, curvesValue, ref connections);
          break;
        case 6:
          this.CreateSimpleConnection(firstChange, secondChange, curvesConf, curvesCB, ref connections);
          break;
      }
    }

    /// <summary>
    /// A row needs at least five tokens: profile, minimum angle, maximum angle, slope code and rule
    /// type; rows whose numbers do not parse are skipped. The first row that fits the angle, slope
    /// and type tests in the final check is run and ends the search, so row order in the file sets
    /// priority.
    /// </summary>
    private void CreateConnectionsFromRules(
      LevelChange firstChange,
      LevelChange secondChange,
      ArrayList curveRules,
      double angle,
      ref Connections connections)
    {
      string profile = firstChange.cuttedPipe.Profile.ProfileString;
      for (int index = 0; index < curveRules.Count; ++index)
      {
        List<string> rule = curveRules[index] as List<string>;
        if (rule.Count < 5 || rule[0] != profile)
          continue;
        string componentName = "";
        string configFile = "";
        int direction = 0;
        double curveValue = 0.0;
        double minAngle = 0.0;
        double maxAngle = 0.0;
        int slopeCode = 0;
        int ruleType = 0;
        try
        {
          minAngle = Convert.ToDouble(rule[1]);
          maxAngle = Convert.ToDouble(rule[2]);
          slopeCode = Convert.ToInt32(rule[3]);
          ruleType = Convert.ToInt32(rule[4]);
        }
        catch
        {
          continue;
        }
        int count = rule.Count;
        // Types 5 and 6 take a curve value from the token at index 5 only when the row has exactly
        // six tokens; any other length falls back to Constants.DEF.
        if (ruleType == 5 || ruleType == 6)
        {
          if (count == 6)
          {
            try
            {
              curveValue = Convert.ToDouble(rule[5]);
            }
            catch
            {
              continue;
            }
          }
          else
            curveValue = Constants.DEF;
        }
        string directionCode = "";
        // Type 7 reads settings file and direction code from the tokens at indexes 5 and 6, with
        // DefaultValue and DefaultUnit for missing ones.
        if (ruleType == 7)
        {
          if (count == 7)
          {
            configFile = rule[5];
            directionCode = rule[6];
          }
          else if (count == 6)
          {
            configFile = rule[5];
            directionCode = DefaultUnit;
          }
          else
          {
            configFile = DefaultValue;
            directionCode = DefaultUnit;
          }
        }
        // Type 3 reads component name, settings file and direction from the tokens at indexes 5 to
        // 7; with only five tokens the name stays empty.
        if (ruleType == 3)
        {
          if (count == 8)
          {
            componentName = rule[5];
            configFile = rule[6];
            directionCode = rule[7];
          }
          else if (count == 7)
          {
            componentName = rule[5];
            configFile = rule[6];
            directionCode = DefaultUnit;
          }
          else if (count == 6)
          {
            componentName = rule[5];
            configFile = DefaultValue;
            directionCode = DefaultUnit;
          }
          else
          {
            componentName = "";
            configFile = DefaultValue;
            directionCode = DefaultUnit;
          }
        }
        this.ParseCode(directionCode, ref direction);
        // The angle range is inclusive, and the slope code is compared minus one against
        // j_slopesCB2. Types shift down by one: 3 to the named component, 4 to planar, 5 and 6 to
        // the concrete and steel curves, and 7 to the collision-plane component. Type 2 would
        // reenter this lookup. Example: row "D50 30 60 1 5 200" at 45 degrees with j_slopesCB2 0
        // builds a concrete curve with value 200.
        if (minAngle <= angle && angle <= maxAngle && this.pluginData.j_slopesCB2 == slopeCode - 1 && ruleType != 2)
        {
          this.CreateConnectionByMode(firstChange, secondChange, curveRules, angle, configFile, componentName, direction, curveValue, ruleType - 1, ref connections);
          return;
        }
      }
    }

    /// <summary>
    /// Turns a direction code into an index from 0 to 6 by comparing it with localized resource
    /// strings; the index is later used as cb. Codes matching nothing, including empty ones, give
    /// 0, which the components treat as automatic direction.
    /// </summary>
    private void ParseCode(string code, ref int number)
    {
      if (code == StringResourceLoader.GetString(800))
        number = 0;
      else if (code == StringResourceLoader.GetString(831))
        number = 1;
      else if (code == StringResourceLoader.GetString(824))
        number = 2;
      else if (code == StringResourceLoader.GetString(821))
        number = 3;
      else if (code == StringResourceLoader.GetString(822))
        number = 4;
      else if (code == StringResourceLoader.GetString(819))
        number = 5;
      else if (code == StringResourceLoader.GetString(844))
        number = 6;
      else
        number = 0;
    }

    /// <summary>
    /// Appends one token list per line of fileName to rows, splitting on spaces and tabs; blank
    /// lines still add an empty row, which the rule lookups reject by their token-count checks.
    /// </summary>
    private void ReadConnectionFile(ref ArrayList rows, string fileName)
    {
      TextReader reader = new StreamReader(fileName);
      string line;
      while ((line = reader.ReadLine()) != null)
      {
        // Runs of separators yield empty strings, which SplitAndAdd drops, so "D50  4" gives just
        // the tokens D50 and 4.
        string[] items = line.Split(new char[] { ' ', '\t' });
        List<string> row = new List<string>();
        CSTubesinfloorslabsNetm063Plugin.SplitAndAdd(items, ref row);
        rows.Add(row);
      }
      reader.Close();
    }

    private static void SplitAndAdd(string[] items, ref List<string> row)
    {
      for (int index = 0; index < items.Length; ++index)
      {
        string item = items[index];
        if (item != "")
          row.Add(item);
      }
    }

    /// <summary>
    /// Maps a direction index to an axis vector of length 1000. Indexes 1 and 2 give +X and −X, 3
    /// and 4 give +Z and −Z, and 5 and 6 give +Y and −Y. Index 0 also gives +Z, and any other index
    /// leaves the vector as passed in.
    /// </summary>
    private void SetDirectionVector(int cb, ref Vector vector)
    {
      switch (cb)
      {
        case 0:
          vector = new Vector(0.0, 0.0, 1000.0);
          break;
        case 1:
          vector = new Vector(1000.0, 0.0, 0.0);
          break;
        case 2:
          vector = new Vector(-1000.0, 0.0, 0.0);
          break;
        case 3:
          vector = new Vector(0.0, 0.0, 1000.0);
          break;
        case 4:
          vector = new Vector(0.0, 0.0, -1000.0);
          break;
        case 5:
          vector = new Vector(0.0, 1000.0, 0.0);
          break;
        case 6:
          vector = new Vector(0.0, -1000.0, 0.0);
          break;
      }
    }

    /// <summary>
    /// Maps the indexes 0 to 6 to the codes 7, 0, 1, 6, 5, 3 and 4 in that order; any other index
    /// leaves code unchanged.
    /// </summary>
    private void MapIndexToCode(int index, ref int code)
    {
      switch (index)
      {
        case 0:
          code = 7;
          break;
        case 1:
          code = 0;
          break;
        case 2:
          code = 1;
          break;
        case 3:
          code = 6;
          break;
        case 4:
          code = 5;
          break;
        case 5:
          code = 3;
          break;
        case 6:
          code = 4;
          break;
      }
    }

    /// <summary>
    /// Inserts the component named nameCpp with number -1 and attributes from configFile, with the
    /// first pipe as primary and the second as secondary. It uses the same cb rule for direction as
    /// the other components. The work plane is switched to the global one for the insertion and
    /// restored afterwards, so the setup happens in global coordinates whatever plane was current.
    /// </summary>
    private void CreateComponentFromDefinition(
      LevelChange firstChange,
      LevelChange secondChange,
      string nameCpp,
      string configFile,
      int cb,
      ref Connections connections)
    {
      TransformationPlane savedPlane = this.model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
      this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(new TransformationPlane());
      Vector vector = new Vector();
      this.SetDirectionVector(cb, ref vector);
      Tekla.Structures.Model.Connection connection = new Tekla.Structures.Model.Connection();
      connection.Name = nameCpp;
      connection.Number = -1;
      connection.LoadAttributesFromFile(configFile);
      if (cb == 0)
        connection.AutoDirectionType = AutoDirectionTypeEnum.AUTODIR_BASIC;
      else
      {
        connection.UpVector = vector;
        connection.AutoDirectionType = AutoDirectionTypeEnum.AUTODIR_NA;
      }
      connection.SetPrimaryObject(firstChange.cuttedPipe);
      connection.SetSecondaryObject(secondChange.cuttedPipe);
      connection.Insert();
      connections.partsForConnection.Add(firstChange.cuttedPipe);
      // Children are only marked and recorded when GetChildren returns something; either way the
      // first pipe is recorded before them and the second after.
      if (connection.GetChildren() != null)
      {
        this.MarkBeams(connection.GetChildren());
        this.CollectBeams(connection.GetChildren(), ref connections);
      }
      connections.partsForConnection.Add(secondChange.cuttedPipe);
      this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(savedPlane);
    }

    /// <summary>
    /// Inserts a fixed component positioned by collision plane, with attributes from
    /// splicesConfigFile. If insertion with the first pipe as primary fails, the roles are swapped
    /// and insertion is tried once more. The children are then marked and recorded between the two
    /// pipes.
    /// </summary>
    private void CreateSimpleConnection(
      LevelChange firstChange,
      LevelChange secondChange,
      string splicesConfigFile,
      int splicesCB,
      ref Connections connections)
    {
      Vector vector = new Vector();
      this.SetDirectionVector(splicesCB, ref vector);
      Tekla.Structures.Model.Connection connection = new Tekla.Structures.Model.Connection();
      connection.Name = "UD99 Name";
      connection.Number = 89;
      connection.LoadAttributesFromFile(splicesConfigFile);
      connection.PositionType = PositionTypeEnum.COLLISION_PLANE;
      if (splicesCB == 0)
        connection.AutoDirectionType = AutoDirectionTypeEnum.AUTODIR_BASIC;
      else
      {
        connection.UpVector = vector;
        connection.AutoDirectionType = AutoDirectionTypeEnum.AUTODIR_NA;
      }
      connection.SetPrimaryObject(firstChange.cuttedPipe);
      connection.SetSecondaryObject(secondChange.cuttedPipe);
      if (!connection.Insert())
      {
        connection.SetPrimaryObject(secondChange.cuttedPipe);
        connection.SetSecondaryObject(firstChange.cuttedPipe);
        connection.Insert();
      }
      this.MarkBeams(connection.GetChildren());
      connections.partsForConnection.Add(firstChange.cuttedPipe);
      this.CollectBeams(connection.GetChildren(), ref connections);
      connections.partsForConnection.Add(secondChange.cuttedPipe);
    }
  }
}
