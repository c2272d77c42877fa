/*
 * Wraps one read-only WinForms TextBox that fills the whole 241 by 20 control. The box is exposed
 * through a public field so callers can set its text directly.
 */
using System.Windows;
using System.Drawing;
using System.Windows.Forms;


namespace QSFP_DD
{
    public class TextBoxUserControl : UserControl
    {
        /// <summary>
        /// Designer container; InitializeComponent never fills it, so it stays null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.TextBox textBox;
        public TextBoxUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the container when one exists, then lets the base class dispose the control and
        /// its child TextBox.
        /// </summary>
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
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point(0, 0);
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(241, 20);
            this.textBox.TabIndex = 0;
            this.textBox.ReadOnly = true;
            // 
            // TextBoxUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox);
            this.Name = "TextBoxUserControl";
            this.Size = new System.Drawing.Size(241, 20);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
