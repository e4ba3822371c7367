// Stand-in for the maker's forms library (iwForms): dialog to rename e-mails (their filed description) before filing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using daldaTia.iwObjects;

namespace iwForms
{
    public class WEmailRenameForm : Form
    {
        private readonly TableLayoutPanel m_rows;
        private readonly List<TextBox> m_boxes = new List<TextBox>();

        private WEmailRenameForm()
        {
            m_rows = new TableLayoutPanel
            {
                Name = "tableRows",
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                AutoScroll = true,
                Padding = new Padding(8)
            };
            m_rows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            m_rows.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

            var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 25) };
            var cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 25) };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36, Padding = new Padding(4) };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            Controls.Add(m_rows);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = "Rename e-mails";
            ClientSize = new Size(520, 220);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "WEmailRenameForm";
        }

        public static WEmailRenameForm CreateInstance()
        {
            return new WEmailRenameForm();
        }

        public int MaxCount { get; set; }

        public WEmailRenameDataSource DataSource { get; set; }

        public DialogResult ShowForm()
        {
            FillRows();
            DialogResult result = ShowDialog();
            if (result == DialogResult.OK && DataSource != null)
            {
                for (int i = 0; i < m_boxes.Count; i++)
                    DataSource[i].CurrentValue = m_boxes[i].Text;
            }
            return result;
        }

        public void DisposeForm()
        {
            Dispose();
        }

        private void FillRows()
        {
            m_rows.Controls.Clear();
            m_boxes.Clear();
            if (DataSource == null)
                return;
            int count = MaxCount > 0 ? Math.Min(MaxCount, DataSource.Count) : DataSource.Count;
            m_rows.RowCount = count;
            for (int i = 0; i < count; i++)
            {
                var label = new Label { Text = (i + 1).ToString() + ".", AutoSize = true, Anchor = AnchorStyles.Left };
                var box = new TextBox { Text = DataSource[i].CurrentValue, Dock = DockStyle.Fill, Name = "textSubject" + i };
                m_rows.Controls.Add(label, 0, i);
                m_rows.Controls.Add(box, 1, i);
                m_boxes.Add(box);
            }
        }
    }
}
