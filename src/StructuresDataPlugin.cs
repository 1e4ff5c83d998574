/*
 * Wraps the values read into StructuresData together with a Model instance and the selected input
 * object. The constructor copies every field, many from int into double, creates a new Model and
 * then resets two fields through DefaultAssignment. SetInputObjects is called afterwards with the
 * plugin's input list; it looks up the first input in the model and clears isInputValid if
 * anything fails. isInputValid starts as true, so it only reports a problem once SetInputObjects
 * has run.
 */
using System.Collections.Generic;
using Tekla.Structures.Plugins;
using Tekla.Structures;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Catalogs;

namespace CS_Tubes_in_floor_slabs_Net_m063
{
    public class StructuresDataPlugin
    {
        /// <summary>
        /// Created once in the constructor and used by SetInputObjects to resolve the input
        /// identifier.
        /// </summary>
        public Model model { get; protected set; }
        /// <summary>
        /// Set to true in the constructor; only SetInputObjects sets it to false, for a null or
        /// empty list, a failed lookup or any exception.
        /// </summary>
        public bool isInputValid { get; protected set; }
        /// <summary>
        /// Stays null until SetInputObjects finds the first input in the model.
        /// </summary>
        public ModelObject selectedObject { get; protected set; }

        /// <summary>
        /// Kept as it was passed in; only its first element is read.
        /// </summary>
        List<Tekla.Structures.Plugins.PluginBase.InputDefinition> _inputPlugin;
        /// <summary>
        /// DefaultAssignment needs this field, so the constructor assigns it before that call.
        /// </summary>
        CSTubesinfloorslabsNetm063Plugin _parentPlugin;

        public string classListPipe;
        public string nameListPipe;
        public string slabClassList;
        public string slabNameList;
        public string slabMaterial;
        public double topLevelLimit;
        public double bottomLevelLimit;
        public double positionNumber;
        public int positionPlaneCB;
        public int startCBup;
        /// <summary>
        /// e_start and many fields below are double here while their StructuresData sources are
        /// int; the assignment widens them without loss, so 150 becomes 150.0.
        /// </summary>
        public double e_start;
        public double rValue;
        public int endCBup;
        public double e_end;
        public double sCBdownTop;
        public double sCBdownMid;
        public double sCBdownDown;
        public int startCBdown;
        public double eCBdownTop;
        public double eCBdownMid;
        public double eCBdownDown;
        public int endCBdown;
        public double wl;
        public double wr;
        public double d_ext;
        public double v1;
        public double v2;
        public double h1;
        public double d_min;
        public double levelCB1;
        public int j_slopesCB1;
        public double off_st;
        public double off_end;
        public string ldl;
        public string rdl;
        public int j_slopesCB2;
        public int curvesPicCB;
        public double curvesValue;
        public string curvesNameCpp;
        public string curvesConf;
        public int curvesCB;
        public string curvesBrowse;
        public int splicesPicCB;
        public double splicesValue;
        public string splicesNameCpp;
        public string splicesConf;
        public int splicesCB;
        public string splicesBrowse;
        public int resultTubesToSlabs;
        public string resultClass;
        public double rValueEnd;
        public double d_extEnd;
        public double v1End;
        public double v2End;
        public double wlEnd;
        public double wrEnd;
        public double h1End;
        public double d_minEnd;
        public double d_extIn;
        public double v1In;
        public double v2In;
        public double wlIn;
        public double wrIn;
        public double h1In;
        public double d_minIn;
        public double d_extOut;
        public double v1Out;
        public double v2Out;
        public double wlOut;
        public double wrOut;
        public double h1Out;
        public double d_minOut;

