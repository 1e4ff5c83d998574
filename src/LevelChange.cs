/*
 * Bundles a cut pipe part with its slab, the objects it collides with, a reverse flag, a thickness
 * and added lengths; the lists start empty and the total starts at zero.
 */
namespace CS_Tubes_in_floor_slabs_Net_m063
{
    using System.Collections;
    using System.Collections.Generic;
    using Tekla.Structures.Model;

    public class LevelChange
    {
        public Part cuttedPipe;
        public ArrayList collision;
        public Part slab;
        public bool reverse;
        public double thickness;
        public List<double> addedLength;
        /// <summary>
        /// Nothing here sums addedLength into this total.
        /// </summary>
        public double addedLengthTotal;

        public LevelChange()
        {
            collision = new ArrayList();
            addedLength = new List<double>();
            addedLengthTotal = 0;
        }
    }
}
