using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Controls;

namespace ControlsExample
{
	/// <summary>
	/// One window with an AnnouncementPanel and a TextPanel side by side.
	/// Arguments: announcements.xml notes.xml
	/// </summary>
	class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			AnnouncementPanel announcements = new AnnouncementPanel();
			announcements.Xml = File.ReadAllText(args[0]);
			TextPanel notes = new TextPanel();
			notes.DataSource = new DataSet();
			notes.DataSource.ReadXml(args[1]);

			Form f = new Form();
			f.Text = "Controls";
			f.ClientSize = new System.Drawing.Size(520, 240);
			f.Controls.Add(Holder(announcements, 0));
			f.Controls.Add(Holder(notes, 260));
			Application.Run(f);
		}

		/// <summary>
		/// A scrolling parent panel for one control
		/// </summary>
		private static Panel Holder(Control c, int Left)
		{
			Panel p = new Panel();
			p.AutoScroll = true;
			p.SetBounds(Left, 0, 260, 240);
			p.Controls.Add(c);
			return p;
		}
	}
}
