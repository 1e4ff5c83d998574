/*
 * Opens the plug-in's dialog for each test, shows it and closes it afterwards, then drives its
 * controls, which the tests reach as private designer fields by name through reflection. Each test
 * sets a control, fires the button or handler the user would, and checks the effect on other
 * controls or on what the dialog writes to the console.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tekla.Structures.Dialog.UIControls;
using Xunit;

namespace Tests
{
    /// <summary>The dialog as the host opens it, under Xvfb.</summary>
    public class DialogTests : Host, IDisposable
    {
        private readonly Form form = Example.Program.OpenDialog();

        public DialogTests()
        {
            // Showing the form matters for the visibility checks: on a form that isn't shown,
            // every child control reads Visible as false.
            form.Show();
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, so every test gets its own form and no typed
            // value carries over to the next.
            form.Close();
        }

        [Fact]
        public void ApplyHandsTheTypedValueToTheHostUnderItsFieldsAttribute()
        {
            Assert.Equal(6, Field<TabControl>("tabControl1").TabCount);
            Assert.NotNull(Field<PictureBox>("pictureBox1").Image);
            Field<TextBox>("textBox28").Text = "C25/30";
            // Apply is found by its caption among the buttons of the first child panel of the
            // OK/Apply strip.
            Button apply = Field<OkApplyModifyGetOnOffCancel>("okApplyModifyGetOnOffCancel1").Controls[0].Controls.OfType<Button>().First(button => button.Text == "Apply");
            string output = Output(apply.PerformClick);
            // Apply writes one name=value line per field, and the typed material must come out
            // under the attribute name 5962.
            Assert.Contains("5962=C25/30", output.Split('\n').Select(line => line.Trim()));
        }

        [Fact]
        public void CatalogSelectionLandsInItsField()
        {
            MaterialCatalog catalog = Field<MaterialCatalog>("materialCatalog1");
            Field<TextBox>("textBox28").Text = "S235";
            // SelectClicked must hand the text box's value to the catalog, and SelectionDone must
            // copy the catalog's choice back into the text box.
            Call(form, "materialCatalog1_SelectClicked", catalog, EventArgs.Empty);
            Assert.Equal("S235", catalog.SelectedMaterial);
            catalog.SelectedMaterial = "S355";
            Call(form, "materialCatalog1_SelectionDone", catalog, EventArgs.Empty);
            Assert.Equal("S355", Field<TextBox>("textBox28").Text);
        }

        [Fact]
        public void CurvesModeEnablesTheFieldsItReadsAndDisablesTheRest()
        {
            ImageListComboBox mode = Field<ImageListComboBox>("imageListComboBox9");
            // Modes 4 and 6 each enable only the inputs that mode reads; the checks cover one
            // enabled and several disabled fields for each.
            mode.SelectedIndex = 4;
            Assert.True(Field<TextBox>("textBox33").Enabled);
            Assert.False(Field<TextBox>("textBox37").Enabled);
            Assert.False(Field<TextBox>("textBox38").Enabled);
            Assert.False(Field<TextBox>("textBox39").Enabled);
            mode.SelectedIndex = 6;
            Assert.True(Field<TextBox>("textBox38").Enabled);
            Assert.True(Field<ComboBox>("comboBox5").Enabled);
            Assert.False(Field<TextBox>("textBox33").Enabled);
            Assert.False(Field<TextBox>("textBox39").Enabled);
        }

        [Fact]
        public void SlopeChoiceShowsItsPicture()
        {
            // The slope pictures sit on tabPage5, and controls on a tab that isn't selected read
            // as hidden, so the tab is selected first.
            Field<TabControl>("tabControl1").SelectedTab = Field<TabPage>("tabPage5");
            Field<ComboBox>("comboBox2").SelectedIndex = 1;
            Assert.True(Field<PictureBox>("pictureBox_Hole1").Visible);
            Assert.False(Field<PictureBox>("pictureBox3").Visible);
            Assert.False(Field<PictureBox>("pictureBox_Hole6").Visible);
        }

        private T Field<T>(string name)
        {
            // Reads a designer field by name; a wrong name makes GetField return null, so the call
            // throws instead of returning a value.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