        public StructuresDataPlugin(CSTubesinfloorslabsNetm063Plugin parentPlugin, StructuresData data)
        {
            isInputValid = true;
            _parentPlugin = parentPlugin;

            // Each instance creates its own Model object.
            model = new Model();

            classListPipe = data.classListPipe;
            nameListPipe = data.nameListPipe;
            slabClassList = data.slabClassList;
            slabNameList = data.slabNameList;
            slabMaterial = data.slabMaterial;
            topLevelLimit = data.topLevelLimit;
            bottomLevelLimit = data.bottomLevelLimit;
            positionNumber = data.positionNumber;
            positionPlaneCB = data.positionPlaneCB;
            startCBup = data.startCBup;
            e_start = data.e_start;
            rValue = data.rValue;
            endCBup = data.endCBup;
            e_end = data.e_end;
            sCBdownTop = data.sCBdownTop;
            sCBdownMid = data.sCBdownMid;
            sCBdownDown = data.sCBdownDown;
            startCBdown = data.startCBdown;
            eCBdownTop = data.eCBdownTop;
            eCBdownMid = data.eCBdownMid;
            eCBdownDown = data.eCBdownDown;
            endCBdown = data.endCBdown;
            wl = data.wl;
            wr = data.wr;
            d_ext = data.d_ext;
            v1 = data.v1;
            v2 = data.v2;
            h1 = data.h1;
            d_min = data.d_min;
            levelCB1 = data.levelCB1;
            j_slopesCB1 = data.j_slopesCB1;
            off_st = data.off_st;
            off_end = data.off_end;
            ldl = data.ldl;
            rdl = data.rdl;
            j_slopesCB2 = data.j_slopesCB2;
            curvesPicCB = data.curvesPicCB;
            curvesValue = data.curvesValue;
            curvesNameCpp = data.curvesNameCpp;
            curvesConf = data.curvesConf;
            curvesCB = data.curvesCB;
            curvesBrowse = data.curvesBrowse;
            splicesPicCB = data.splicesPicCB;
            splicesValue = data.splicesValue;
            splicesNameCpp = data.splicesNameCpp;
            splicesConf = data.splicesConf;
            splicesCB = data.splicesCB;
            splicesBrowse = data.splicesBrowse;
            resultTubesToSlabs = data.resultTubesToSlabs;
            resultClass = data.resultClass;
            rValueEnd = data.rValueEnd;
            d_extEnd = data.d_extEnd;
            v1End = data.v1End;
            v2End = data.v2End;
            wlEnd = data.wlEnd;
            wrEnd = data.wrEnd;
            h1End = data.h1End;
            d_minEnd = data.d_minEnd;
            d_extIn = data.d_extIn;
            v1In = data.v1In;
            v2In = data.v2In;
            wlIn = data.wlIn;
            wrIn = data.wrIn;
            h1In = data.h1In;
            d_minIn = data.d_minIn;
            d_extOut = data.d_extOut;
            v1Out = data.v1Out;
            v2Out = data.v2Out;
            wlOut = data.wlOut;
            wrOut = data.wrOut;
            h1Out = data.h1Out;
            d_minOut = data.d_minOut;            

            // Runs last so it sees both the copied values and _parentPlugin; if it ran before the
            // copies, they would overwrite its zeros.
            DefaultAssignment();
        }

        public void SetInputObjects(List<Tekla.Structures.Plugins.PluginBase.InputDefinition> inputPlugin)
        {
            try
            {
                // Stored before validation, even when the list is null or empty.
                _inputPlugin = inputPlugin;

                // Null and empty lists are rejected before indexing, so [0] cannot fail here.
                if (_inputPlugin == null || _inputPlugin.Count == 0)
                {
                    isInputValid = false;
                    return;
                }
                // Only the first input is used; if it is not an Identifier, the cast yields null
                // and that null is passed on to SelectModelObject.
                Tekla.Structures.Identifier id = inputPlugin[0].GetInput() as Tekla.Structures.Identifier;
                selectedObject = model.SelectModelObject(id);
                // A null result means no model object was found for the identifier, and
                // selectedObject keeps that null.
                if (selectedObject == null)
                    isInputValid = false;
            }
            catch
            {
                // Any exception from the lookup sets isInputValid to false instead of propagating,
                // and selectedObject keeps its earlier value.
                isInputValid = false;
            }
        }

        /// <summary>
        /// Проверка полей класса с данными на default и присвоения им значений равных 0
        /// </summary>
        private void DefaultAssignment()
        {
            // Only positionPlaneCB and j_slopesCB1 are checked; every other field keeps the value
            // copied from StructuresData, default or not.
            if (_parentPlugin.IsDefaultValue(positionPlaneCB))
                positionPlaneCB = 0;
            if (_parentPlugin.IsDefaultValue(j_slopesCB1))
                j_slopesCB1 = 0;
        }
    }
}
