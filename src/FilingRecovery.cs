/*
 * Shows a localized yes/no question and records the answer. Result becomes true only when idRetry
 * is clicked or Enter triggers it as the accept button; No, Escape or closing the window leave it
 * false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace teldeRa
{
	public class FilingRecovery : System.Windows.Forms.Form
	{
		private bool m_bOK = false;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button idRetry;
		private System.Windows.Forms.Button idCancel;
		private CustomLabel idQuestion;

		#region Constructor, Destructor, Initialization
		public FilingRecovery()
		{
			InitializeComponent();

			// This must follow InitializeComponent, because idQuestion is only created there.
			idQuestion.Text = daldaTia.Common.Properties.LocalizableResources.msgFilingRecovery;
		}

		private void idRetry_Click(object sender, System.EventArgs e)
		{
			m_bOK = true;
			Close();
		}

		public bool Result
		{
			get
			{
				return m_bOK;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilingRecovery));
			this.idRetry = new System.Windows.Forms.Button();
			this.idCancel = new System.Windows.Forms.Button();
			this.idQuestion = new CustomLabel();
			this.SuspendLayout();
			// 
			// idRetry
			// 
			this.idRetry.Location = new System.Drawing.Point(502, 79);
			this.idRetry.Name = "idRetry";
			this.idRetry.Size = new System.Drawing.Size(129, 43);
			this.idRetry.TabIndex = 0;
			this.idRetry.Text = daldaTia.Common.Properties.LocalizableResources.labelYes;
			this.idRetry.UseVisualStyleBackColor = true;
			this.idRetry.Click += new System.EventHandler(this.idRetry_Click);
			// 
			// idCancel
			// 
			this.idCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.idCancel.Location = new System.Drawing.Point(677, 78);
			this.idCancel.Name = "idCancel";
			this.idCancel.Size = new System.Drawing.Size(129, 43);
			this.idCancel.TabIndex = 1;
			this.idCancel.Text = daldaTia.Common.Properties.LocalizableResources.labelNo;
			this.idCancel.UseVisualStyleBackColor = true;
			// 
			// idQuestion
			// 
			this.idQuestion.Location = new System.Drawing.Point(12, 9);
			this.idQuestion.Name = "idQuestion";
			this.idQuestion.Size = new System.Drawing.Size(902, 64);
			this.idQuestion.TabIndex = 2;
			// 
			// FilingRecovery
			// 
			this.AcceptButton = this.idRetry;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.idCancel;
			this.ClientSize = new System.Drawing.Size(926, 134);
			this.Controls.Add(this.idQuestion);
			this.Controls.Add(this.idCancel);
			this.Controls.Add(this.idRetry);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilingRecovery";
			this.Text = daldaTia.Common.Properties.LocalizableResources.labeldaldaTiaConfirmation;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);

		}
	#endregion
	}
}
