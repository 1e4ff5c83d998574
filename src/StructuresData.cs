/*
 * A plain field container that the Tekla plugin framework fills from the plugin's stored
 * attributes. Each field is matched by the name in its StructuresField attribute, not by its C#
 * name. StructuresDataPlugin copies every field out of it in its constructor, widening many int
 * fields to double.
 */
using Tekla.Structures.Plugins;

namespace CS_Tubes_in_floor_slabs_Net_m063
{
    /// <summary>
    /// Renaming a C# field does not change anything, but changing an attribute string changes which
    /// stored attribute fills that field.
    /// </summary>
    public class StructuresData
    {
        /// <summary>
        /// The pipe and slab filters are held as single strings, while the filter helpers take
        /// List&lt;int&gt; and List&lt;string&gt;.
        /// </summary>
        [StructuresField("classListPipe")]
        public string classListPipe;
        [StructuresField("nameListPipe")]
        public string nameListPipe;
        [StructuresField("slabClassList")]
        public string slabClassList;
        [StructuresField("slabNameList")]
        public string slabNameList;
        [StructuresField("slabMaterial")]
        public string slabMaterial;
        /// <summary>
        /// The limit and position values are double here and are copied unchanged.
        /// </summary>
        [StructuresField("topLevelLimit")]
        public double topLevelLimit;
        [StructuresField("bottomLevelLimit")]
        public double bottomLevelLimit;
        [StructuresField("positionNumber")]
        public double positionNumber;
        [StructuresField("positionPlaneCB")]
        public int positionPlaneCB;
        [StructuresField("startCBup")]
        public int startCBup;
        /// <summary>
        /// e_start, rValue and several later fields are int here but double in
        /// StructuresDataPlugin, so they can hold only whole numbers even though the copy is a
        /// double.
        /// </summary>
        [StructuresField("e_start")]
        public int e_start;
        [StructuresField("rValue")]
        public int rValue;
        [StructuresField("endCBup")]
        public int endCBup;
        [StructuresField("e_end")]
        public int e_end;
        [StructuresField("sCBdownTop")]
        public int sCBdownTop;
        [StructuresField("sCBdownMid")]
        public int sCBdownMid;
        [StructuresField("sCBdownDown")]
        public int sCBdownDown;
        [StructuresField("startCBdown")]
        public int startCBdown;
        [StructuresField("eCBdownTop")]
        public int eCBdownTop;
        [StructuresField("eCBdownMid")]
        public int eCBdownMid;
        [StructuresField("eCBdownDown")]
        public int eCBdownDown;
        [StructuresField("endCBdown")]
        public int endCBdown;
        [StructuresField("wl")]
        public int wl;
        [StructuresField("wr")]
        public int wr;
        [StructuresField("d_ext")]
        public int d_ext;
        [StructuresField("v1")]
        public int v1;
        [StructuresField("v2")]
        public int v2;
        [StructuresField("h1")]
        public int h1;
        [StructuresField("d_min")]
        public int d_min;
        /// <summary>
        /// levelCB1 is double in both classes; j_slopesCB1 is one of the two fields that
        /// DefaultAssignment resets.
        /// </summary>
        [StructuresField("levelCB1")]
        public double levelCB1;
        [StructuresField("j_slopesCB1")]
        public int j_slopesCB1;
        [StructuresField("off_st")]
        public double off_st;
        [StructuresField("off_end")]
        public double off_end;
        [StructuresField("ldl")]
        public string ldl;
        [StructuresField("rdl")]
        public string rdl;
        [StructuresField("j_slopesCB2")]
        public int j_slopesCB2;
        /// <summary>
        /// The curves group here and the splices group below have the same six fields with the same
        /// types, and each field is copied one to one.
        /// </summary>
        [StructuresField("curvesPicCB")]
        public int curvesPicCB;
        [StructuresField("curvesValue")]
        public double curvesValue;
        [StructuresField("curvesNameCpp")]
        public string curvesNameCpp;
        [StructuresField("curvesConf")]
        public string curvesConf;
        [StructuresField("curvesCB")]
        public int curvesCB;
        [StructuresField("curvesBrowse")]
        public string curvesBrowse;
        [StructuresField("splicesPicCB")]
        public int splicesPicCB;
        [StructuresField("splicesValue")]
        public double splicesValue;
        [StructuresField("splicesNameCpp")]
        public string splicesNameCpp;
        [StructuresField("splicesConf")]
        public string splicesConf;
        [StructuresField("splicesCB")]
        public int splicesCB;
        [StructuresField("splicesBrowse")]
        public string splicesBrowse;
        /// <summary>
        /// resultClass is held as text, not as a number.
        /// </summary>
        [StructuresField("resultTubesToSlabs")]
        public int resultTubesToSlabs;
        [StructuresField("resultClass")]
        public string resultClass;
        /// <summary>
        /// The End group repeats rValue, d_ext, v1, v2, wl, wr, h1 and d_min with a suffix; the In
        /// and Out groups repeat the same names except rValue.
        /// </summary>
        [StructuresField("rValueEnd")]
        public int rValueEnd;
        [StructuresField("d_extEnd")]
        public int d_extEnd;
        [StructuresField("v1End")]
        public int v1End;
        [StructuresField("v2End")]
        public int v2End;
        [StructuresField("wlEnd")]
        public int wlEnd;
        [StructuresField("wrEnd")]
        public int wrEnd;
        [StructuresField("h1End")]
        public int h1End;
        [StructuresField("d_minEnd")]
        public int d_minEnd;
        [StructuresField("d_extIn")]
        public int d_extIn;
        [StructuresField("v1In")]
        public int v1In;
        [StructuresField("v2In")]
        public int v2In;
        [StructuresField("wlIn")]
        public int wlIn;
        [StructuresField("wrIn")]
        public int wrIn;
        [StructuresField("h1In")]
        public int h1In;
        [StructuresField("d_minIn")]
        public int d_minIn;
        [StructuresField("d_extOut")]
        public int d_extOut;
        [StructuresField("v1Out")]
        public int v1Out;
        [StructuresField("v2Out")]
        public int v2Out;
        [StructuresField("wlOut")]
        public int wlOut;
        [StructuresField("wrOut")]
        public int wrOut;
        [StructuresField("h1Out")]
        public int h1Out;
        [StructuresField("d_minOut")]
        public int d_minOut;
    }
}
