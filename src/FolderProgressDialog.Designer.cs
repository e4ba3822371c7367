namespace teldeRa
{
    partial class FolderProgressDialog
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
            m_idProgressText = new CustomLabel();
            m_idClose = new CustomLabel();
            SuspendLayout();
            // 
            // m_idProgressText
            // 
            m_idProgressText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            m_idProgressText.Font      = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            m_idProgressText.ForeColor = System.Drawing.SystemColors.HighlightText;
            m_idProgressText.Location  = new System.Drawing.Point(12, 9);
            m_idProgressText.Name      = "m_idProgressText";
            m_idProgressText.Size      = new System.Drawing.Size(519, 44);
            m_idProgressText.TabIndex  = 0;
            m_idProgressText.Text      = "Filing operation is in progress...";
            // 
            // m_idClose
            // 
            m_idClose.Font      = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            m_idClose.ForeColor = System.Drawing.SystemColors.HighlightText;
            m_idClose.Location  = new System.Drawing.Point(542, -1);
            m_idClose.Name      = "m_idClose";
            m_idClose.Size      = new System.Drawing.Size(29, 30);
            m_idClose.TabIndex  = 1;
            m_idClose.Text      = "X";
            m_idClose.Click += new System.EventHandler(m_idClose_Click);
            // 
            // FolderProgressDialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode       = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor           = System.Drawing.SystemColors.HotTrack;
            ClientSize          = new System.Drawing.Size(570, 62);
            Controls.Add(m_idClose);
            Controls.Add(m_idProgressText);
            FormBorderStyle  = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox      = false;
            MinimizeBox      = false;
            Name             = "FolderProgressDialog";
            ShowIcon         = false;
            StartPosition    = System.Windows.Forms.FormStartPosition.Manual;
            Text             = "Folder Operation Progress Dialog";
            TopMost          = true;
            TransparencyKey  = System.Drawing.Color.Magenta;
            ResumeLayout(false);
        }

        #endregion


        private CustomLabel m_idProgressText;
        private CustomLabel m_idClose;
    }
}
