using System;
using System.Windows.Forms;
using Tekla.Structures.Dialog;

namespace CS_Tubes_in_floor_slabs_Net_m063
{
    public partial class CS_Tubes_in_floor_slabs_Net_m063Form : PluginFormBase
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Tekla.Structures.Dialog.UIControls.OkApplyModifyGetOnOffCancel okApplyModifyGetOnOffCancel1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.ComboBox comboBox3;
        private System.Windows.Forms.Label label76;
        private System.Windows.Forms.CheckBox checkBox49;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.CheckBox checkBox48;
        private System.Windows.Forms.TextBox textBox26;
        private System.Windows.Forms.CheckBox checkBox27;
        private System.Windows.Forms.CheckBox checkBox26;
        private System.Windows.Forms.TextBox textBox25;
        private Tekla.Structures.Dialog.UIControls.ImageListComboBox imageListComboBox3;
        private System.Windows.Forms.ImageList imageList2;
        private System.Windows.Forms.Label label77;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.CheckBox checkBox28;
        private System.Windows.Forms.TextBox textBox27;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.CheckBox checkBox25;
        private System.Windows.Forms.TextBox textBox24;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.CheckBox checkBox50;
        private Tekla.Structures.Dialog.UIControls.MaterialCatalog materialCatalog1;
        private System.Windows.Forms.TextBox textBox28;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.CheckBox checkBox51;
        private System.Windows.Forms.TextBox textBox29;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.CheckBox checkBox52;
        private System.Windows.Forms.TextBox textBox31;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.CheckBox checkBox13;
        private System.Windows.Forms.TextBox textBox8;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.CheckBox checkBox18;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.TextBox textBox7;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.PictureBox pictureBox_Hole6;
        private System.Windows.Forms.PictureBox pictureBox_Hole1;
        private System.Windows.Forms.TextBox textBox20;
        private System.Windows.Forms.CheckBox checkBox35;
        private System.Windows.Forms.TextBox textBox22;
        private System.Windows.Forms.CheckBox checkBox36;
        private System.Windows.Forms.TextBox textBox23;
        private System.Windows.Forms.TextBox edit_bottom_plates;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.TextBox textBox15;
        private Tekla.Structures.Dialog.UIControls.ImageListComboBox imageListComboBox2;
        private System.Windows.Forms.ImageList imageList3;
        private System.Windows.Forms.CheckBox checkBox33;
        private System.Windows.Forms.CheckBox checkBox31;
        private System.Windows.Forms.CheckBox checkBox29;
        private System.Windows.Forms.CheckBox checkBox30;
        private System.Windows.Forms.CheckBox checkBox32;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.CheckBox checkBox37;
        private System.Windows.Forms.TextBox textBox32;
        private System.Windows.Forms.CheckBox checkBox38;
        private System.Windows.Forms.TextBox textBox33;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.CheckBox checkBox39;
        private System.Windows.Forms.ComboBox comboBox4;
        private Tekla.Structures.Dialog.UIControls.ComponentCatalog componentCatalog2;
        private System.Windows.Forms.CheckBox checkBox40;
        private System.Windows.Forms.CheckBox checkBox41;
        private System.Windows.Forms.CheckBox checkBox42;
        private System.Windows.Forms.TextBox textBox34;
        private System.Windows.Forms.TextBox textBox35;
        private System.Windows.Forms.TextBox textBox36;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.CheckBox checkBox43;
        private System.Windows.Forms.ComboBox comboBox5;
        private Tekla.Structures.Dialog.UIControls.ComponentCatalog componentCatalog3;
        private System.Windows.Forms.CheckBox checkBox45;
        private System.Windows.Forms.CheckBox checkBox46;
        private System.Windows.Forms.CheckBox checkBox47;
        private System.Windows.Forms.TextBox textBox37;
        private System.Windows.Forms.TextBox textBox38;
        private System.Windows.Forms.TextBox textBox39;
        private System.Windows.Forms.CheckBox checkBox44;
        private System.Windows.Forms.CheckBox checkBox34;
        private Tekla.Structures.Dialog.UIControls.ImageListComboBox imageListComboBox4;
        private System.Windows.Forms.ImageList imageList4;
        private Tekla.Structures.Dialog.UIControls.ImageListComboBox imageListComboBox9;
        private System.Windows.Forms.ImageList imageList6;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label label78;
        private System.Windows.Forms.Label label79;
        private System.Windows.Forms.CheckBox checkBox53;
        private System.Windows.Forms.TextBox textBox40;
        private System.Windows.Forms.TextBox textBox41;
        private System.Windows.Forms.TextBox textBox42;
        private System.Windows.Forms.TextBox textBox43;
        private System.Windows.Forms.TextBox textBox44;
        private System.Windows.Forms.TextBox textBox45;
        private System.Windows.Forms.TextBox textBox46;
        private System.Windows.Forms.TextBox textBox47;
        private System.Windows.Forms.TextBox textBox48;
        private System.Windows.Forms.TextBox textBox49;
        private System.Windows.Forms.TextBox textBox50;
        private System.Windows.Forms.TextBox textBox51;
        private System.Windows.Forms.TextBox textBox52;
        private System.Windows.Forms.TextBox textBox53;
        private System.Windows.Forms.TextBox textBox54;
        private System.Windows.Forms.TextBox textBox55;
        private System.Windows.Forms.TextBox textBox56;
        private System.Windows.Forms.TextBox textBox57;
        private System.Windows.Forms.TextBox textBox58;
        private System.Windows.Forms.TextBox textBox59;
        private System.Windows.Forms.TextBox textBox60;
        private System.Windows.Forms.TextBox textBox61;
        private System.Windows.Forms.TextBox textBox62;
        private System.Windows.Forms.TextBox textBox63;
        private System.Windows.Forms.CheckBox checkBox54;
        private System.Windows.Forms.CheckBox checkBox55;
        private System.Windows.Forms.CheckBox checkBox56;
        private System.Windows.Forms.CheckBox checkBox57;
        private System.Windows.Forms.CheckBox checkBox58;
        private System.Windows.Forms.CheckBox checkBox59;
        private System.Windows.Forms.CheckBox checkBox60;
        private System.Windows.Forms.CheckBox checkBox61;
        private System.Windows.Forms.CheckBox checkBox62;
        private System.Windows.Forms.CheckBox checkBox63;
        private System.Windows.Forms.CheckBox checkBox64;
        private System.Windows.Forms.CheckBox checkBox65;
        private System.Windows.Forms.CheckBox checkBox66;
        private Tekla.Structures.Dialog.UIControls.ImageListComboBox imageListComboBox1;
        private System.Windows.Forms.ImageList imageList1;
        private Tekla.Structures.Dialog.UIControls.ImageListComboBox imageListComboBox5;
        private System.Windows.Forms.ImageList imageList5;
        private Tekla.Structures.Dialog.UIControls.ImageListComboBox imageListComboBox7;
        private System.Windows.Forms.ImageList imageList7;
        private Tekla.Structures.Dialog.UIControls.ImageListComboBox imageListComboBox8;
        private System.Windows.Forms.ImageList imageList8;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.CheckBox checkBox14;
        private System.Windows.Forms.CheckBox checkBox15;
        private System.Windows.Forms.CheckBox checkBox19;
        private System.Windows.Forms.CheckBox checkBox20;
        private System.Windows.Forms.CheckBox checkBox21;
        private System.Windows.Forms.CheckBox checkBox22;
        private System.Windows.Forms.CheckBox checkBox23;
        private System.Windows.Forms.PictureBox pictureBox_Hole3;
        private System.Windows.Forms.CheckBox checkBox24;
        private System.Windows.Forms.CheckBox checkBox16;
        private System.Windows.Forms.CheckBox checkBox17;
        private System.Windows.Forms.CheckBox checkBox10;
        private System.Windows.Forms.CheckBox checkBox11;
        private System.Windows.Forms.CheckBox checkBox12;
        private System.Windows.Forms.CheckBox checkBox9;
        private System.Windows.Forms.PictureBox pictureBox_Hole2;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.Label label74;
        private System.Windows.Forms.Label label75;
        private System.Windows.Forms.CheckBox checkBox67;
        private System.Windows.Forms.TextBox textBox64;
        private System.Windows.Forms.CheckBox checkBox68;
        private System.Windows.Forms.TextBox textBox65;
        private System.Windows.Forms.CheckBox checkBox69;
        private System.Windows.Forms.TextBox textBox66;
        private System.Windows.Forms.CheckBox checkBox70;
        private System.Windows.Forms.TextBox textBox67;
        private System.Windows.Forms.CheckBox checkBox71;
        private System.Windows.Forms.TextBox textBox68;
        private System.Windows.Forms.CheckBox checkBox72;
        private System.Windows.Forms.TextBox textBox69;
        private System.Windows.Forms.CheckBox checkBox73;
        private System.Windows.Forms.TextBox textBox70;
        private System.Windows.Forms.PictureBox pictureBox6;
        private System.Windows.Forms.Label label80;
        private System.Windows.Forms.CheckBox checkBox74;
        private System.Windows.Forms.TextBox textBox71;
        private System.Windows.Forms.CheckBox checkBox75;
        private System.Windows.Forms.TextBox textBox72;
        private System.Windows.Forms.CheckBox checkBox76;
        private System.Windows.Forms.TextBox textBox73;
        private System.Windows.Forms.CheckBox checkBox77;
        private System.Windows.Forms.TextBox textBox74;
        private System.Windows.Forms.CheckBox checkBox78;
        private System.Windows.Forms.TextBox textBox75;
        private System.Windows.Forms.CheckBox checkBox79;
        private System.Windows.Forms.TextBox textBox76;
        private System.Windows.Forms.CheckBox checkBox80;
        private System.Windows.Forms.TextBox textBox77;
        private System.Windows.Forms.PictureBox pictureBox7;
        private System.Windows.Forms.TabPage tabPage8;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pictureBox4;
        private Tekla.Structures.Dialog.UIControls.SaveLoad saveLoad1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;

