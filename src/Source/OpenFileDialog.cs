using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Sudoku.ComCtl {
	// The open dialog, of Windows Forms controls: the folder's entries under the chosen filter,
	// the file name, the filter list, OK and Cancel, and the caller's panel beside the entries.
	public class OpenFileDialog : Form {

		public delegate void SelectionChangedHandler(string path, Panel pnl);

		public event SelectionChangedHandler SelectionChanged;

		private string defaultExtension;
		private string chosenFile = null;
		private string folder = Directory.GetCurrentDirectory();
		private string[] patterns;
		private Panel panel;
		private IntPtr owner;
		private ListBox lstFiles = new ListBox();
		private TextBox txtFileName = new TextBox();
		private ComboBox cboFilter = new ComboBox();

		// fileName goes unused: showing the folder sets the box from the list's selection (the form passes "").
		// The filter holds a description and its patterns (split by ';') in turn, each ended by "\0".
		public OpenFileDialog(string defaultExtension, string fileName, string filter, Panel panel, IntPtr owner) {
			string[] parts = filter.Split('\0');
			Panel pnlBottom = new Panel();
			Button btnOk = new Button();
			Button btnCancel = new Button();

			this.defaultExtension = defaultExtension;
			this.panel = panel;
			this.owner = owner;
			this.patterns = new string[parts.Length / 2];
			for (int i = 0; parts[i] != String.Empty; i += 2) {
				this.cboFilter.Items.Add(parts[i]);
				this.patterns[i / 2] = parts[i + 1];
			}

			this.ClientSize = new Size(560, 360);
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = false;
			this.lstFiles.Dock = DockStyle.Fill;
			this.lstFiles.Sorted = true;
			this.lstFiles.SelectedIndexChanged += new EventHandler(this.lstFiles_SelectedIndexChanged);
			this.lstFiles.DoubleClick += new EventHandler(this.btnOk_Click);
			panel.Dock = DockStyle.Right;
			panel.Width = 200;
			pnlBottom.Size = new Size(560, 64);
			pnlBottom.Dock = DockStyle.Bottom;
			this.txtFileName.SetBounds(8, 8, 460, 20);
			this.txtFileName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cboFilter.SetBounds(8, 36, 460, 20);
			this.cboFilter.Anchor = this.txtFileName.Anchor;
			this.cboFilter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboFilter.SelectedIndexChanged += new EventHandler(this.cboFilter_SelectedIndexChanged);
			btnOk.SetBounds(480, 6, 72, 24);
			btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOk.Text = "OK";
			btnOk.Click += new EventHandler(this.btnOk_Click);
			btnCancel.SetBounds(480, 34, 72, 24);
			btnCancel.Anchor = btnOk.Anchor;
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			pnlBottom.Controls.AddRange(new Control[] { this.txtFileName, this.cboFilter, btnOk, btnCancel });
			this.Controls.AddRange(new Control[] { this.lstFiles, panel, pnlBottom });
			this.AcceptButton = btnOk;
			this.CancelButton = btnCancel;
			this.cboFilter.SelectedIndex = 0;
		}

		// The chosen file's full path; null when the dialog was cancelled.
		public string ChosenFile {
			get { return this.chosenFile; }
		}

		public new void Show() {
			this.ShowDialog(Control.FromHandle(this.owner));
		}

		private void ShowFolder(string path) {
			this.folder = Path.GetFullPath(path);
			this.Text = "Open - " + this.folder;
			this.lstFiles.Items.Clear();
			this.lstFiles.Items.Add(".." + Path.DirectorySeparatorChar);
			foreach (string dir in Directory.GetDirectories(this.folder))
				this.lstFiles.Items.Add(Path.GetFileName(dir) + Path.DirectorySeparatorChar);
			foreach (string pattern in this.patterns[this.cboFilter.SelectedIndex].Split(';'))
				if (pattern != String.Empty)
					foreach (string file in Directory.GetFiles(this.folder, pattern))
						this.lstFiles.Items.Add(Path.GetFileName(file));
			this.lstFiles_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void cboFilter_SelectedIndexChanged(object sender, EventArgs e) {
			this.ShowFolder(this.folder);
		}

		// A folder's name in the file name box is entered by OK, as a file is chosen.
		private void lstFiles_SelectedIndexChanged(object sender, EventArgs e) {
			this.txtFileName.Text = Convert.ToString(this.lstFiles.SelectedItem);
			if (this.SelectionChanged != null)
				this.SelectionChanged(Path.Combine(this.folder, this.txtFileName.Text), this.panel);
		}

		private void btnOk_Click(object sender, EventArgs e) {
			string path = Path.Combine(this.folder, this.txtFileName.Text);

			if (Directory.Exists(path))
				this.ShowFolder(path);
			else {
				if (!File.Exists(path) && (Path.GetExtension(path) == String.Empty))
					path += "." + this.defaultExtension;
				this.chosenFile = path;
				this.DialogResult = DialogResult.OK;
			}
		}
	}
}
