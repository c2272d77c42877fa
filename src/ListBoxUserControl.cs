using System.Windows.Forms;


namespace QSFP_DD
{
    /// <summary>
    /// Wraps a fill-docked Windows Forms list box; the box is public so the host fills its Items
    /// directly.
    /// </summary>
    public class ListBoxUserControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.ListBox listBox;
        public ListBoxUserControl()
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
            this.listBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // listBox
            // 
            this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox.Location = new System.Drawing.Point(0, 0);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(241, 150);
            this.listBox.TabIndex = 0;
            // 
            // ListBoxUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listBox);
            this.Name = "ListBoxUserControl";
            this.Size = new System.Drawing.Size(241, 150);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
