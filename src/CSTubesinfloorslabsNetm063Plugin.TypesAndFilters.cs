/*
 * Filter and geometry helpers that narrow model parts by class, name and material, step along
 * chains of beams end to end, measure a beam's solid depth and gather every beam in an assembly
 * tree. The Collect methods never clear their output; they append to the ArrayList passed by ref,
 * so one list can gather several passes. The geometry helpers do their work between setPlane Begin
 * and End calls on the beam's own coordinate system, and call Select on the beam after each. The
 * nested comparers give ArrayList.Sort orderings by X and by distance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;
using T3D = Tekla.Structures.Geometry3d;
namespace CS_Tubes_in_floor_slabs_Net_m063
{
    public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase
    {
		/// <summary>
		/// The numbers are explicit and not in declaration order, so code that casts stored
		/// integers to this enum depends on them: 7 reads as DIRECTION_AUTO and 2 matches no
		/// member.
		/// </summary>
		public enum DetailDirection
		{
			DIRECTION_AUTO = 7,
            DIRECTION_PLUS_X = 0,
            DIRECTION_MINUS_X = 1,
            DIRECTION_PLUS_Z = 6,
            DIRECTION_MINUS_Z = 5,
            DIRECTION_PLUS_Y = 3,
            DIRECTION_MINUS_Y = 4,

		}

		/// <summary>
		/// Each alias shares the number of a base member; Top and one are both 1, and SkipPipes and
		/// zero are both 0. A switch cannot list both names of one value, and ToString on such a
		/// value may return either name.
		/// </summary>
		private enum ConnectionType
		{
			zero = 0,
			one = 1,
			two = 2,
			three = 3,
			cham300 = 4,
			cham150 = 5,
			six = 6,
			seven = 7,
			AddPipes = 8,
			Top = one,
			Bottom = two,
			Taper = three,
			Start = six,
			End = seven,
			ConcreteCurve = cham300,
			SteelCurve = cham150,
			SkipPipes = zero
		}
	
		/// <summary>
		/// Values stored in Pipes.Intersection.slabsExits.
		/// </summary>
		public enum pipeSlabExit
		{
			start = 0,
			end = 1,
			inside = 2,
			outside = 3
			
		}
		/// <summary>
		/// Finds the first beam in m_beams with an end point equal to startPoint, each coordinate
		/// compared with cs_net_lib.Compare.EQ. On a match the beam is returned in beam and
		/// startPoint moves to the beam's other end, so repeated calls step along a chain. With no
		/// match both ref arguments stay unchanged. Every element must be a Beam, because a null
		/// from the cast fails at GetCoordinateSystem.
		/// </summary>
		private void FindNextBeam(ref Tekla.Structures.Geometry3d.Point startPoint, ref Tekla.Structures.Model.Beam beam, ArrayList m_beams)
		{
			for (int i = 0; i < m_beams.Count; i++)
			{
				Tekla.Structures.Model.Beam mybeam = m_beams[i] as Tekla.Structures.Model.Beam;
				Tekla.Structures.Geometry3d.CoordinateSystem cs = mybeam.GetCoordinateSystem();
				Tekla.Structures.Geometry3d.Point point1 = new Tekla.Structures.Geometry3d.Point();
				Tekla.Structures.Geometry3d.Point point2 = new Tekla.Structures.Geometry3d.Point();
				setPlane.AddPoints(new Point[] { startPoint} );
				setPlane.Begin(cs.Origin, cs.AxisX, cs.AxisY);
				mybeam.Select();
				cs = mybeam.GetCoordinateSystem();
				point1 = cs.Origin;
				// Only the X component of AxisX is added to the origin: origin (1000, 0, 0) with
				// AxisX (3000, 500, 0) gives (4000, 0, 0).
				point2 = new Tekla.Structures.Geometry3d.Point(cs.Origin.X+cs.AxisX.X, cs.Origin.Y, cs.Origin.Z);
				setPlane.AddPoints(new Point[] { point1});
				setPlane.AddPoints(new Point[] { point2});
				setPlane.End();		
				mybeam.Select();
				if( cs_net_lib.Compare.EQ(startPoint.X, point1.X) && cs_net_lib.Compare.EQ(startPoint.Y, point1.Y) && cs_net_lib.Compare.EQ(startPoint.Z, point1.Z))
				{
					beam = mybeam;
					startPoint = point2;
					break;
				}
				else if (cs_net_lib.Compare.EQ(startPoint.X, point2.X) && cs_net_lib.Compare.EQ(startPoint.Y, point2.Y) && cs_net_lib.Compare.EQ(startPoint.Z, point2.Z))
				{
					beam = mybeam;
					startPoint = point1;
					break;
				}
			}			
		}
		/// <summary>
		/// Returns the Z extent of the solid's bounding box, read while setPlane is begun on the
		/// beam's own coordinate system; a solid spanning Z -100 to 200 gives 300.
		/// </summary>
		private double  GetSolidDepth(Tekla.Structures.Model.Beam beam)
		{
			Tekla.Structures.Geometry3d.CoordinateSystem cs = beam.GetCoordinateSystem();
			setPlane.Begin(cs.Origin, cs.AxisX, cs.AxisY);
			beam.Select();
			Solid solid = beam.GetSolid();
			double dist = solid.MaximumPoint.Z - solid.MinimumPoint.Z;
			setPlane.End();
			beam.Select();
			return dist;
		}
		/// <summary>
		/// Appends each part that passes every active filter: class if myClass has entries, name if
		/// nameTest has entries, and material unless mat is empty. A part is appended once per
		/// matching entry, so repeated classes or names add it more than once. Every element must
		/// be a Part.
		/// </summary>
		private void CollectPartsByClassAndName(List<int> myClass, List<string> nameTest, string mat, ArrayList allConnectedBeams, ref ArrayList finallyConnectedBeams)
		{
			for (int i =0; i < allConnectedBeams.Count; i++)
			{
				Tekla.Structures.Model.Part partB = allConnectedBeams[i] as Tekla.Structures.Model.Part;
				if (myClass.Count > 0)
				{
					for (int j = 0; j < myClass.Count; j++)
					{
						// Classes are compared as text, so class 5 matches "5" but not "05".
						if (partB.Class == myClass[j].ToString())
						{
							if (nameTest.Count == 0)
							{
								if (partB.Material.MaterialString == mat || mat == "")
								{
									finallyConnectedBeams.Add(partB);
								}
							}
							else
							{
								CollectPartsByName(nameTest, partB, mat, ref finallyConnectedBeams);
							}
						}
					}
				}
				else
				{
					if (nameTest.Count > 0)
					{
						CollectPartsByName(nameTest, partB, mat, ref finallyConnectedBeams);
					}
					else
					{
						if (partB.Material.MaterialString == mat || mat == "")
						{
							finallyConnectedBeams.Add(partB);
						}
					}				
				}
			}
		}
		/// <summary>
		/// Appends partB once for each equal name in nameList if the material test also passes; an
		/// empty mat accepts any material.
		/// </summary>
		private void CollectPartsByName(List<string> nameList, Tekla.Structures.Model.Part partB, string mat, ref ArrayList onlyMyBeams)
		{
			for (int j = 0; j < nameList.Count; j++)
			{
				if (partB.Name == nameList[j])
				{
					if ((partB.Material.MaterialString == mat) || mat == "")
					{
					 onlyMyBeams.Add(partB);
					}
				}
			}
				
		}
		/// <summary>
		/// Uses the same class and name filtering as CollectPartsByClassAndName but has no material
		/// test; every element must be a Beam.
		/// </summary>
		private void CollectBeamsByClassAndName(List<int> myClass, List<string> nameList, ArrayList allConnectedBeams, ref ArrayList finallyConnectedBeams)
		{
			for (int i =0; i < allConnectedBeams.Count; i++)
			{
				Tekla.Structures.Model.Beam partB = allConnectedBeams[i] as Tekla.Structures.Model.Beam;
				if (myClass.Count > 0)
				{
					for (int j = 0; j < myClass.Count; j++)
					{
						if (partB.Class == myClass[j].ToString())
						{
							if (nameList.Count == 0)
							{
								finallyConnectedBeams.Add(partB);
							}
							else
							{
								CollectBeamByName(nameList, partB, ref finallyConnectedBeams);
							}
						}
					}
				}
				else
				{
					if (nameList.Count > 0)
					{
						CollectBeamByName(nameList, partB, ref finallyConnectedBeams);
					}
					else
					{
						finallyConnectedBeams.Add(partB);
					}				
				}
			}
		}
		private void CollectBeamByName(List<string> nameList, Tekla.Structures.Model.Beam partB, ref ArrayList onlyMyBeams)
		{
			for (int j = 0; j < nameList.Count; j++)
			{
				if (partB.Name == nameList[j])
				{
					onlyMyBeams.Add(partB);
				}
			}	
		}
		
		
		/// <summary>
		/// Orders points by X from largest to smallest: X values 2, 9, 5 come out as 9, 5, 2.
		/// </summary>
		public class PointXDescendingComparer : IComparer 
		{   
			int IComparer.Compare( Object p1, Object p2 )
			{
			
				double len1 = ((Tekla.Structures.Geometry3d.Point)p1).X;
				double len2 = ((Tekla.Structures.Geometry3d.Point)p2).X;
				if (len1 < len2)
				{
					return 1;
				}
				else if (len1 == len2)
				{
					return 0;
				}
				else if (len1 > len2)
				{
					return -1;
				}
				return 0;
			}   
		}
		/// <summary>
		/// Orders points with the one farthest from startPoint first, so startPoint must be set
		/// before Sort is called; distances that are equal under Compare.EQ count as ties.
		/// </summary>
		public class FarthestPointFirstComparer : IComparer
		{
            public Tekla.Structures.Geometry3d.Point startPoint;
			int IComparer.Compare(Object p1, Object p2 )
			{
                double len1 = Tekla.Structures.Geometry3d.Distance.PointToPoint((Tekla.Structures.Geometry3d.Point)p1, startPoint);
                double len2 = Tekla.Structures.Geometry3d.Distance.PointToPoint((Tekla.Structures.Geometry3d.Point)p2, startPoint);

				if (len1 < len2 && !cs_net_lib.Compare.EQ(len1, len2))
				{
					return 1;
				}
				else if (cs_net_lib.Compare.EQ(len1, len2))
				{
					return 0;
				}
				else if (len1 > len2)
				{
					return -1;
				}
				return 0;
			}   
		}
		/// <summary>
		/// Orders beams by start point X, smallest first.
		/// </summary>
		public class BeamStartXComparer : IComparer 
		{   
			int IComparer.Compare( Object p1, Object p2 )
			{
				double len1 = ((Tekla.Structures.Model.Beam)p1).StartPoint.X;
				double len2 = ((Tekla.Structures.Model.Beam)p2).StartPoint.X;
				if (len1 > len2)
				{
					return 1;
				}
				else if (len1 == len2)
				{
					return 0;
				}
				else if (len1 < len2)
				{
					return -1;
				}
				return 0;
			}   
		}

		/// <summary>
		/// Recursively collects the beams in an assembly tree without duplicates. For each assembly
		/// it takes the secondaries first, then the main part, then each sub-assembly depth first.
		/// Parts that are not Beams are skipped.
		/// </summary>
		public void GetAllBeamsAndSubAssemblies(Tekla.Structures.Model.Assembly assembly, ref System.Collections.ArrayList allConnectedBeams)
		{
			ArrayList secondaries = assembly.GetSecondaries();
			
			for (int j = 0; j < secondaries.Count; j++)
			{
				Tekla.Structures.Model.Beam secondary = secondaries[j] as Tekla.Structures.Model.Beam;
				if (secondary != null && !allConnectedBeams.Contains(secondary))
				allConnectedBeams.Add(secondary);
            }

            if (assembly.GetMainPart() as Tekla.Structures.Model.Beam != null)
                if (!allConnectedBeams.Contains(assembly.GetMainPart() as Tekla.Structures.Model.Beam))
                    allConnectedBeams.Add(assembly.GetMainPart() as Tekla.Structures.Model.Beam);
			
			System.Collections.ArrayList subAssemblies = assembly.GetSubAssemblies();
			
			for (int i = 0; i < subAssemblies.Count; i++)
			{
				GetAllBeamsAndSubAssemblies(subAssemblies[i] as Tekla.Structures.Model.Assembly, ref allConnectedBeams);
			}
		}
		/// <summary>
		/// Creates the localization object, keyed by the plugin's namespace name.
		/// </summary>
		private void InitializeLocalization()
		{
			localization = new cs_net_lib.CSLocalization("CS_Tubes_in_floor_slabs_Net_m063");
		}
	}
}
