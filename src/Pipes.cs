/*
 * Data holders for one pipe beam: the slabs, cut pieces and cut-out boxes found for it, plus
 * per-slab intersection records. These classes only store data.
 */
using System.Collections.Generic;
using System.Collections;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Datatype;
using Tekla.Structures.Plugins;
namespace CS_Tubes_in_floor_slabs_Net_m063
{
    public class Pipes
    {
        public Tekla.Structures.Model.Beam pipe;
        public double thickness;
        public bool reverse;
        public ArrayList slabs;
        public ArrayList cuttedPipes;
        public ArrayList cutOutBox;
        public class Intersection
        {
            public Tekla.Structures.Model.Beam cuttedPipe;

            public ArrayList collision;
            public List<CSTubesinfloorslabsNetm063Plugin.pipeSlabExit> slabsExits;
            public Tekla.Structures.Model.Part slab;
            public ArrayList partBorderPoints;
            /// <summary>
            /// Only the lists are created here; cuttedPipe and slab stay null until they are
            /// assigned.
            /// </summary>
            public Intersection()
            {
                collision = new ArrayList();
                partBorderPoints = new ArrayList();
                slabsExits = new List<CSTubesinfloorslabsNetm063Plugin.pipeSlabExit>();
            }
        }
        /// <summary>
        /// Creates all three lists empty so callers can Add to them at once; thickness stays 0
        /// until it is set.
        /// </summary>
        public Pipes(Tekla.Structures.Model.Beam pipe, bool reverse)
        {
            this.pipe = pipe;
            this.reverse = reverse;
            this.slabs = new ArrayList();
            this.cuttedPipes = new ArrayList();
            this.cutOutBox = new ArrayList();
        }
    }
}