        public CS_Tubes_in_floor_slabs_Net_m063Form()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void ok_btn_OkClicked(object sender, EventArgs e)
        {
            this.Apply();
            this.Close();
        }

        private void ok_btn_ApplyClicked(object sender, EventArgs e)
        {
            this.Apply();
        }

        private void ok_btn_ModifyClicked(object sender, EventArgs e)
        {
            this.Modify();
        }

        private void ok_btn_GetClicked(object sender, EventArgs e)
        {
            this.Get();
        }

        private void ok_btn_OnOffClicked(object sender, EventArgs e)
        {
            this.ToggleSelection();
        }

        private void ok_btn_CancelClicked(object sender, EventArgs e)
        {
            this.Close();
        }

        private void materialCatalog1_SelectClicked(object sender, EventArgs e)
        {
            this.materialCatalog1.SelectedMaterial = this.textBox28.Text;
        }

        private void materialCatalog1_SelectionDone(object sender, EventArgs e)
        {
            this.textBox28.Text = this.materialCatalog1.SelectedMaterial;
        }

        private void componentCatalog3_SelectClicked(object sender, EventArgs e)
        {
            this.componentCatalog3.SelectedName = this.textBox39.Text;
        }

        private void componentCatalog3_SelectionDone(object sender, EventArgs e)
        {
            this.textBox39.Text = this.componentCatalog3.SelectedName;
        }

