/*
 * A Windows Forms pane that shows one of two fixed texts, how to play or about, above a button
 * back to the game. Setting HelpContents picks the text and shows or hides the pane. The button
 * only raises HelpExitEvent, so the pane stays visible until a listener sets HelpContents to None.
 */
using System;
using System.Windows.Forms;

namespace Sudoku.ComCtl {
	public enum HelpContentsEnum {
		None,
		Help,
		About
	}

	// The pane that takes the grid's place for Help > How to play and Help > About.
	public class Help : UserControl {

		public delegate void HelpExitEventHandler(object sender);

		public event HelpExitEventHandler HelpExitEvent;

		private const string HELP_TEXT = "How to play\r\n\r\n" +
			"Fill the grid so that every row, every column and every 3x3 box holds each number from 1 to 9 once. " +
			"The puzzle's starting cells, in bold, can not be changed.\r\n\r\n" +
			"Game > New (F2) starts a new puzzle. Game > Load opens a puzzle from a file (Ctrl+O) or from a grid " +
			"in the clipboard (Ctrl+V). Game > Save... saves the game.\r\n\r\n" +
			"Select a cell with the mouse or the arrow keys. Type 1 to 9 to set it; Delete, Backspace or 0 clears it. " +
			"A right click on a cell opens a menu with Clear and the numbers.\r\n\r\n" +
			"Grid > Hint (Ctrl+H) fills the selected cell with its solution, in red. Grid > Solve (Ctrl+Shift+S) " +
			"shows the whole solution. Grid > Copy (Ctrl+C) copies the grid as a picture and as text.";

		private const string ABOUT_TEXT = "Sudoku For Sure\r\n\r\n" +
			"A Sudoku game: it makes puzzles with a single solution, gives hints, solves, loads and saves puzzles.";

		private Label lblContents = new Label();
		private Button btnBack = new Button();
		private HelpContentsEnum helpContents = HelpContentsEnum.None;

		/// <summary>
		/// The button comes after the label in Controls, so it docks first to the bottom and the
		/// label fills the space left. In the other order the label would cover the button.
		/// </summary>
		public Help() {
			this.lblContents.Dock = DockStyle.Fill;
			this.lblContents.Padding = new Padding(16);
			this.btnBack.Dock = DockStyle.Bottom;
			this.btnBack.Text = "Back to the game";
			this.btnBack.Click += new EventHandler(this.btnBack_Click);
			this.Controls.AddRange(new Control[] { this.lblContents, this.btnBack });
		}

		// None hides the pane.
		public HelpContentsEnum HelpContents {
			get { return this.helpContents; }
			set {
				this.helpContents = value;
				// Any value but About, None included, loads the how-to-play text; None also hides
				// the pane.
				this.lblContents.Text = value == HelpContentsEnum.About ? ABOUT_TEXT : HELP_TEXT;
				this.Visible = value != HelpContentsEnum.None;
			}
		}

		private void btnBack_Click(object sender, EventArgs e) {
			// With no listener, a click does nothing.
			if (this.HelpExitEvent != null)
				this.HelpExitEvent(this);
		}
	}
}
