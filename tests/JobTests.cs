/*
 * Runs the plug-in the way the host does: it makes the plug-in from settings, answers DefineInput
 * through standard input, which the picker reads as a part id, and then calls Run, or the licensed
 * part of the run, with that input. The model is listed as text before and after, so each test can
 * show that the run left it unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CS_Tubes_in_floor_slabs_Net_m063;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

namespace Tests
{
    /// <summary>The run as the host joins it: the plug-in made from its data, DefineInput, Run.</summary>
    public class JobTests : Host
    {
        [Fact]
        public void PickingAPipeBeamGivesOneValidInput_APlateOrNoAnswerGivesNone()
        {
            Beam pipe = Pipe(500, 3500);
            ContourPlate slab = Slab(0, 4000);
            PluginBase plugin = Plugin();
            // The picker resolves the typed id to the beam, and DefineInput must return it as a
            // single input and mark the data valid.
            Assert.Single(Pick(plugin, pipe.Identifier.ID.ToString()));
            Assert.True(((StructuresDataPlugin)Data(plugin)).isInputValid);
            // A slab is a Part and passes the picker, so refusing it is up to the plug-in; an
            // empty answer makes the picker throw, and the test expects an empty input list rather
            // than that exception.
            foreach (string answer in new string[] { slab.Identifier.ID.ToString(), "" })
            {
                plugin = Plugin();
                Assert.Empty(Pick(plugin, answer));
                Assert.False(((StructuresDataPlugin)Data(plugin)).isInputValid);
            }
        }

        [Fact]
        public void RunIsRefusedByTheLicenceAndLeavesTheModelAsItWas()
        {
            Slab(0, 4000);
            Slab(4000, 8000);
            Beam pipe = Pipe(500, 7500);
            PluginBase plugin = Plugin("classListPipe=3", "topLevelLimit=5000", "bottomLevelLimit=0");
            List<PluginBase.InputDefinition> input = Pick(plugin, pipe.Identifier.ID.ToString());
            string before = ModelListing();
            bool result = false;
            // The licence check always refuses and prints its message, yet Run is expected to
            // return true and leave the model untouched.
            string output = Output(() => result = plugin.Run(input));
            Assert.True(result);
            Assert.Contains("No licence was granted.", output);
            Assert.Equal(before, ModelListing());
        }

        [Fact]
        public void BehindTheLicence_WithoutMatchingPipesItPrompts718_WithThemItStopsAtTheHiddenSlabTypes()
        {
            Slab(0, 4000);
            Beam pipe = Pipe(500, 3500);
            string before = ModelListing();
            // Class 7 matches no pipe, so the run must print 718; with class 3 and name PIPE the
            // pipe matches and the run gets as far as printing 759, with the model still unchanged
            // both times.
            Assert.Contains("718", Lines(RunLicensed(pipe, "classListPipe=7")));
            Assert.Equal(before, ModelListing());
            Assert.Contains("759", Lines(RunLicensed(pipe, "classListPipe=3", "nameListPipe=PIPE")));
            Assert.Equal(before, ModelListing());
        }

        private static List<PluginBase.InputDefinition> Pick(PluginBase plugin, string answer)
        {
            // The picker reads one line, so the answer ends with a newline, and the empty answer
            // becomes an empty line.
            Console.SetIn(new StringReader(answer + "\n"));
            List<PluginBase.InputDefinition> input = null;
            // Output swallows the picker's prompt.
            Output(() => input = plugin.DefineInput());
            return input;
        }

        private static string RunLicensed(Beam picked, params string[] settings)
        {
            PluginBase plugin = Plugin(settings);
            List<PluginBase.InputDefinition> input = Pick(plugin, picked.Identifier.ID.ToString());
            // Localization must be set up before RunLicensed prints; its text comes back as given,
            // so prompts appear as bare numbers.
            Call(plugin, "InitializeLocalization");
            // RunLicensed is the private body of the run behind the licence check, and calling it
            // directly is how these tests reach it.
            return Output(() => Call(plugin, "RunLicensed", input));
        }

        private static string[] Lines(string output)
        {
            // Trimming each line lets an exact match succeed despite a trailing carriage return or
            // padding.
            return output.Split('\n').Select(line => line.Trim()).ToArray();
        }
    }
}
