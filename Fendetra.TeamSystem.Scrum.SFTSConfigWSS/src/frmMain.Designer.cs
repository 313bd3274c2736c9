namespace Fendetra.TeamSystem.Scrum.SFTSConfigWSS
{
    partial class frmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTFSUri;
        private System.Windows.Forms.TextBox txtTfsUri;
        private System.Windows.Forms.Label lblEventingServiceUri;
        private System.Windows.Forms.TextBox txtEventingService;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.CheckBox chkUseDefaultEventService;
        private System.Windows.Forms.ToolTip toolTipMain;
        private System.Windows.Forms.TextBox txtWSSUri;
        private System.Windows.Forms.Label lblWSSSites;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTFSUri = new System.Windows.Forms.Label();
            this.txtTfsUri = new System.Windows.Forms.TextBox();
            this.lblEventingServiceUri = new System.Windows.Forms.Label();
            this.txtEventingService = new System.Windows.Forms.TextBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.txtWSSUri = new System.Windows.Forms.TextBox();
            this.chkUseDefaultEventService = new System.Windows.Forms.CheckBox();
            this.toolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.lblWSSSites = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTFSUri
            // 
            this.lblTFSUri.AutoSize = true;
            this.lblTFSUri.Location = new System.Drawing.Point(12, 60);
            this.lblTFSUri.Name = "lblTFSUri";
            this.lblTFSUri.Size = new System.Drawing.Size(313, 13);
            this.lblTFSUri.TabIndex = 0;
            this.lblTFSUri.Text = "Team Foundation Server URI (for example: http://tfsserver:8080)";
            // 
            // txtTfsUri
            // 
            this.errorProvider.SetIconPadding(this.txtTfsUri, 3);
            this.txtTfsUri.Location = new System.Drawing.Point(14, 76);
            this.txtTfsUri.Name = "txtTfsUri";
            this.txtTfsUri.Size = new System.Drawing.Size(499, 20);
            this.txtTfsUri.TabIndex = 2;
            this.toolTipMain.SetToolTip(this.txtTfsUri, "URI of the associated Team Foundation Server");
            this.txtTfsUri.TextChanged += new System.EventHandler(this.txtbox_TextChanged);
            // 
            // lblEventingServiceUri
            // 
            this.lblEventingServiceUri.AutoSize = true;
            this.lblEventingServiceUri.Enabled = false;
            this.lblEventingServiceUri.Location = new System.Drawing.Point(12, 122);
            this.lblEventingServiceUri.Name = "lblEventingServiceUri";
            this.lblEventingServiceUri.Size = new System.Drawing.Size(265, 13);
            this.lblEventingServiceUri.TabIndex = 2;
            this.lblEventingServiceUri.Text = "Eventing Service URI (for example: http://tfsserver:80)";
            // 
            // txtEventingService
            // 
            this.txtEventingService.Enabled = false;
            this.errorProvider.SetIconPadding(this.txtEventingService, 3);
            this.txtEventingService.Location = new System.Drawing.Point(14, 138);
            this.txtEventingService.Name = "txtEventingService";
            this.txtEventingService.Size = new System.Drawing.Size(496, 20);
            this.txtEventingService.TabIndex = 4;
            this.toolTipMain.SetToolTip(this.txtEventingService, "URI of the associated Team Foundation Server");
            this.txtEventingService.TextChanged += new System.EventHandler(this.txtbox_TextChanged);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(437, 166);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 6;
            this.btnExit.Text = "E&xit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnApply
            // 
            this.btnApply.Enabled = false;
            this.btnApply.Location = new System.Drawing.Point(356, 166);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 5;
            this.btnApply.Text = "&Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // txtWSSUri
            // 
            this.errorProvider.SetIconPadding(this.txtWSSUri, 3);
            this.txtWSSUri.Location = new System.Drawing.Point(14, 26);
            this.txtWSSUri.Name = "txtWSSUri";
            this.txtWSSUri.Size = new System.Drawing.Size(497, 20);
            this.txtWSSUri.TabIndex = 1;
            this.txtWSSUri.TextChanged += new System.EventHandler(this.txtbox_TextChanged);
            // 
            // chkUseDefaultEventService
            // 
            this.chkUseDefaultEventService.AutoSize = true;
            this.chkUseDefaultEventService.Checked = true;
            this.chkUseDefaultEventService.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseDefaultEventService.Location = new System.Drawing.Point(14, 102);
            this.chkUseDefaultEventService.Name = "chkUseDefaultEventService";
            this.chkUseDefaultEventService.Size = new System.Drawing.Size(188, 17);
            this.chkUseDefaultEventService.TabIndex = 3;
            this.chkUseDefaultEventService.Text = "Use Default Eventing Service URI";
            this.toolTipMain.SetToolTip(this.chkUseDefaultEventService, "Defaults to the site running on the TFS server on port 80. ");
            this.chkUseDefaultEventService.UseVisualStyleBackColor = true;
            this.chkUseDefaultEventService.CheckedChanged += new System.EventHandler(this.chkUseDefaultEventService_CheckedChanged);
            // 
            // lblWSSSites
            // 
            this.lblWSSSites.AutoSize = true;
            this.lblWSSSites.Location = new System.Drawing.Point(12, 9);
            this.lblWSSSites.Name = "lblWSSSites";
            this.lblWSSSites.Size = new System.Drawing.Size(354, 13);
            this.lblWSSSites.TabIndex = 6;
            this.lblWSSSites.Text = "Windows &SharePoint Services site (for example, http://wssserver:80/sites";
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(532, 200);
            this.Controls.Add(this.txtWSSUri);
            this.Controls.Add(this.lblWSSSites);
            this.Controls.Add(this.chkUseDefaultEventService);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.txtEventingService);
            this.Controls.Add(this.lblEventingServiceUri);
            this.Controls.Add(this.txtTfsUri);
            this.Controls.Add(this.lblTFSUri);
            this.Name = "frmMain";
            this.Text = "Fendetra SFTS SharePoint Configuration";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
