namespace Teltarex.VsIde.AvrStudio.Project.ObjProjects.UI
{
    partial class ObjFilePathRemapperUI
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjFilePathRemapperUI));
            this.tlpnlMainForm = new System.Windows.Forms.TableLayoutPanel();
            this.gbRemapperInformation = new System.Windows.Forms.GroupBox();
            this.rtbRemapperInformation = new System.Windows.Forms.RichTextBox();
            this.gbRemapperGridView = new System.Windows.Forms.GroupBox();
            this.dgvRemapperGridView = new System.Windows.Forms.DataGridView();
            this.colIcon = new System.Windows.Forms.DataGridViewImageColumn();
            this.colOrgFilePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAliasFilePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colControl = new System.Windows.Forms.DataGridViewButtonColumn();
            this.pnlButtonsOkAndCancel = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnFinish = new System.Windows.Forms.Button();
            this.tlpnlMainForm.SuspendLayout();
            this.gbRemapperInformation.SuspendLayout();
            this.gbRemapperGridView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvRemapperGridView)).BeginInit();
            this.pnlButtonsOkAndCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpnlMainForm
            // 
            this.tlpnlMainForm.ColumnCount = 1;
            this.tlpnlMainForm.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpnlMainForm.Controls.Add(this.gbRemapperInformation, 0, 0);
            this.tlpnlMainForm.Controls.Add(this.gbRemapperGridView, 0, 1);
            this.tlpnlMainForm.Controls.Add(this.pnlButtonsOkAndCancel, 0, 2);
            this.tlpnlMainForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpnlMainForm.Location = new System.Drawing.Point(0, 0);
            this.tlpnlMainForm.Name = "tlpnlMainForm";
            this.tlpnlMainForm.RowCount = 3;
            this.tlpnlMainForm.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpnlMainForm.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpnlMainForm.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.tlpnlMainForm.Size = new System.Drawing.Size(768, 434);
            this.tlpnlMainForm.TabIndex = 0;
            // 
            // gbRemapperInformation
            // 
            this.gbRemapperInformation.Controls.Add(this.rtbRemapperInformation);
            this.gbRemapperInformation.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbRemapperInformation.Location = new System.Drawing.Point(3, 3);
            this.gbRemapperInformation.Name = "gbRemapperInformation";
            this.gbRemapperInformation.Size = new System.Drawing.Size(762, 84);
            this.gbRemapperInformation.TabIndex = 0;
            this.gbRemapperInformation.TabStop = false;
            this.gbRemapperInformation.Text = "Remapper Information";
            // 
            // rtbRemapperInformation
            // 
            this.rtbRemapperInformation.BackColor = System.Drawing.SystemColors.Control;
            this.rtbRemapperInformation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbRemapperInformation.Dock = System.Windows.Forms.DockStyle.Top;
            this.rtbRemapperInformation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rtbRemapperInformation.Location = new System.Drawing.Point(3, 16);
            this.rtbRemapperInformation.Name = "rtbRemapperInformation";
            this.rtbRemapperInformation.ReadOnly = true;
            this.rtbRemapperInformation.Size = new System.Drawing.Size(756, 58);
            this.rtbRemapperInformation.TabIndex = 0;
            this.rtbRemapperInformation.Text = "Info on what does the remapper does";
            // 
            // gbRemapperGridView
            // 
            this.gbRemapperGridView.Controls.Add(this.dgvRemapperGridView);
            this.gbRemapperGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbRemapperGridView.Location = new System.Drawing.Point(3, 93);
            this.gbRemapperGridView.Name = "gbRemapperGridView";
            this.gbRemapperGridView.Size = new System.Drawing.Size(762, 274);
            this.gbRemapperGridView.TabIndex = 1;
            this.gbRemapperGridView.TabStop = false;
            this.gbRemapperGridView.Text = "Remap Object Files To Disk Files";
            // 
            // dgvRemapperGridView
            // 
            this.dgvRemapperGridView.AllowUserToAddRows = false;
            this.dgvRemapperGridView.AllowUserToResizeRows = false;
            this.dgvRemapperGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvRemapperGridView.BackgroundColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.dgvRemapperGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvRemapperGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvRemapperGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvRemapperGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colIcon,
            this.colOrgFilePath,
            this.colAliasFilePath,
            this.colControl});
            this.dgvRemapperGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvRemapperGridView.Location = new System.Drawing.Point(3, 16);
            this.dgvRemapperGridView.Name = "dgvRemapperGridView";
            this.dgvRemapperGridView.RowHeadersVisible = false;
            this.dgvRemapperGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvRemapperGridView.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dgvRemapperGridView.Size = new System.Drawing.Size(756, 255);
            this.dgvRemapperGridView.TabIndex = 1;
            this.dgvRemapperGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRemapperGridView_CellContentClick);
            this.dgvRemapperGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvRemapperGridView_CellFormatting);
            this.dgvRemapperGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvRemapperGridView_CellValueChanged);
            // 
            // colIcon
            // 
            this.colIcon.FillWeight = 20F;
            this.colIcon.HeaderText = "File Exist";
            this.colIcon.Name = "colIcon";
            this.colIcon.ReadOnly = true;
            this.colIcon.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colIcon.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // colOrgFilePath
            // 
            this.colOrgFilePath.HeaderText = "Orginal File Path";
            this.colOrgFilePath.Name = "colOrgFilePath";
            this.colOrgFilePath.ReadOnly = true;
            // 
            // colAliasFilePath
            // 
            this.colAliasFilePath.HeaderText = "Alias File Path";
            this.colAliasFilePath.Name = "colAliasFilePath";
            // 
            // colControl
            // 
            this.colControl.FillWeight = 10F;
            this.colControl.HeaderText = "";
            this.colControl.Name = "colControl";
            this.colControl.ReadOnly = true;
            this.colControl.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colControl.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // pnlButtonsOkAndCancel
            // 
            this.pnlButtonsOkAndCancel.Controls.Add(this.btnCancel);
            this.pnlButtonsOkAndCancel.Controls.Add(this.btnFinish);
            this.pnlButtonsOkAndCancel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtonsOkAndCancel.Location = new System.Drawing.Point(3, 373);
            this.pnlButtonsOkAndCancel.Name = "pnlButtonsOkAndCancel";
            this.pnlButtonsOkAndCancel.Size = new System.Drawing.Size(762, 58);
            this.pnlButtonsOkAndCancel.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(619, 14);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(93, 26);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnFinish
            // 
            this.btnFinish.Location = new System.Drawing.Point(495, 14);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(93, 26);
            this.btnFinish.TabIndex = 0;
            this.btnFinish.Text = "Finish";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // ObjFilePathRemapperUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(768, 434);
            this.Controls.Add(this.tlpnlMainForm);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(776, 468);
            this.Name = "ObjFilePathRemapperUI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AVR Object File Path Re-Mapper Wizard";
            this.Load += new System.EventHandler(this.ObjFilePathRemapper_Load);
            this.tlpnlMainForm.ResumeLayout(false);
            this.gbRemapperInformation.ResumeLayout(false);
            this.gbRemapperGridView.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRemapperGridView)).EndInit();
            this.pnlButtonsOkAndCancel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tlpnlMainForm;
        private System.Windows.Forms.GroupBox gbRemapperInformation;
        private System.Windows.Forms.GroupBox gbRemapperGridView;
        private System.Windows.Forms.RichTextBox rtbRemapperInformation;
        private System.Windows.Forms.Panel pnlButtonsOkAndCancel;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.DataGridView dgvRemapperGridView;
        private System.Windows.Forms.DataGridViewImageColumn colIcon;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOrgFilePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAliasFilePath;
        private System.Windows.Forms.DataGridViewButtonColumn colControl;
    }
}
