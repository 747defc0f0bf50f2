/*
 * A strip that shows one of a fixed set of messages, with the buttons that answer it chosen by
 * that message. Setting Message takes the text from a table and decides which of the five buttons
 * show. A click, or the button's key, raises MessageButtonClicked with the button and the message
 * then showing, so one handler can tell which question was answered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sudoku.MessageStrip {
	/// <summary>
	/// Each value is also an index into the text table, so a new value needs a text at the same
	/// place.
	/// </summary>
	public enum MessagesEnum {
		None,
		Startup,
		GeneratingPuzzle,
		GettingHint,
		GettingSolution,
		NoHintAvailable,
		SolveByComputer,
		Quitting,
		ExitHelp,
		UnableToOpenFile,
		CanNotPaste,
		UnableToSolvePuzzle,
		SolvedIncoherently,
		SolvedSuccessfully
	}

	/// <summary>
	/// Each value indexes the buttons array and the key table, and its name becomes the button's
	/// caption.
	/// </summary>
	public enum ButtonsEnum {
		X,
		Escape,
		Yes,
		No,
		Ok
	}

	// The strip across the top of the window: a message and the buttons that answer it.
	public class SudokuMessage : UserControl {

		public delegate void MessageButtonClickedHandler(object sender, MessageEventArgs e);

		public event MessageButtonClickedHandler MessageButtonClicked;

		// In the order of MessagesEnum.
		private static readonly string[] MessageTexts = new string[] {
			"",
			"Welcome to Sudoku For Sure. Press F2 for a new game.",
			"Generating a new puzzle...",
			"Looking for a hint...",
			"Solving the puzzle...",
			"No hint: this puzzle has no single solution.",
			"Let the computer solve the puzzle?",
			"Do you really want to quit?",
			"Press Escape to go back to the game.",
			"Unable to open the file: it holds no puzzle.",
			"Can not paste: the clipboard holds no puzzle.",
			"Unable to solve this puzzle.",
			"The grid is full, but some numbers clash.",
			"Well done: the puzzle is solved!"
		};

		// The keys that click the buttons, in the order of ButtonsEnum.
		private static readonly Keys[] ButtonKeys = new Keys[] { Keys.X, Keys.Escape, Keys.Y, Keys.N, Keys.Enter };

		private Label lblMessage = new Label();
		/// <summary>
		/// One button for each ButtonsEnum value, at the same index.
		/// </summary>
		private Button[] buttons = new Button[5];
		private MessagesEnum message = MessagesEnum.None;

		public SudokuMessage() {
			this.BackColor = Color.LightYellow;
			this.lblMessage.Dock = DockStyle.Fill;
			this.lblMessage.TextAlign = ContentAlignment.MiddleLeft;
			this.Controls.Add(this.lblMessage);
			for (int i = 0; i < this.buttons.Length; i++) {
				this.buttons[i] = new Button();
				// The enum name is the caption, so the buttons read X, Escape, Yes, No and Ok.
				this.buttons[i].Text = ((ButtonsEnum)i).ToString();
				// Button_Click reads the Tag back to learn which button raised the click.
				this.buttons[i].Tag = (ButtonsEnum)i;
				this.buttons[i].Dock = DockStyle.Right;
				this.buttons[i].Width = 60;
				this.buttons[i].Visible = false;
				this.buttons[i].Click += new EventHandler(this.Button_Click);
				this.Controls.Add(this.buttons[i]);
			}
		}

		public MessagesEnum Message {
			get { return this.message; }
			set {
				// Only Quitting and SolveByComputer ask a yes-or-no question.
				bool question = (value == MessagesEnum.Quitting) || (value == MessagesEnum.SolveByComputer);

				this.message = value;
				this.lblMessage.Text = MessageTexts[(int)value];
				// Messages given no button here, such as GeneratingPuzzle, show their text alone
				// and can't be answered from the strip.
				this.buttons[(int)ButtonsEnum.X].Visible = (value == MessagesEnum.Startup) ||
					(value == MessagesEnum.SolvedIncoherently);
				this.buttons[(int)ButtonsEnum.Escape].Visible = (value == MessagesEnum.ExitHelp);
				this.buttons[(int)ButtonsEnum.Yes].Visible = question;
				this.buttons[(int)ButtonsEnum.No].Visible = question;
				this.buttons[(int)ButtonsEnum.Ok].Visible = (value == MessagesEnum.UnableToSolvePuzzle) ||
					(value == MessagesEnum.CanNotPaste) || (value == MessagesEnum.SolvedSuccessfully) ||
					(value == MessagesEnum.NoHintAvailable) || (value == MessagesEnum.UnableToOpenFile);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// A key acts only while its button shows: Y answers Quitting but does nothing while
			// Startup shows.
			for (int i = 0; i < this.buttons.Length; i++)
				if (this.buttons[i].Visible && (keyData == ButtonKeys[i])) {
					this.OnMessageButtonClicked((ButtonsEnum)i);
					return true;
				}
			// Other keys, and the keys of hidden buttons, pass on to the base handling.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void Button_Click(object sender, EventArgs e) {
			this.OnMessageButtonClicked((ButtonsEnum)((Button)sender).Tag);
		}

		private void OnMessageButtonClicked(ButtonsEnum button) {
			if (this.MessageButtonClicked != null)
				this.MessageButtonClicked(this, new MessageEventArgs(button, this.message));
		}
	}
}
