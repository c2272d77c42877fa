using System;
using System.Reflection;
using System.Windows.Forms;


namespace QSFP_DD
{
    /// <summary>
    /// About box: the program's title, version and copyright, read from the assembly, and an OK
    /// button that closes it.
    /// </summary>
    public class AboutBox1 : Form
    {
        private System.Windows.Forms.Label labelProductName;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelCopyright;
        private System.Windows.Forms.Button okButton;

        public AboutBox1()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            // GetCustomAttribute returns null when the assembly lacks the attribute, so the lines
            // below fall back to empty text.
            AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            this.Text = "About " + (title != null ? title.Title : "");
            this.labelProductName.Text = title != null ? title.Title : "";
            this.labelVersion.Text = "Version " + assembly.GetName().Version;
            this.labelCopyright.Text = copyright != null ? copyright.Copyright : "";
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.labelProductName.Location = new System.Drawing.Point(12, 12);
            this.labelProductName.Size = new System.Drawing.Size(300, 20);
            this.labelVersion.Location = new System.Drawing.Point(12, 36);
            this.labelVersion.Size = new System.Drawing.Size(300, 20);
            this.labelCopyright.Location = new System.Drawing.Point(12, 60);
            this.labelCopyright.Size = new System.Drawing.Size(300, 20);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(237, 92);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "&OK";
            this.okButton.Click += (sender, e) => this.Close();
            // 
            // AboutBox1
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(324, 127);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
