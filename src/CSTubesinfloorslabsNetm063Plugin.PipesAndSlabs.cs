/*
 * Joins touching pipe beams into runs, finds the floor slabs each run crosses, and reshapes a
 * run's first or last cut segment into a sloped polybeam that is cut into the slab with a profiled
 * body. CollectPipes and ProcessBeamGroup walk the beam list end to end through AddConnectedBeams,
 * sharing a moving reference point, the current beam id and a gap tolerance. FindSlabsAlongPipes
 * and AssignSlabsToPipes fill each Pipes' slabs list using solid intersection tests in the global
 * work plane, and restore the caller's plane afterwards. CutPipeWithChamfer then needs non-empty
 * slabs and cuttedPipes lists, and hands its new polybeam's points to ApplyProfileCut and
 * CutSlabWithProfile. The shared setPlane helper is used as Add, Begin, End, then Remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Tekla.Structures;
using Tekla.Structures.Plugins;
using Tekla.Structures.Dialog;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Catalogs;
using cs_net_lib;

namespace CS_Tubes_in_floor_slabs_Net_m063

{
	public partial class CSTubesinfloorslabsNetm063Plugin : PluginBase
	{
        
        /// <summary>
        /// Needs a non-empty atualPipe.slabs and cuttedPipes list, and for Start or End a non-empty
        /// levelGroups. The incoming zLevel_1 is overwritten whenever clasDir is Start or End.
        /// </summary>
        private void CutPipeWithChamfer(ref List<Pipes> pipesChosen, Point p1, double chamferDepth, Pipes atualPipe, ConnectionType clasChamfer, double minChamfer, ConnectionType clasRetang, ConnectionType clasDir, double zLevel_1, ref ArrayList levelGroups)
        {
            cs_net_lib.Input.Def(ref pluginData.resultClass, ThirdStaticText);
			string sClass = pluginData.resultClass;
			Part atualSlab = atualPipe.slabs[0] as Part;
			
			Beam baseBeam  = atualPipe.pipe;
			baseBeam.Select();
			atualSlab.Select();
			// The pipe, the slab and p1 are registered with setPlane here and removed again after
			// End. The plane's X axis is the pipe direction with Z dropped, and Y is that axis
			// turned 90° in XY. For a direction of (3,4,2) this gives X=(3,4,0) and Y=(-4,3,0).
			setPlane.AddModelObjects(new ModelObject[] { baseBeam });
			setPlane.AddModelObjects(new ModelObject[] { atualSlab });			
			Vector directionX = new Vector(baseBeam.EndPoint - baseBeam.StartPoint);	
			setPlane.AddPoints(new Point[] { p1 });
			setPlane.Begin(baseBeam.GetCoordinateSystem().Origin, new Vector(directionX.X, directionX.Y, 0), new Vector(-directionX.Y, directionX.X, 0));
			
			Beam cuttBeam;
			// At the run start the level comes from the first cut segment: its EndPoint when
			// reversed, otherwise its StartPoint. At the run end (below) the last segment is used
			// with the ends swapped. Because p1 is a Point object, setting its Z also changes the
			// caller's point.
			if (clasDir == ConnectionType.Start)
			{
				Beam auxBeam = atualPipe.cuttedPipes[0] as Beam;
				auxBeam.Select();
				if (atualPipe.reverse)
					zLevel_1 = auxBeam.EndPoint.Z;
				else
					zLevel_1 =  auxBeam.StartPoint.Z;
			}
			if (clasDir == ConnectionType.End)
			{
                Beam auxBeam = atualPipe.cuttedPipes[atualPipe.cuttedPipes.Count - 1] as Beam;
                auxBeam.Select();
                if (atualPipe.reverse)
					zLevel_1 = auxBeam.StartPoint.Z;
				else
					zLevel_1 = auxBeam.EndPoint.Z;
			}
			p1.Z = zLevel_1;
			// Select reloads each object's current values from the model before the segment is
			// read and deleted.
			baseBeam.Select();
			atualSlab.Select();
			for (int i = 0; i < atualPipe.cuttedPipes.Count; i++)
			{ (atualPipe.cuttedPipes[i] as Part).Select(); }
			cuttBeam = new Beam();
			if (clasDir == ConnectionType.Start)
			{ cuttBeam = atualPipe.cuttedPipes[0] as Beam;}
			if (clasDir == ConnectionType.End)
			{ cuttBeam = atualPipe.cuttedPipes[atualPipe.cuttedPipes.Count - 1] as Beam;}
			// The segment's end points are copied before Delete, because the polybeam built below
			// reuses them in place of the removed segment.
			Point auxP1 = new Point(cuttBeam.StartPoint);
			Point auxP2 = new Point(cuttBeam.EndPoint);
			cuttBeam.Delete();
			
			Solid solSlab = atualSlab.GetSolid();
			Point maxP = new Point();

			// Top takes the Z of the slab's highest point and Bottom the Z of its lowest. Any
			// other value leaves maxP at the origin.
			if (clasChamfer == ConnectionType.Top)
			{ 
				maxP = solSlab.MaximumPoint; 
			}else if (clasChamfer == ConnectionType.Bottom)
			{ 
				maxP = solSlab.MinimumPoint; 
			}
			
			Point lowPoint = new Point();
			// The extra point keeps the X and Y of the segment end at the outer end of the run,
			// and its Z is the slab face plus chamferDepth. For example, a bottom face at Z=-200
			// with chamferDepth 50 gives Z=-150.
			if (atualPipe.reverse)
			{
				if (clasDir == ConnectionType.Start)
				{
					lowPoint = new Point(auxP2.X, auxP2.Y, maxP.Z + chamferDepth);
				}else if (clasDir == ConnectionType.End)
				{
					lowPoint = new Point(auxP1.X, auxP1.Y, maxP.Z + chamferDepth);
				}
			}else{
				if (clasDir == ConnectionType.Start)
				{
					lowPoint = new Point(auxP1.X, auxP1.Y, maxP.Z + chamferDepth);
				}else if (clasDir == ConnectionType.End)
				{
					lowPoint = new Point(auxP2.X, auxP2.Y, maxP.Z + chamferDepth);
				}
			}
			
			ContourPoint cPoint2 = new ContourPoint(auxP2, null);
			ContourPoint cPoint1 = new ContourPoint(auxP1, null);
			ContourPoint cPoint3 = new ContourPoint(lowPoint, null);
			
		    // With Taper, a rounding chamfer of size minChamfer goes on the corner point that
		    // shares X and Y with lowPoint, so the bend between the flat leg and the rising leg is
		    // rounded.
		    if (clasRetang == ConnectionType.Taper)
			{
				if (clasDir == ConnectionType.Start)
				{
					if (atualPipe.reverse)
					{
						cPoint2 = new ContourPoint(auxP2, new Chamfer(minChamfer, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
						cPoint1 = new ContourPoint(auxP1, null);
					}else{
						cPoint2 = new ContourPoint(auxP2, null);
						cPoint1 = new ContourPoint(auxP1, new Chamfer(minChamfer, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
					}
				}else if (clasDir == ConnectionType.End)
				{
					if (atualPipe.reverse)
					{
						cPoint2 = new ContourPoint(auxP2, null);
						cPoint1 = new ContourPoint(auxP1, new Chamfer(minChamfer, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
					}else{
						cPoint2 = new ContourPoint(auxP2, new Chamfer(minChamfer, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING));
						cPoint1 = new ContourPoint(auxP1, null);
					}
				}
			}
			
			PolyBeam polyLevel = new PolyBeam();
			Point point1 = new Point();
			Point point2 = new Point();
			// The order of the contour points keeps the polybeam running in the pipe's direction,
			// with the leg to cPoint3 at the outer end. In every Start or End case, point1 is
			// cPoint3 and point2 is the corner directly above or below it. For example, an
			// unreversed Start gives the order cPoint3, cPoint1, cPoint2.
			if (clasDir == ConnectionType.Start)
			{
				if (atualPipe.reverse)
				{
					polyLevel.AddContourPoint(cPoint1);
					polyLevel.AddContourPoint(cPoint2);
					polyLevel.AddContourPoint(cPoint3);
					point1 = cPoint3;
					point2 = cPoint2;
				}else{
					polyLevel.AddContourPoint(cPoint3);
					polyLevel.AddContourPoint(cPoint1);
					polyLevel.AddContourPoint(cPoint2);
					point1 = cPoint3;
					point2 = cPoint1;
				}
			}else if (clasDir == ConnectionType.End)
			{
				if (atualPipe.reverse)
				{
					polyLevel.AddContourPoint(cPoint3);
					polyLevel.AddContourPoint(cPoint1);
					polyLevel.AddContourPoint(cPoint2);
					point1 = cPoint3;
					point2 = cPoint1;
				}else{
					polyLevel.AddContourPoint(cPoint1);
					polyLevel.AddContourPoint(cPoint2);
					polyLevel.AddContourPoint(cPoint3);
					point1 = cPoint3;
					point2 = cPoint2;
				}
			}
			// Part data comes from the base pipe, and the class is overridden only when the class
			// setting is non-empty.
			cs_net_lib.Model.CopyPartData(polyLevel, baseBeam);
			if (sClass != "") { polyLevel.Class = sClass; }
			polyLevel.Position.Plane = Position.PlaneEnum.MIDDLE;
			polyLevel.Position.Depth = Position.DepthEnum.MIDDLE;
			int skipCutMark = 1;
			// The polybeam takes the segment's place in both lists. At the start it goes into the
			// first LevelChange of the first group and position 0 of cuttedPipes, and at the end
			// into the last of each, so later code sees the polybeam instead of the deleted beam.
			if (clasDir == ConnectionType.Start)
			{ 
			    ((levelGroups[0] as ArrayList)[0] as LevelChange).cuttedPipe = polyLevel;
				atualPipe.cuttedPipes.RemoveAt(0);
			    atualPipe.cuttedPipes.Insert(0,polyLevel);
			}
			if (clasDir == ConnectionType.End)
			{
                ArrayList aux = levelGroups[levelGroups.Count - 1] as ArrayList;
                (aux[aux.Count - 1] as LevelChange).cuttedPipe = polyLevel;
                atualPipe.cuttedPipes.RemoveAt(atualPipe.cuttedPipes.Count - 1);
                atualPipe.cuttedPipes.Add(polyLevel);                
			}
			polyLevel.Insert();
            // The user property is written after Insert, once the polybeam exists in the model.
            polyLevel.SetUserProperty(StringResourceLoader.GetString(5308), skipCutMark);
			// The start side and the end side each have their own set of top, middle, bottom and
			// level-count settings. midLevel later sets how deep the cut goes.
			if (clasDir == ConnectionType.Start)
			{			
				double topLevel = pluginData.sCBdownTop;
				double midLevel = pluginData.sCBdownMid; 
				double downLevel = pluginData.sCBdownDown; 
				int levelNumber = pluginData.startCBdown;
                ApplyProfileCut(atualPipe, topLevel, midLevel, downLevel, levelNumber, point1, point2, clasChamfer, p1);
			}
			else if (clasDir == ConnectionType.End)
			{
				double topLevel = pluginData.eCBdownTop; double midLevel = pluginData.eCBdownMid; 
				double downLevel = pluginData.eCBdownDown; int levelNumber = pluginData.endCBdown;
                ApplyProfileCut(atualPipe, topLevel, midLevel, downLevel, levelNumber, point1, point2, clasChamfer, p1);
			}
			// The plane is ended first, and then the same three objects registered before Begin
			// are removed.
			setPlane.End();
			setPlane.RemoveModelObjects(new ModelObject[] { baseBeam });
			setPlane.RemoveModelObjects(new ModelObject[] { atualSlab });
			setPlane.RemovePoints(new Point[] { p1 });
			}
            /// <summary>
            /// levelNumber 1 and 2 differ only in the resource string that starts the profile. Both
            /// append topLevel twice and downLevel twice, each cast to int, so 120.7 becomes "120".
            /// A value of 0 or any other number makes no cut, and midLevel is passed on unchanged.
            /// </summary>
            private void ApplyProfileCut(Pipes maxPipe, double topLevel, double midLevel, double downLevel, int levelNumber, Point refPoint1, Point refPoint2, ConnectionType clasChamfer, Point p1)
            {
				string profileString = "";
                switch (levelNumber)
                {
                    case 1:
					{
                        profileString = StringResourceLoader.GetString(956) + ((int)topLevel).ToString() + StringResourceLoader.GetString(955) + ((int)topLevel).ToString() + StringResourceLoader.GetString(949) + ((int)downLevel).ToString() + StringResourceLoader.GetString(955) + ((int)downLevel).ToString();
                        CutSlabWithProfile(maxPipe, topLevel,  midLevel, downLevel, profileString, refPoint1, refPoint2, clasChamfer, p1);
                    }
						return;
                    case 2:
					{
                        profileString = StringResourceLoader.GetString(951) + ((int)topLevel).ToString() + StringResourceLoader.GetString(955) + ((int)topLevel).ToString() + StringResourceLoader.GetString(949) + ((int)downLevel).ToString() + StringResourceLoader.GetString(955) + ((int)downLevel).ToString();
                        CutSlabWithProfile(maxPipe, topLevel,  midLevel, downLevel,  profileString, refPoint1, refPoint2, clasChamfer, p1);
                    }
						break;
                    case 0:
                        break;
                }
            }
            /// <summary>
            /// Slabs are tested in list order, and the first slab whose solid meets the test
            /// segment is cut at the first intersection point returned.
            /// </summary>
            private void CutSlabWithProfile(Pipes maxPipe, double topLevel, double midLevel, double downLevel, string profileString, Point refPoint1, Point refPoint2, ConnectionType clasChamfer, Point p1)
            {
                Point p2 = new Point();
                Point p3 = refPoint2;
                Point cutPoint = new Point();

                Part maxSlab = maxPipe.slabs[0] as Part;
                Solid maxSolid = maxSlab.GetSolid();
                ArrayList distances = new ArrayList();
				int slabHit = 0;
                for (int i = 0; i < maxPipe.slabs.Count; i++)
                {
                    maxSlab = maxPipe.slabs[i] as Part;
                    maxSolid = maxSlab.GetSolid();
                    // The test segment starts 5 units beyond the slab face at refPoint1's X and Y,
                    // and ends at refPoint2. For example, a Top cut on a slab whose top is at
                    // Z=200 starts at Z=205.
                    if (clasChamfer == ConnectionType.Bottom) { p2 = new Point(refPoint1.X, refPoint1.Y, maxSolid.MinimumPoint.Z - 5); }
                    else if (clasChamfer == ConnectionType.Top) { p2 = new Point(refPoint1.X, refPoint1.Y, maxSolid.MaximumPoint.Z + 5); }

                    distances = maxSolid.Intersect(p2, p3);
                    if (distances.Count != 0)
					{
                        cutPoint = distances[0] as Point;
                        slabHit = 1;
						break;
                    }

                }

                Beam cutBeam = new Beam();

				// When no slab is hit, slabHit stays 0 and no cut is made.
				if (slabHit == 1)
				{
					// Negating midLevel for Bottom flips the cut direction. With the hit at Z=0
					// and midLevel=40, a Top cut runs from Z=1 to Z=-40, and a Bottom cut runs
					// from Z=-1 to Z=40.
					if (clasChamfer == ConnectionType.Bottom){midLevel = -1 * midLevel;} 
					
					// The 1-unit overshoot past the hit point makes the cutting body start just
					// outside the face: above the top face, below the bottom face.
					cutBeam.StartPoint = new Point(cutPoint.X, cutPoint.Y, cutPoint.Z + (clasChamfer == ConnectionType.Bottom ? -1 : 1));
					cutBeam.EndPoint = new Point(cutPoint.X, cutPoint.Y, cutPoint.Z - midLevel);
					// The cutting body takes the profile built in ApplyProfileCut and is centred
					// on its axis in both plane and depth.
					cutBeam.Profile.ProfileString = profileString;
	                cutBeam.Position.Plane = Position.PlaneEnum.MIDDLE; cutBeam.Position.Depth = Position.DepthEnum.MIDDLE;

					cs_net_lib.Model.PartCut(maxSlab, cutBeam);
				}
            }
            /// <summary>
            /// Works in the global plane and restores the original plane at the end. Needs
            /// pipesChosen[0] to have at least one slab. Slabs are added to a pipe only once each.
            /// </summary>
            private void AssignSlabsToPipes(ref List<Pipes> pipesChosen, ArrayList slabsChosen)
            {
                TransformationPlane origPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
                TransformationPlane globalPlane = new TransformationPlane();
                bool moved = model.GetWorkPlaneHandler().SetCurrentTransformationPlane(globalPlane);

                Part atualSlab = pipesChosen[0].slabs[0] as Part;
                atualSlab.Select();
				cs_net_lib.Input.Def(ref pluginData.positionNumber, 0);
		
				double zPosLevel = pluginData.positionNumber;
				// depth is 0, so only the first case runs and the test level is positionNumber
				// above the mid-height of the first slab. For example, a slab from Z=0 to Z=300
				// with positionNumber 20 gives Z=170.
				int depth = 0;
					
				Solid geoSolid = atualSlab.GetSolid();
				Point minPoint = geoSolid.MinimumPoint;
				Point maxPoint = geoSolid.MaximumPoint;
				double midPos;
				switch (depth)
				{
					case 0:
						midPos = (maxPoint.Z + minPoint.Z)/2;
						zPosLevel += midPos;
						break;
					case 1:
						zPosLevel = maxPoint.Z - zPosLevel - 0.26;
						break;
					case 2:
						zPosLevel = minPoint.Z + zPosLevel + 0.26;
						break;
					default:
						break;
				}
						
				for (int k = 0; k < pipesChosen.Count; k++)
				{
					Pipes auxP = pipesChosen[k];
					Beam auxBeam = auxP.pipe;
					auxBeam.Select();
					Point aux1 = auxBeam.StartPoint;
					Point aux2 = auxBeam.EndPoint;
							
					for(int l = 0; l < slabsChosen.Count; l++)
					{
						Part auxPart = slabsChosen[l] as Part;
						auxPart.Select();
						Solid auxSolid = auxPart.GetSolid();
						ArrayList distances = new ArrayList();
						// A horizontal line between the pipe's end points, held at the computed
						// level, is tested against each chosen slab. Any hit links that slab to
						// the pipe.
						distances = auxSolid.Intersect(new Point(aux1.X, aux1.Y, zPosLevel), new Point(aux2.X, aux2.Y, zPosLevel));
						if (distances.Count != 0 && !auxP.slabs.Contains(auxPart)){auxP.slabs.Add(auxPart);}
					}
				}

                model.GetWorkPlaneHandler().SetCurrentTransformationPlane(origPlane);
            }
            
			/// <summary>
			/// For each pipe, a vertical line at each end, running from topLevelLimit down to
			/// bottomLevelLimit, is tested against every slab. Every slab it meets is added once.
			/// The search then stops for that pipe if both ends found a slab.
			/// </summary>
			private void FindSlabsAlongPipes(ref List<Pipes> pc, ArrayList sc)
			{
				TransformationPlane origPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();
                TransformationPlane globalPlane = new TransformationPlane();
                bool moved = model.GetWorkPlaneHandler().SetCurrentTransformationPlane(globalPlane);
				double levelLimit = pluginData.topLevelLimit;
				double levelDown = pluginData.bottomLevelLimit;
				for(int i = 0; i < pc.Count; i++)
				{
					Pipes auxP = pc[i];
					Beam auxB = auxP.pipe;
					auxB.Select();
					
					Point p1 = auxB.StartPoint;
					Point p2 = auxB.EndPoint;
					int founds = 0; int founde = 0;
					
					Vector direction = new Vector(p2 - p1);
					// The step used to move an end inward is one fifth of the pipe length. For
					// example, a 1000-long pipe moves 200 per round.
					double vetSize = Distance.PointToPoint(p1, p2);double fraction = vetSize/5;
					direction.Normalize(fraction);
						
					for (int j = 0; j < sc.Count; j++)
					{
						Part auxS = sc[j] as Part;
						auxS.Select();
						Solid assecSolid = auxS.GetSolid();
						ArrayList distances = new ArrayList();
						distances = assecSolid.Intersect(new Point(p1.X, p1.Y, levelLimit), new Point(p1.X, p1.Y, levelDown));
						if (distances.Count != 0)
						{
							if (!auxP.slabs.Contains(auxS)) { auxP.slabs.Add(auxS); }
							founds = 1;
						}
						distances = new ArrayList();
						distances = assecSolid.Intersect(new Point(p2.X, p2.Y, levelLimit), new Point(p2.X, p2.Y, levelDown));
						if (distances.Count != 0)
						{
							if (!auxP.slabs.Contains(auxS)) { auxP.slabs.Add(auxS); }
							founde = 1;
						}
					}
					if (founds == 1 && founde == 1)
						{continue;}
					
					// Only the ends that have not found a slab move inward, start and end toward
					// each other. The loop stops after 4 rounds, once both ends have a slab, or
					// when the ends come within 1 unit. For example, a missing start on a
					// 1000-long pipe is retried 200, 400, 600 and 800 along.
					int teste = 0;
					while (true)
					{
						if (founds != 1)
						{
							p1.X = p1.X + direction.X;
							p1.Y = p1.Y + direction.Y;
							p1.Z = p1.Z + direction.Z;
						}
						if (founde != 1)
						{
							p2.X = p2.X - direction.X;
							p2.Y = p2.Y - direction.Y;
							p2.Z = p2.Z - direction.Z;
						}
					
						for (int j = 0; j < sc.Count; j++)
						{
							Part auxS = sc[j] as Part;
							auxS.Select();
							Solid assecSolid = auxS.GetSolid();
							ArrayList distances = new ArrayList();
							distances = assecSolid.Intersect(new Point(p1.X, p1.Y, levelLimit), new Point(p1.X, p1.Y, levelDown));
							if (distances.Count != 0)
							{
								if (!auxP.slabs.Contains(auxS)) { auxP.slabs.Add(auxS); }
								founds = 1;
							}
							distances = new ArrayList();
							distances = assecSolid.Intersect(new Point(p2.X, p2.Y, levelLimit), new Point(p2.X, p2.Y, levelDown));
							if (distances.Count != 0)
							{
								if (!auxP.slabs.Contains(auxS)) { auxP.slabs.Add(auxS); }
								founde = 1;
							}
						}
						if ((founds == 1 && founde == 1) || (Distance.PointToPoint(p1, p2) < 1)){break;}
						
						teste++;
						if (teste >= 4)
							break;
					}
				}
				
				
				model.GetWorkPlaneHandler().SetCurrentTransformationPlane(origPlane);
			}
			/// <summary>
			/// Replaces each pipe's thickness with the solid depth of its beam.
			/// </summary>
			private void UpdatePipeThickness(ref List<Pipes> pipes)
			{
				for (int  i = 0 ; i < pipes.Count; i++)
				{
					Pipes pipe = pipes[i];
					
					pipe.thickness = GetSolidDepth(pipe.pipe);
				}
			}

			/// <summary>
			/// FindNextBeam sets both the beam the run starts from and refPoint1. The beam is
			/// stored unreversed when startPoint equals r1, and reversed otherwise.
			/// </summary>
			private void CollectPipes(Point startPoint, ArrayList allPipes, ref List<Pipes> pipesChosen, ref double totalLength)
			{
				Point refPoint1 = new Point(startPoint);
				Beam matchPipe = new Beam();
				FindNextBeam(ref refPoint1, ref matchPipe, allPipes);
				
				CoordinateSystem bCoordinate = matchPipe.GetCoordinateSystem();
				Point r1 = new Point();
				Point r2 = new Point();
				// r1 and r2 are taken while the beam's own coordinate system is the current plane.
				// r2 is offset from r1 along X only, by AxisX.X, and both points are registered
				// with setPlane before End.
				setPlane.Begin(bCoordinate.Origin, bCoordinate.AxisX, bCoordinate.AxisY);
				matchPipe.Select();
				bCoordinate = matchPipe.GetCoordinateSystem();
				r1 = bCoordinate.Origin;
				r2 = new Point(bCoordinate.Origin.X + bCoordinate.AxisX.X, bCoordinate.Origin.Y, bCoordinate.Origin.Z);
				setPlane.AddPoints(new Point[] { r1 }); setPlane.AddPoints(new Point[] { r2 }); 
				setPlane.End();
				matchPipe.Select();
				
				int id = matchPipe.Identifier.ID;
				if (startPoint == r1)
				{
					Pipes pipe = new Pipes(matchPipe, false);
					// The distance between r1 and r2 is added to totalLength for every beam taken
					// into the run.
					double distanceAux = Distance.PointToPoint(r1, r2);
					totalLength += distanceAux;
					pipesChosen.Add(pipe);
				}else {
					Pipes pipe = new Pipes(matchPipe, true);
					double distanceAux = Distance.PointToPoint(r1, r2);
					totalLength += distanceAux;
					pipesChosen.Add(pipe);}
				double matchPipeSize = GetSolidDepth(matchPipe);
				
				// Each call scans the whole list once and can move at most as far as the list
				// order allows. Calling it once per beam lets a chain of n beams be followed in
				// any list order.
				for (int j = 0; j < allPipes.Count; j++)
				{
					AddConnectedBeams(ref refPoint1, ref matchPipeSize, allPipes, ref id, ref pipesChosen, ConnectionType.AddPipes, ref totalLength);
				}
			}
			
			/// <summary>
			/// Walks the same chain as CollectPipes in SkipPipes mode, so nothing is added and the
			/// local total is discarded. On return, refPoint1 holds the far end the walk reached.
			/// </summary>
			private void ProcessBeamGroup(ref Point refPoint1, Beam matchPipe, Point refPoint3, ArrayList allPipes, ref List<Pipes> pipesChosen)
			{
				double matchPipeSize = GetSolidDepth(matchPipe);
				double totalLength = 0;
				refPoint1 = refPoint3;
				int id = matchPipe.Identifier.ID;
				
				for (int i = 0; i < allPipes.Count; i++)
				{
					AddConnectedBeams(ref refPoint1, ref matchPipeSize, allPipes, ref id, ref pipesChosen, ConnectionType.SkipPipes, ref totalLength);
				}
			}
			
			/// <summary>
			/// A beam other than the current one joins the walk when one of its ends lies closer to
			/// refPoint1 than twice matchPipeSize. refPoint1 then moves to that beam's other end,
			/// and the beam becomes current. In AddPipes mode a match at r1 is stored unreversed
			/// and a match at r2 reversed, and its length is added to totalLength.
			/// </summary>
			private void AddConnectedBeams(ref Point refPoint1, ref double matchPipeSize, ArrayList allPipes, ref int id, ref List<Pipes> pipesChosen, ConnectionType mode, ref double totalLength)
			{
				for (int i = 0; i < allPipes.Count; i++)
				{
					Beam sisterPipe = allPipes[i] as Beam;
					
					CoordinateSystem bCoordinate = sisterPipe.GetCoordinateSystem();
					Point r1 = new Point();
					Point r2 = new Point();
					setPlane.Begin(bCoordinate.Origin, bCoordinate.AxisX, bCoordinate.AxisY);
					sisterPipe.Select();
					bCoordinate = sisterPipe.GetCoordinateSystem();
					r1 = bCoordinate.Origin;
					r2 = new Point(bCoordinate.Origin.X + bCoordinate.AxisX.X, bCoordinate.Origin.Y, bCoordinate.Origin.Z);
					setPlane.AddPoints(new Point[] { r1 }); setPlane.AddPoints(new Point[] { r2 }); 
					setPlane.End();
					sisterPipe.Select();
					
					double thick = GetSolidDepth(sisterPipe);
					// Before the test, the tolerance is raised to the larger of the current and
					// candidate depths. For example, depths of 20 and 25 give a gap limit of 50.
					// After a match it is reset to the new beam's depth.
					if (matchPipeSize <= thick){matchPipeSize = thick;}
					// Skipping the current id stops a beam from matching its own far end.
					if (sisterPipe.Identifier.ID == id){continue;}
						if (Distance.PointToPoint(r1, refPoint1) < (matchPipeSize*2))
						{
							refPoint1 = new Point(r2);
							id = sisterPipe.Identifier.ID;
							matchPipeSize = GetSolidDepth(sisterPipe);
							if (mode == ConnectionType.AddPipes)
							{
								Pipes pipe = new Pipes(sisterPipe, false);
								double distanceAux = Distance.PointToPoint(r1, r2);
								totalLength += distanceAux;
								pipesChosen.Add(pipe);
							}
						}else if (Distance.PointToPoint(r2, refPoint1) < (matchPipeSize*2))
						{
							refPoint1 = new Point(r1);
							id = sisterPipe.Identifier.ID;
							matchPipeSize = GetSolidDepth(sisterPipe);
							if (mode == ConnectionType.AddPipes)
							{
								Pipes pipe = new Pipes(sisterPipe, true);
								double distanceAux = Distance.PointToPoint(r1, r2);
								totalLength += distanceAux;
								pipesChosen.Add(pipe);
							}
						}
				}
			}

	}
}
