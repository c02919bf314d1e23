namespace DrasaVia
{
    partial class Form1
    {
        public System.IntPtr MainHandle { get; set; }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip contextMenuStriptry;
        private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
        private System.Windows.Forms.NotifyIcon notifyIcontry;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.contextMenuStriptry = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcontry = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStriptry.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStriptry
            // 
            this.contextMenuStriptry.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ExitToolStripMenuItem});
            this.contextMenuStriptry.Name = "contextMenuStriptry";
            this.contextMenuStriptry.Size = new System.Drawing.Size(153, 48);
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
            this.ExitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.ExitToolStripMenuItem.Text = "Exit";
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
            // 
            // notifyIcontry
            // 
            this.notifyIcontry.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcontry.BalloonTipText = "200扫描仪托盘";
            this.notifyIcontry.BalloonTipTitle = "200扫描仪托盘";
            this.notifyIcontry.ContextMenuStrip = this.contextMenuStriptry;
            this.notifyIcontry.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcontry.Icon")));
            this.notifyIcontry.Text = "200扫描仪托盘";
            this.notifyIcontry.Visible = true;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Inspire-ScanPicture";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.contextMenuStriptry.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
