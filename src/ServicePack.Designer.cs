namespace RPSServicePack
{
    partial class ServicePack
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServicePack));
            this.lblrpsversionheading = new System.Windows.Forms.Label();
            this.lblRPSVER = new System.Windows.Forms.Label();
            this.btnservicepack = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblrpsversionheading
            // 
            this.lblrpsversionheading.Location = new System.Drawing.Point(6, 41);
            this.lblrpsversionheading.Name = "lblrpsversionheading";
            this.lblrpsversionheading.Size = new System.Drawing.Size(111, 13);
            this.lblrpsversionheading.TabIndex = 0;
            this.lblrpsversionheading.Text = "RPS installed version:";
            // 
            // lblRPSVER
            // 
            this.lblRPSVER.AutoSize = true;
            this.lblRPSVER.Location = new System.Drawing.Point(123, 41);
            this.lblRPSVER.Name = "lblRPSVER";
            this.lblRPSVER.Size = new System.Drawing.Size(87, 13);
            this.lblRPSVER.TabIndex = 1;
            this.lblRPSVER.Text = "No RPS installed";
            // 
            // btnservicepack
            // 
            this.btnservicepack.Location = new System.Drawing.Point(9, 67);
            this.btnservicepack.Name = "btnservicepack";
            this.btnservicepack.Size = new System.Drawing.Size(139, 33);
            this.btnservicepack.TabIndex = 2;
            this.btnservicepack.Text = "Install RPS Service Pack";
            this.btnservicepack.UseVisualStyleBackColor = true;
            this.btnservicepack.Click += new System.EventHandler(this.btnservicepack_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Location = new System.Drawing.Point(6, 122);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(343, 16);
            this.label1.TabIndex = 3;
            this.label1.Text = "Note:";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Location = new System.Drawing.Point(6, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(343, 19);
            this.label2.TabIndex = 5;
            this.label2.Text = "This Service Pack can be applied for RPS version 6.00 to 6.04";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.SystemColors.Control;
            this.label3.Location = new System.Drawing.Point(6, 155);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(512, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "- If you upgrade to RPS version 6.00, 6.01, 6.02, 6.03 or 6.04, you must install o" +
    "r reinstall this Service Pack.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.SystemColors.Control;
            this.label4.Location = new System.Drawing.Point(6, 174);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(392, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "- Service Pack can be uninstalled by repairing RPS application from control panel" +
    ".";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.SystemColors.Control;
            this.label5.Location = new System.Drawing.Point(6, 138);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(357, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "- Before installing Service Pack, make sure RPS application is not running.";
            // 
            // ServicePack
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(518, 238);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnservicepack);
            this.Controls.Add(this.lblRPSVER);
            this.Controls.Add(this.lblrpsversionheading);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServicePack";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RPS 6.00 - 6.04 Service Pack";
            this.Load += new System.EventHandler(this.ServicePack_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblrpsversionheading;
        private System.Windows.Forms.Label lblRPSVER;
        private System.Windows.Forms.Button btnservicepack;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
    }
}
