/*
 * Holds one slab part and a list of parts gathered for a connection to it; the list starts empty.
 */
namespace CS_Tubes_in_floor_slabs_Net_m063
{
    using System.Collections;
    using Tekla.Structures.Model;

    public class Connections
    {
        public ArrayList partsForConnection;
        public Part slab;

        public Connections()
        {
            partsForConnection = new ArrayList();
        }
    }
}
