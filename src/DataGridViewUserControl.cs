using System.Windows.Forms;


namespace QSFP_DD
{
    /// <summary>
    /// Wraps a fill-docked Windows Forms data grid; the grid is public as DataGridView so the host
    /// reads and writes its cells directly.
    /// </summary>
    public class DataGridViewUserControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.DataGridView DataGridView;
        public DataGridViewUserControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.DataGridView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // DataGridView
            // 
            this.DataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DataGridView.Location = new System.Drawing.Point(0, 0);
            this.DataGridView.Name = "DataGridView";
            this.DataGridView.Size = new System.Drawing.Size(241, 150);
            this.DataGridView.TabIndex = 0;
            // 
            // DataGridViewUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.DataGridView);
            this.Name = "DataGridViewUserControl";
            this.Size = new System.Drawing.Size(241, 150);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
