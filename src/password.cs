/*
 * A dialog that shows the saved VPN type in a drop-down and, on Save, stores the chosen index in
 * the user settings and closes.
 */
using System;
using System.Windows.Forms;
using VPN_CONNECTOR_APP.Properties;

namespace vpn_connector_app
{
    public class password : Form
    {
        public password()
        {
            InitializeComponent();
            // A stored type outside 0 to 2 makes this setter throw ArgumentOutOfRangeException.
            vpn_type.SelectedIndex = Settings.Default.type;
        }

        private void btn_save_Click(object sender, EventArgs e)
        {
            Settings.Default.type = vpn_type.SelectedIndex;
            Settings.Default.Save();
            Close();
        }
        private Label label1;
        private ComboBox vpn_type;
        private Button btn_save;

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.vpn_type = new System.Windows.Forms.ComboBox();
            this.btn_save = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F);
            this.label1.Location = new System.Drawing.Point(19, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 21);
            this.label1.TabIndex = 0;
            this.label1.Text = "VPN Type";
            // 
            // vpn_type
            // 
            this.vpn_type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.vpn_type.Items.AddRange(new object[] {
            "L2TP",
            "PPTP",
            "SSTP"});
            this.vpn_type.Location = new System.Drawing.Point(115, 21);
            this.vpn_type.Name = "vpn_type";
            this.vpn_type.Size = new System.Drawing.Size(150, 24);
            this.vpn_type.TabIndex = 1;
            // 
            // btn_save
            // 
            this.btn_save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_save.Font = new System.Drawing.Font("Tahoma", 10F);
            this.btn_save.Location = new System.Drawing.Point(115, 70);
            this.btn_save.Name = "btn_save";
            this.btn_save.Size = new System.Drawing.Size(113, 38);
            this.btn_save.TabIndex = 2;
            this.btn_save.Text = "Save";
            this.btn_save.UseVisualStyleBackColor = true;
            this.btn_save.Click += new System.EventHandler(this.btn_save_Click);
            // 
            // password
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 130);
            this.Controls.Add(this.btn_save);
            this.Controls.Add(this.vpn_type);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "password";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
