namespace Utility.Forms
{
    partial class frmMsgInfo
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMsgInfo));
            this.rtxMsg = new System.Windows.Forms.RichTextBox();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.pcbImage = new System.Windows.Forms.PictureBox();
            this.ucMsg = new Utility.Controls.UCMsgGroup();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pcbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // rtxMsg
            // 
            resources.ApplyResources(this.rtxMsg, "rtxMsg");
            this.rtxMsg.Name = "rtxMsg";
            this.rtxMsg.ReadOnly = true;
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.pcbImage);
            this.pnlTop.Controls.Add(this.rtxMsg);
            resources.ApplyResources(this.pnlTop, "pnlTop");
            this.pnlTop.Name = "pnlTop";
            // 
            // pcbImage
            // 
            this.pcbImage.Image = global::Utility.Properties.Resources.error;
            resources.ApplyResources(this.pcbImage, "pcbImage");
            this.pcbImage.Name = "pcbImage";
            this.pcbImage.TabStop = false;
            // 
            // ucMsg
            // 
            resources.ApplyResources(this.ucMsg, "ucMsg");
            this.ucMsg.Name = "ucMsg";
            this.ucMsg.GroupExpandEventHandle += new Utility.Controls.GroupExpandEventArgsHandle(this.ucMsg_GroupExpandEventHandle);
            this.ucMsg.DialogResultEventHandle += new Utility.Controls.DialogResultEventArgsHandle(this.ucMsg_DialogResultEventHandle);
            // 
            // frmMsgInfo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ucMsg);
            this.Controls.Add(this.pnlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMsgInfo";
            this.ShowInTaskbar = false;
            this.pnlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pcbImage)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.RichTextBox rtxMsg;
        private Utility.Controls.UCMsgGroup ucMsg;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.PictureBox pcbImage;
    }
}