        private void componentCatalog2_SelectClicked(object sender, EventArgs e)
        {
            this.componentCatalog2.SelectedName = this.textBox36.Text;
        }

        private void componentCatalog2_SelectionDone(object sender, EventArgs e)
        {
            this.textBox36.Text = this.componentCatalog2.SelectedName;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.ChooseFile(this.textBox37);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.ChooseFile(this.textBox34);
        }

        private void ChooseFile(TextBox field)
        {
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                field.Text = this.openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Curves modes as CreateConnectionByMode reads them: 1 the rules file, 2 the component
        /// with its settings and direction, 4 and 5 the offset, 6 the settings and direction.
        /// </summary>
        private void imageListComboBox9_ImageListComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            int mode = this.imageListComboBox9.SelectedIndex;
            EnableFields(mode == 1, this.textBox37, this.button2);
            EnableFields(mode == 2, this.textBox39, this.componentCatalog3);
            EnableFields(mode == 2 || mode == 6, this.textBox38, this.comboBox5);
            EnableFields(mode == 4 || mode == 5, this.textBox33);
        }

        /// <summary>
        /// Splices modes as CreateConnectionByType reads them: 1 the rules file, 2 the component
        /// with its settings and direction, 3 the length, 4 the settings and direction.
        /// </summary>
        private void imageListComboBox4_ImageListComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            int mode = this.imageListComboBox4.SelectedIndex;
            EnableFields(mode == 1, this.textBox34, this.button1);
            EnableFields(mode == 2, this.textBox36, this.componentCatalog2);
            EnableFields(mode == 2 || mode == 4, this.textBox35, this.comboBox4);
            EnableFields(mode == 3, this.textBox32);
        }

        private void imageListComboBox7_ImageListComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            EnableFields(this.imageListComboBox7.SelectedIndex > 0, this.textBox49, this.textBox47, this.textBox48);
        }

        private void imageListComboBox1_ImageListComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            EnableFields(this.imageListComboBox1.SelectedIndex > 0, this.textBox46, this.textBox44, this.textBox45);
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.pictureBox3.Visible = this.comboBox2.SelectedIndex == 0;
            this.pictureBox_Hole1.Visible = this.comboBox2.SelectedIndex == 1;
            this.pictureBox_Hole6.Visible = this.comboBox2.SelectedIndex == 2;
        }

        private void CS_Tubes_in_floor_slabs_Net_m063Form_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Escape)
            {
                this.Close();
            }
        }

        private static void EnableFields(bool enabled, params Control[] fields)
        {
            foreach (Control field in fields)
            {
                field.Enabled = enabled;
            }
        }
    }
}
