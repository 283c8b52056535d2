/*
 * Modal form that gathers the inputs for exporting an MS method: a template method file, a target
 * file, a list of IDs and a transition mode. The constructor builds the controls and then fills in
 * defaults. Pressing Go sets the dialog result to OK and closes the form, after which the caller
 * reads the choices through the getter methods. The checked radio button decides both how GetIDs
 * parses the ID text and what ID text is pre-filled when the selection changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static UtilityClassLibrary.Logger;
using CompoundDatabaseClassLibrary;

namespace MSMethodClassLibrary
{
	public class SelectMSMethod : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button go;
		private System.Windows.Forms.TextBox listOfIDs;
		private System.Windows.Forms.Button selectSaveMethod;
		private System.Windows.Forms.OpenFileDialog openTemplateDialog;
		private System.Windows.Forms.OpenFileDialog openSaveMethodDialog;
		private System.Windows.Forms.Button selectTemplate;
		private System.Windows.Forms.TextBox saveMethod;
		private System.Windows.Forms.TextBox templateMethod;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label importSummary;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxModes;
		private System.Windows.Forms.RadioButton radioButtonUseCompoundIDs;
		private System.Windows.Forms.RadioButton radioButtonUseAnalysisID;

		public SelectMSMethod()
		{
			InitializeComponent();
			// Must run after InitializeComponent, because the defaults are written into controls
			// it creates.
			SetDefaults();
		}

		private void SetDefaults()
		{
			templateMethod.Text = @"C:\Documents and Settings\LabUser\Desktop\Compound\MethodFiles\MRM method.exp";
			// The tick count makes the default save name differ each time the form opens.
			saveMethod.Text = @"C:\MassLynx\Default.pro\Acqudb\Dummy_" + System.DateTime.Now.Ticks + ".exp";
			listOfIDs.Text = "1";
			// Setting Checked here raises the analysis-ID CheckedChanged handler, which writes "1"
			// into the ID box again.
			radioButtonUseAnalysisID.Checked = true;

			comboBoxModes.Items.Add(CompoundDatabase.TransMode.PosMRM);
			comboBoxModes.Items.Add(CompoundDatabase.TransMode.NegativeMRM);
			comboBoxModes.Items.Add(CompoundDatabase.TransMode.NegativeSIR);
			comboBoxModes.Items.Add(CompoundDatabase.TransMode.PosSIR);
			// Preselecting a mode means GetTransMode does not unbox a null selection when the form
			// first opens.
			comboBoxModes.SelectedItem = CompoundDatabase.TransMode.PosMRM;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.go = new System.Windows.Forms.Button();
			this.listOfIDs = new System.Windows.Forms.TextBox();
			this.selectSaveMethod = new System.Windows.Forms.Button();
			this.openTemplateDialog = new System.Windows.Forms.OpenFileDialog();
			this.openSaveMethodDialog = new System.Windows.Forms.OpenFileDialog();
			this.selectTemplate = new System.Windows.Forms.Button();
			this.saveMethod = new System.Windows.Forms.TextBox();
			this.templateMethod = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioButtonUseCompoundIDs = new System.Windows.Forms.RadioButton();
			this.radioButtonUseAnalysisID = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxModes = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.importSummary = new System.Windows.Forms.Label();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(18, 60);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(87, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "Save method as:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 29);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(93, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Template Method:";
			// 
			// go
			// 
			this.go.Location = new System.Drawing.Point(603, 166);
			this.go.Name = "go";
			this.go.Size = new System.Drawing.Size(83, 25);
			this.go.TabIndex = 5;
			this.go.Text = "Go";
			this.go.UseVisualStyleBackColor = true;
			this.go.Click += new System.EventHandler(this.go_Click);
			// 
			// listOfIDs
			// 
			this.listOfIDs.Location = new System.Drawing.Point(121, 116);
			this.listOfIDs.Name = "listOfIDs";
			this.listOfIDs.Size = new System.Drawing.Size(250, 20);
			this.listOfIDs.TabIndex = 4;
			// 
			// selectSaveMethod
			// 
			this.selectSaveMethod.Location = new System.Drawing.Point(603, 54);
			this.selectSaveMethod.Name = "selectSaveMethod";
			this.selectSaveMethod.Size = new System.Drawing.Size(83, 25);
			this.selectSaveMethod.TabIndex = 3;
			this.selectSaveMethod.Text = "Select...";
			this.selectSaveMethod.UseVisualStyleBackColor = true;
			this.selectSaveMethod.Click += new System.EventHandler(this.selectSaveMethod_Click);
			// 
			// openTemplateDialog
			// 
			this.openTemplateDialog.Filter = "MS Method|*.exp";
			// 
			// openSaveMethodDialog
			// 
			this.openSaveMethodDialog.CheckFileExists = false;
			this.openSaveMethodDialog.Filter = "MS Method|*.exp";
			// 
			// selectTemplate
			// 
			this.selectTemplate.Location = new System.Drawing.Point(603, 23);
			this.selectTemplate.Name = "selectTemplate";
			this.selectTemplate.Size = new System.Drawing.Size(83, 25);
			this.selectTemplate.TabIndex = 2;
			this.selectTemplate.Text = "Select...";
			this.selectTemplate.UseVisualStyleBackColor = true;
			this.selectTemplate.Click += new System.EventHandler(this.selectTemplate_Click);
			// 
			// saveMethod
			// 
			this.saveMethod.Location = new System.Drawing.Point(121, 57);
			this.saveMethod.Name = "saveMethod";
			this.saveMethod.Size = new System.Drawing.Size(476, 20);
			this.saveMethod.TabIndex = 1;
			// 
			// templateMethod
			// 
			this.templateMethod.Location = new System.Drawing.Point(121, 26);
			this.templateMethod.Name = "templateMethod";
			this.templateMethod.Size = new System.Drawing.Size(476, 20);
			this.templateMethod.TabIndex = 0;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioButtonUseCompoundIDs);
			this.groupBox2.Controls.Add(this.radioButtonUseAnalysisID);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.comboBoxModes);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.go);
			this.groupBox2.Controls.Add(this.listOfIDs);
			this.groupBox2.Controls.Add(this.selectSaveMethod);
			this.groupBox2.Controls.Add(this.selectTemplate);
			this.groupBox2.Controls.Add(this.saveMethod);
			this.groupBox2.Controls.Add(this.templateMethod);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(706, 222);
			this.groupBox2.TabIndex = 12;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Export";
			// 
			// radioButtonUseCompoundIDs
			// 
			this.radioButtonUseCompoundIDs.AutoSize = true;
			this.radioButtonUseCompoundIDs.Location = new System.Drawing.Point(212, 84);
			this.radioButtonUseCompoundIDs.Name = "radioButtonUseCompoundIDs";
			this.radioButtonUseCompoundIDs.Size = new System.Drawing.Size(95, 17);
			this.radioButtonUseCompoundIDs.TabIndex = 12;
			this.radioButtonUseCompoundIDs.TabStop = true;
			this.radioButtonUseCompoundIDs.Text = "Compound IDs";
			this.radioButtonUseCompoundIDs.UseVisualStyleBackColor = true;
			this.radioButtonUseCompoundIDs.CheckedChanged += new System.EventHandler(this.radioButtonUseCompoundIDs_CheckedChanged);
			// 
			// radioButtonUseAnalysisID
			// 
			this.radioButtonUseAnalysisID.AutoSize = true;
			this.radioButtonUseAnalysisID.Location = new System.Drawing.Point(121, 84);
			this.radioButtonUseAnalysisID.Name = "radioButtonUseAnalysisID";
			this.radioButtonUseAnalysisID.Size = new System.Drawing.Size(77, 17);
			this.radioButtonUseAnalysisID.TabIndex = 11;
			this.radioButtonUseAnalysisID.TabStop = true;
			this.radioButtonUseAnalysisID.Text = "Analysis ID";
			this.radioButtonUseAnalysisID.UseVisualStyleBackColor = true;
			this.radioButtonUseAnalysisID.CheckedChanged += new System.EventHandler(this.radioButtonUseAnalysisID_CheckedChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(75, 169);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 13);
			this.label2.TabIndex = 10;
			this.label2.Text = "Mode :";
			// 
			// comboBoxModes
			// 
			this.comboBoxModes.FormattingEnabled = true;
			this.comboBoxModes.Location = new System.Drawing.Point(121, 166);
			this.comboBoxModes.Name = "comboBoxModes";
			this.comboBoxModes.Size = new System.Drawing.Size(250, 21);
			this.comboBoxModes.TabIndex = 9;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(84, 119);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(26, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "IDs:";
			// 
			// importSummary
			// 
			this.importSummary.AutoSize = true;
			this.importSummary.Location = new System.Drawing.Point(135, 96);
			this.importSummary.Name = "importSummary";
			this.importSummary.Size = new System.Drawing.Size(0, 13);
			this.importSummary.TabIndex = 10;
			// 
			// SelectMSMethod
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(751, 261);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.importSummary);
			this.Name = "SelectMSMethod";
			this.Text = "SelectMSMethod";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void selectTemplate_Click(object sender, System.EventArgs e)
		{
			if (openTemplateDialog.ShowDialog(this) == DialogResult.OK)
			{
				templateMethod.Text = openTemplateDialog.FileName;
			}
		}

		private void selectSaveMethod_Click(object sender, System.EventArgs e)
		{
			if (openSaveMethodDialog.ShowDialog(this) == DialogResult.OK)
			{
				saveMethod.Text = openSaveMethodDialog.FileName;
			}
		}

		private void go_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult before Close lets a caller using ShowDialog see OK.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		public bool IsAnalysisMode()
		{
			return radioButtonUseAnalysisID.Checked;
		}

		/// <summary>
		/// In analysis mode the whole text must be a single integer; otherwise it is split on
		/// commas and each piece is converted. A failing piece is logged and ends parsing, so
		/// "30,x,32" yields [30] and an empty box yields an empty list.
		/// </summary>
		public List<int> GetIDs()
		{
			List<int> IDs = new List<int>();

			try
			{
				string idList = listOfIDs.Text;
				if (radioButtonUseAnalysisID.Checked == true)
				{
					int id = Convert.ToInt32(idList);
					IDs.Add(id);
				}
				else
				{
					string[] temp = idList.Split(',');
					foreach(string Id in temp)
					{
						IDs.Add(Convert.ToInt32(Id));
					}

				}
			}
			catch (Exception ex)
			{
				LOGGER.HandleException(ex);
			}
			return IDs;
		}

		/// <summary>
		/// CheckedChanged fires on both check and uncheck, so this also runs when the other button
		/// is selected.
		/// </summary>
		private void radioButtonUseAnalysisID_CheckedChanged(object sender, EventArgs e)
		{
			listOfIDs.Text = "1";
		}

		private void radioButtonUseCompoundIDs_CheckedChanged(object sender, EventArgs e)
		{
			// Only the two MRM modes have preset lists; for the SIR modes the box keeps its
			// current text.
			if (GetTransMode() == CompoundDatabase.TransMode.PosMRM)
			{
				listOfIDs.Text = "30,31,32,33,34,35,36,37,38,39,40";
			}
			else if (GetTransMode() == CompoundDatabase.TransMode.NegativeMRM)
			{
				listOfIDs.Text = "300,301,302,303,304,305,306,307,308,309,310,311,312,313,314,315,316,317,318,319,320";
			}
		}

		public string GetSaveMethodFile()
		{
			return saveMethod.Text;
		}

		public string GetTemplateMethodFile()
		{
			return templateMethod.Text;
		}

		public CompoundDatabase.TransMode GetTransMode()
		{
			return (CompoundDatabase.TransMode)comboBoxModes.SelectedItem;
		}

	}
}
