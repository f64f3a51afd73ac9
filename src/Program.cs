/*
 * Builds the wizard's one window and runs it. The command-line arguments go into a shared table
 * that the page frame carries in its Tag. The Home page opens when the window loads. The three
 * buttons only pass their clicks on: Back to the frame, Next to its current page, and Cancel to
 * the window.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Windows.Forms.Navigation;
using Tanagra.Utility;

namespace Restore2
{
	/// <summary>
	/// Starts the wizard: one window holding the page frame, with Back, Next and Cancel below it.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			// The pages share this table through Frame.Tag.
			Hashtable appData = new Hashtable();
			appData[CommandSwitch.Arguments] = new ArgumentsParser(args);

			Application.Run(CreateWindow(appData));
		}

		public static Form CreateWindow(Hashtable appData)
		{
			Form window = new Form();
			window.Text = "Gartelix Restore Wizard";
			window.ClientSize = new Size(760, 470);

			Frame frame = new Frame();
			frame.Tag = appData;
			frame.Dock = DockStyle.Fill;

			Panel buttons = new Panel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 40;
			AddButton(buttons, "< Back", 488).Click += delegate { frame.Back(); };
			// The bool from GoNextPage is dropped here, so whether the wizard moves on is up to
			// the page.
			AddButton(buttons, "Next >", 576).Click += delegate { frame.Current.GoNextPage(); };
			AddButton(buttons, "Cancel", 672).Click += delegate { window.Close(); };

			// The Fill frame is added before the bottom panel so that docking places the panel
			// first and the frame takes only the space above the buttons, instead of lying under
			// them.
			window.Controls.Add(frame);
			window.Controls.Add(buttons);
			window.Load += delegate { frame.Go(typeof(Home)); };
			return window;
		}

		private static Button AddButton(Panel panel, string text, int left)
		{
			Button button = new Button();
			button.Text = text;
			button.Location = new Point(left, 8);
			panel.Controls.Add(button);
			return button;
		}
	}
}
