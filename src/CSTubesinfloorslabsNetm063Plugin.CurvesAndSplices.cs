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
    private bool AllPipesHaveNoSlabs(List<Pipes> pipes)
    {
      // True also for an empty list.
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

    private void ApplyTubesToSlabs(ArrayList connectionsWithSameChildren)
    {
      // 0 joins each part's assembly as a sub-assembly, 1 adds the loose parts, and 2 shop-welds
      // each part to the slab. Any other value attaches nothing.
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

    private void AddPartsToSlabAssemblies(ArrayList connectionsWithSameChildren)
    {
      for (int index1 = 0; index1 < connectionsWithSameChildren.Count; ++index1)
      {
        Connections connections = connectionsWithSameChildren[index1] as Connections;
        Assembly assembly = connections.slab.GetAssembly();
        for (int index2 = 0; index2 < connections.partsForConnection.Count; ++index2)
        {
          Part component = connections.partsForConnection[index2] as Part;
          // Adding parts one by one only stages them; a single Modify per slab stores the change.
          assembly.Add((IAssemblable) component);
        }
        assembly.Modify();
      }
    }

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

    private void BuildConnectionGroups(ref ArrayList LevelChanges, ref ArrayList connectionsWithSameChildren)
    {
      for (int index1 = 0; index1 < LevelChanges.Count; ++index1)
      {
        ArrayList TwistCouplingPairs1 = LevelChanges[index1] as ArrayList;
        Connections connections = new Connections();
        // Every group is expected to have at least one entry, since element 0 is read before the
        // count is checked.
        LevelChange level1 = TwistCouplingPairs1[0] as LevelChange;
        connections.slab = level1.slab;
        // A group with a single level change has no neighbour to join, so its pipe is only listed
        // for attaching to the slab. With two or more, each adjacent pair is processed.
        if (TwistCouplingPairs1.Count <= 1)
        {
          if (TwistCouplingPairs1.Count == 1)
            connections.partsForConnection.Add((object) level1.cuttedPipe);
        }
        else
          this.ProcessPipePair(ref TwistCouplingPairs1, index1, LevelChanges.Count - 1, ref connections);
        // The slab is taken from the group's first entry, and all parts gathered for the group are
        // later attached to that slab.
        connectionsWithSameChildren.Add((object) connections);
      }
    }

    private void ProcessPipePair(
      ref ArrayList levelChanges,
      int groupIndex,
      int lastGroupIndex,
      ref Connections connectionsWithSameChildren)
    {
      ArrayList UDAsForCurves = new ArrayList();
      ArrayList UDAsForSplices = new ArrayList();
      // Rule files are read once per group, and only when the dialog selects the rule-list mode.
      if (this.pluginData.curvesPicCB == 1)
      {
        string curvesBrowse = this.pluginData.curvesBrowse;
        this.ReadConnectionFile(ref UDAsForCurves, curvesBrowse);
      }
      if (this.pluginData.splicesPicCB == 1)
      {
        string splicesBrowse = this.pluginData.splicesBrowse;
        this.ReadConnectionFile(ref UDAsForSplices, splicesBrowse);
      }
      for (int index = 0; index < levelChanges.Count - 1; ++index)
      {
        Point point1 = new Point();
        Point point2 = new Point();
        Point point3 = new Point();
        Point point4 = new Point();
        LevelChange machineryLoc1 = levelChanges[index] as LevelChange;
        LevelChange machineryLoc2 = levelChanges[index + 1] as LevelChange;
        machineryLoc1.cuttedPipe.Select();
        machineryLoc2.cuttedPipe.Select();
        // The outputs are passed in swapped order for the first pipe, so that point1 and point2
        // and point3 and point4 give directions that can be compared across the joint.
        this.GetEndPoints(machineryLoc1.cuttedPipe, ref point2, ref point1, machineryLoc1.reverse);
        this.GetEndPoints(machineryLoc2.cuttedPipe, ref point3, ref point4, machineryLoc2.reverse);
        double angle = 0.0;
        this.CalculateBendAngle(point1, point2, point3, point4, ref angle);
        if (Compare.EQ(angle, 180.0))
        {
          int settingSplicesUserDefinedFittings = this.pluginData.splicesPicCB;
          Input.Def(ref this.pluginData.splicesConf, "CS_Tubes_in_floor_slabs_Net_m063.txt");
          string splicesConfigFile = this.pluginData.splicesConf;
          Input.Def(ref this.pluginData.splicesValue, 0.0);
          double splicesValue = this.pluginData.splicesValue;
          string splicesNameCpp = this.pluginData.splicesNameCpp;
          int splicesCb = this.pluginData.splicesCB;
          this.CreateConnectionByType(machineryLoc1, machineryLoc2, UDAsForSplices, settingSplicesUserDefinedFittings, splicesConfigFile, splicesValue, splicesNameCpp, splicesCb, ref connectionsWithSameChildren);
        }
        else if (Compare.NE(angle, 0.0))
        {
          Input.Def(ref this.pluginData.curvesValue, Constants.DEF);
          Input.Def(ref this.pluginData.curvesConf, "CS_Tubes_in_floor_slabs_Net_m063.txt");
          Input.Def(ref this.pluginData.curvesCB, 0);
          string curvesConf = this.pluginData.curvesConf;
          string curvesNameCpp = this.pluginData.curvesNameCpp;
          int curvesCb = this.pluginData.curvesCB;
          double curvesValue = this.pluginData.curvesValue;
          int curvesPicCb = this.pluginData.curvesPicCB;
          this.CreateConnectionByMode(machineryLoc1, machineryLoc2, UDAsForCurves, angle, curvesConf, curvesNameCpp, curvesCb, curvesValue, curvesPicCb, ref connectionsWithSameChildren);
        }
      }
    }

    private void CalculateBendAngle(
      Point point1,
      Point point2,
      Point point3,
      Point point4,
      ref double angle)
    {
      // Only point1 and point2 are used afterwards, and both are passed in unchanged; Point is a
      // reference type, so zeroing Z on these aliases flattens the caller's point1 and point2
      // before the vectors are formed.
      Point point2_1 = point1;
      point2_1.Z = 0.0;
      Point point2_2 = point2;
      point2_2.Z = 0.0;
      point3.Z = 0.0;
      point4.Z = 0.0;
      // The bend angle is measured between the two segment directions, in degrees (0 to 180). The
      // result of 180 is treated as a straight run and gets a splice; 0 gets no fitting.
      angle = new Vector(point2 - point1).GetAngleBetween(new Vector(point4 - point3)) * 180.0 / Math.PI;
    }

    private void CreateConnectionByType(
      LevelChange machineryLoc1,
      LevelChange machineryLoc2,
      ArrayList UDAsForSplices,
      int settingSplicesUserDefinedFittings,
      string splicesConfigFile,
      double splicesLength,
      string splicesName,
      int splicesNumber,
      ref Connections connectionsWithSameChildren)
    {
      switch (settingSplicesUserDefinedFittings)
      {
        case 1:
          this.CreateConnectionsFromLists(machineryLoc1, machineryLoc2, UDAsForSplices, ref connectionsWithSameChildren);
          break;
        case 2:
          this.CreateComponentFromDefinition(machineryLoc1, machineryLoc2, splicesName, splicesConfigFile, splicesNumber, ref connectionsWithSameChildren);
          break;
        case 3:
          this.CreateBeamConnection(machineryLoc1, machineryLoc2, splicesLength, ref connectionsWithSameChildren);
          break;
        case 4:
          this.CreateComponentConnection(machineryLoc1, machineryLoc2, splicesConfigFile, splicesNumber, ref connectionsWithSameChildren);
          break;
      }
    }

    private void CreateConnectionsFromLists(
      LevelChange machineryLoc1,
      LevelChange machineryLoc2,
      ArrayList UDAsForSplices,
      ref Connections connectionsWithSameChildren)
    {
      string str1 = machineryLoc1.cuttedPipe.Profile.ProfileString;
      for (int index = 0; index < UDAsForSplices.Count; ++index)
      {
        List<string> udasForSplice = UDAsForSplices[index] as List<string>;
        // Splice rows are matched on the profile string of the first pipe only; a row needs at
        // least a profile and a type code.
        if (udasForSplice.Count >= 2 && udasForSplice[0] == str1)
        {
          string str2 = "";
          string Content = "";
          int num2 = 0;
          double num3 = 0.0;
          int num4 = 0;
          try
          {
            num4 = Convert.ToInt32(udasForSplice[1]);
          }
          catch
          {
            continue;
          }
          int count = udasForSplice.Count;
          string str3 = "";
          if (num4 == 3)
          {
            if (count >= 5)
            {
              str2 = udasForSplice[2];
              Content = udasForSplice[3];
              str3 = udasForSplice[4];
            }
            else if (count == 4)
            {
              str2 = udasForSplice[2];
              Content = udasForSplice[3];
              str3 = DefaultUnit;
            }
            else if (count == 3)
            {
              str2 = udasForSplice[2];
              Content = DefaultValue;
              str3 = DefaultUnit;
            }
          }
          if (num4 == 4)
          {
            if (count >= 3)
            {
              try
              {
                num3 = Convert.ToDouble(udasForSplice[2]);
              }
              catch
              {
                continue;
              }
            }
            else if (count == 2)
              num3 = 0.0;
          }
          if (num4 == 5)
          {
            if (count >= 4)
            {
              Content = udasForSplice[2];
              str3 = udasForSplice[3];
            }
            else if (count == 3)
            {
              Content = udasForSplice[2];
              str3 = DefaultUnit;
            }
            else if (count == 2)
            {
              Content = DefaultValue;
              str3 = DefaultUnit;
            }
          }
          this.ParseCode(str3, ref num2);
          if (num4 != 2)
            this.CreateConnectionByType(machineryLoc1, machineryLoc2, UDAsForSplices, num4 - 1, Content, num3, str2, num2, ref connectionsWithSameChildren);
        }
      }
    }

    private void CreateBeamConnection(
      LevelChange machineryLoc1,
      LevelChange machineryLoc2,
      double distance,
      ref Connections connectionsWithSameChildren)
    {
      Part cuttedPipe1 = machineryLoc1.cuttedPipe;
      Part cuttedPipe2 = machineryLoc2.cuttedPipe;
      cuttedPipe1.Select();
      cuttedPipe2.Select();
      Point point1 = new Point();
      Point point2 = new Point();
      Point point3 = new Point();
      Point point4 = new Point();
      this.GetEndPoints(cuttedPipe1, ref point1, ref point2, machineryLoc1.reverse);
      this.GetEndPoints(cuttedPipe2, ref point3, ref point4, machineryLoc2.reverse);
      // The pipe with the smaller or equal thickness is the one lengthened to reach its neighbour;
      // the thicker pipe keeps its geometry.
      if (machineryLoc1.thickness <= machineryLoc2.thickness)
        this.MoveContourPoint(ref cuttedPipe1, ref point1, ref point2, ref point3, distance);
      else
        this.MoveContourPoint(ref cuttedPipe2, ref point4, ref point3, ref point2, distance);
      connectionsWithSameChildren.partsForConnection.Add((object) cuttedPipe1);
      connectionsWithSameChildren.partsForConnection.Add((object) cuttedPipe2);
    }

    private void MoveContourPoint(
      ref Part part,
      ref Point point1,
      ref Point point2,
      ref Point point3,
      double distanceX)
    {
      Vector vector = new Vector(point2 - point1);
      vector.Normalize(distanceX);
      // Only polybeams have a contour whose matching point can be edited in place. For other
      // parts, the end point returned by GetEndPoints is moved instead, and Modify then writes it
      // back to the part.
      if (((object) part).ToString() == "Tekla.Structures.Model.PolyBeam")
      {
        ArrayList contourPoints = (part as PolyBeam).Contour.ContourPoints;
        for (int index = 0; index < contourPoints.Count; ++index)
        {
          ContourPoint contourPoint = contourPoints[index] as ContourPoint;
          // Only the first contour point equal to the free end, within Compare tolerance, is
          // moved. If no point matches, the part is still modified but unchanged.
          if (Compare.EQ(point2.X, contourPoint.X) && Compare.EQ(point2.Y, contourPoint.Y) && Compare.EQ(point2.Z, contourPoint.Z))
          {
            // The new end lies distanceX beyond the other pipe's near end, along this pipe's
            // direction. With distanceX 50 and the direction along +X, the end goes to point3.X +
            // 50.
            contourPoint.X = point3.X + vector.X;
            contourPoint.Y = point3.Y + vector.Y;
            contourPoint.Z = point3.Z + vector.Z;
            break;
          }
        }
      }
      else
      {
        point2.X = point3.X + vector.X;
        point2.Y = point3.Y + vector.Y;
        point2.Z = point3.Z + vector.Z;
      }
      ((ModelObject) part).Modify();
    }

    private void CreateComponentConnection(
      LevelChange machineryLoc1,
      LevelChange machineryLoc2,
      string configFile,
      int cb,
      ref Connections connectionsWithSameChildren)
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
      // The thicker pipe is made the primary object; for equal thickness the second pipe is
      // primary.
      if (machineryLoc1.thickness <= machineryLoc2.thickness)
      {
        connection.SetPrimaryObject((ModelObject) machineryLoc2.cuttedPipe);
        connection.SetSecondaryObject((ModelObject) machineryLoc1.cuttedPipe);
      }
      else
      {
        connection.SetPrimaryObject((ModelObject) machineryLoc1.cuttedPipe);
        connection.SetSecondaryObject((ModelObject) machineryLoc2.cuttedPipe);
      }
      connection.Insert();
      // The parts list is kept in the order first pipe, fitting parts, second pipe.
      connectionsWithSameChildren.partsForConnection.Add((object) machineryLoc1.cuttedPipe);
      this.CollectBeams(connection.GetChildren(), ref connectionsWithSameChildren);
      connectionsWithSameChildren.partsForConnection.Add((object) machineryLoc2.cuttedPipe);
      this.MarkBeams(connection.GetChildren());
    }

    private void CreateConnectionByMode(
      LevelChange machineryLoc1,
      LevelChange machineryLoc2,
      ArrayList UDAsForCurves,
      double angle,
      string curvesConf,
      string curvesNameCpp,
      int curvesCB,
      double curvesValue,
      int curvesPicCB,
      ref Connections connectionsWithSameChildren)
    {
      switch (curvesPicCB)
      {
        case 1:
          this.CreateConnectionsFromRules(machineryLoc1, machineryLoc2, UDAsForCurves, angle, ref connectionsWithSameChildren);
          break;
        case 2:
          this.CreateComponentFromDefinition(machineryLoc1, machineryLoc2, curvesNameCpp, curvesConf, curvesCB, ref connectionsWithSameChildren);
          break;
        case 3:
          this.BuildPlanarConnection(machineryLoc1, machineryLoc2, ref connectionsWithSameChildren);
          break;
        case 4:
          this.BuildConnection(machineryLoc1, machineryLoc2, ConnectionType.ConcreteCurve, curvesValue, ref connectionsWithSameChildren);
          break;
        case 5:
          this.BuildConnection(machineryLoc1, machineryLoc2, ConnectionType.SteelCurve, curvesValue, ref connectionsWithSameChildren);
          break;
        case 6:
          this.CreateSimpleConnection(machineryLoc1, machineryLoc2, curvesConf, curvesCB, ref connectionsWithSameChildren);
          break;
      }
    }

    private void CreateConnectionsFromRules(
      LevelChange machineryLoc1,
      LevelChange machineryLoc2,
      ArrayList UDAsForCurves,
      double angle,
      ref Connections connectionsWithSameChildren)
    {
      string str1 = machineryLoc1.cuttedPipe.Profile.ProfileString;
      for (int index1 = 0; index1 < UDAsForCurves.Count; ++index1)
      {
        List<string> udAsForCurf = UDAsForCurves[index1] as List<string>;
        // A curve rule needs at least profile, minimum angle, maximum angle, slope code and mode
        // code; shorter rows, rows for other profiles, and rows with unparsable numbers are
        // skipped.
        if (udAsForCurf.Count < 5 || udAsForCurf[0] != str1)
          continue;
        string Content1 = "";
        string Content2 = "";
        int num1 = 0;
        double num2 = 0.0;
        double num3 = 0.0;
        double num4 = 0.0;
        int num5 = 0;
        int num6 = 0;
        try
        {
          num3 = Convert.ToDouble(udAsForCurf[1]);
          num4 = Convert.ToDouble(udAsForCurf[2]);
          num5 = Convert.ToInt32(udAsForCurf[3]);
          num6 = Convert.ToInt32(udAsForCurf[4]);
        }
        catch
        {
          continue;
        }
        int count = udAsForCurf.Count;
        if (num6 == 5 || num6 == 6)
        {
          if (count == 6)
          {
            try
            {
              num2 = Convert.ToDouble(udAsForCurf[5]);
            }
            catch
            {
              continue;
            }
          }
          else
            num2 = Constants.DEF;
        }
        string str2 = "";
        if (num6 == 7)
        {
          if (count == 7)
          {
            Content2 = udAsForCurf[5];
            str2 = udAsForCurf[6];
          }
          else if (count == 6)
          {
            Content2 = udAsForCurf[5];
            str2 = DefaultUnit;
          }
          else
          {
            Content2 = DefaultValue;
            str2 = DefaultUnit;
          }
        }
        if (num6 == 3)
        {
          if (count == 8)
          {
            Content1 = udAsForCurf[5];
            Content2 = udAsForCurf[6];
            str2 = udAsForCurf[7];
          }
          else if (count == 7)
          {
            Content1 = udAsForCurf[5];
            Content2 = udAsForCurf[6];
            str2 = DefaultUnit;
          }
          else if (count == 6)
          {
            Content1 = udAsForCurf[5];
            Content2 = DefaultValue;
            str2 = DefaultUnit;
          }
          else
          {
            Content1 = "";
            Content2 = DefaultValue;
            str2 = DefaultUnit;
          }
        }
        this.ParseCode(str2, ref num1);
        // A rule matches when the bend angle lies inside its closed range [min, max] and its slope
        // code, minus one, equals the slope choice in the dialog. For example, a row "P 80 100 1
        // 4" matches angles 80 to 100 with slope choice 0.
        if (num3 <= angle && angle <= num4 && this.pluginData.j_slopesCB2 == num5 - 1 && num6 != 2)
        {
          // The rule's mode code is shifted down by one in the same way as for splices; code 2 is
          // excluded so the rule lookup never calls itself again. Only the first matching rule is
          // applied.
          this.CreateConnectionByMode(machineryLoc1, machineryLoc2, UDAsForCurves, angle, Content2, Content1, num1, num2, num6 - 1, ref connectionsWithSameChildren);
          return;
        }
      }
    }

    /// <summary>
    /// Unit text is compared with localized strings; unknown or empty text maps to 0.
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

    private void ReadConnectionFile(ref ArrayList rows, string fileName)
    {
      TextReader reader = new StreamReader(fileName);
      string line;
      while ((line = reader.ReadLine()) != null)
      {
        // Fields are separated by spaces or tabs. Empty strings from repeated separators are
        // dropped, so an empty line still gives an empty row, and later code skips it by its count
        // check.
        string[] items = line.Split(new char[] { ' ', '\t' });
        List<string> row = new List<string>();
        CSTubesinfloorslabsNetm063Plugin.SplitAndAdd(items, ref row);
        rows.Add((object) row);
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

    private void SetDirectionVector(int cb, ref Vector vector)
    {
      // Case 0 gives the same vector as case 3, but callers using 0 select automatic direction and
      // ignore the vector. Values outside 0 to 6 leave the vector unchanged.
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

    private void CreateComponentFromDefinition(
      LevelChange machineryLoc1,
      LevelChange machineryLoc2,
      string nameCpp,
      string configFile,
      int cb,
      ref Connections connectionsWithSameChildren)
    {
      // The current work plane is saved and the global plane is set, so that the up vector from
      // SetDirectionVector is read in global axes; the saved plane is restored at the end.
      TransformationPlane planeHandler = this.model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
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
      connection.SetPrimaryObject((ModelObject) machineryLoc1.cuttedPipe);
      connection.SetSecondaryObject((ModelObject) machineryLoc2.cuttedPipe);
      connection.Insert();
      connectionsWithSameChildren.partsForConnection.Add((object) machineryLoc1.cuttedPipe);
      // Children are read only when the call returns a list. CreateComponentConnection and
      // CreateSimpleConnection use them without this check.
      if (connection.GetChildren() != null)
      {
        this.MarkBeams(connection.GetChildren());
        this.CollectBeams(connection.GetChildren(), ref connectionsWithSameChildren);
      }
      connectionsWithSameChildren.partsForConnection.Add((object) machineryLoc2.cuttedPipe);
      this.model.GetWorkPlaneHandler().SetCurrentTransformationPlane(planeHandler);
    }

    private void CreateSimpleConnection(
      LevelChange machineryLoc1,
      LevelChange machineryLoc2,
      string splicesConfigFile,
      int splicesCB,
      ref Connections connectionsWithSameChildren)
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
      connection.SetPrimaryObject((ModelObject) machineryLoc1.cuttedPipe);
      connection.SetSecondaryObject((ModelObject) machineryLoc2.cuttedPipe);
      // If insertion fails with this primary/secondary order, the roles are swapped and insertion
      // is tried once more. The result of the second try is not checked.
      if (!connection.Insert())
      {
        connection.SetPrimaryObject((ModelObject) machineryLoc2.cuttedPipe);
        connection.SetSecondaryObject((ModelObject) machineryLoc1.cuttedPipe);
        connection.Insert();
      }
      this.MarkBeams(connection.GetChildren());
      connectionsWithSameChildren.partsForConnection.Add((object) machineryLoc1.cuttedPipe);
      this.CollectBeams(connection.GetChildren(), ref connectionsWithSameChildren);
      connectionsWithSameChildren.partsForConnection.Add((object) machineryLoc2.cuttedPipe);
    }
  }
}
