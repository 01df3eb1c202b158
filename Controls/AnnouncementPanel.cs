using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace Controls
{
	/// <summary>
	/// A panel that renders text and XML to resemble announcements
	/// </summary>
	public class AnnouncementPanel : System.Windows.Forms.UserControl
	{
		private const int LINEHEIGHT = 14;

		private System.ComponentModel.Container components = null;
		private string m_Xml = "";
		private string m_NoneMsg = "No Announcements";
		private bool m_CustomWidth = true;

		/// <summary>
		/// Constructor
		/// </summary>
		public AnnouncementPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the XML
		/// </summary>
		public string Xml
		{
			get
			{
				return m_Xml;
			}
			set
			{
				m_Xml = value;
			}
		}

		/// <summary>
		/// Sets the text that is shown if the xml is empty
		/// </summary>
		public string EmptyMessage
		{
			get
			{
				return m_NoneMsg;
			}
			set
			{
				m_NoneMsg = value;
			}
		}

		/// <summary>
		/// If true, the panel's width property is automatically sized.
		/// </summary>
		public bool CustomWidth
		{
			get
			{
				return m_CustomWidth;
			}
			set
			{
				m_CustomWidth = value;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "AnnouncementPanel";
			this.ForeColor = Color.Navy;
			this.BackColor = Color.White;
			this.Font = new System.Drawing.Font("Trebuchet MS", 8F);
			this.Size = new System.Drawing.Size(240, 216);
		}
		#endregion

		protected override void OnPaint( PaintEventArgs pe )
		{
			Graphics g = pe.Graphics;
			int y = 5;
			int titleLines = 0;
			int totalMsgLines = 0;
			XmlDocument xd = new XmlDocument();
			XmlNodeList nl;
			SolidBrush brush = new SolidBrush(ForeColor);
			Pen pen = new Pen(brush);
			Font boldFont = new Font(Font.FontFamily.Name, 8F, FontStyle.Bold);
			Font italicFont = new Font(Font.FontFamily.Name, 8F, FontStyle.Italic);
			Font normalFont = new Font(Font.FontFamily.Name, 8F, FontStyle.Regular);

			try
			{
				string title = "";
				string description = "";

				// Only the width follows the parent here. After the loop, Height becomes the final
				// y, but never less than the parent's height.
				if(CustomWidth) Width = Parent.ClientSize.Width - 17;
				
				try
				{
					// LoadXml throws on an empty string or malformed XML, and both cases draw
					// EmptyMessage instead. The default m_Xml is empty, so a new panel shows the
					// message. The finally block still releases the drawing objects on this early
					// return.
					xd.LoadXml(m_Xml);
				}
				catch(Exception)
				{
					g.DrawString(EmptyMessage, boldFont, brush, 5, y);
					return;
				}

				// Item elements at any depth are drawn in document order, and each one needs title
				// and description children.
				nl = xd.SelectNodes("//item");
				foreach ( XmlNode n in nl )
				{
					title = n.SelectSingleNode("title").InnerText;
					description = n.SelectSingleNode("description").InnerText;
					
					// measure the number of lines for the title and description
					titleLines = (int)Math.Ceiling(g.MeasureString(title, boldFont).Width / Width);
					totalMsgLines = (int)Math.Ceiling(g.MeasureString(description, normalFont).Width / Width);
					// Each '\r' adds one line on top of the wrapped width. For example, a 300
					// pixel description in a 223 pixel panel with one CRLF gives ceil(1.35) = 2,
					// plus 1, so 3 lines or 42 pixels.
					totalMsgLines = totalMsgLines + ((description.Split('\r').Length) - 1);
					
					// paint the title
					g.DrawString(title, boldFont, brush, new Rectangle(5, y, Width - 10, LINEHEIGHT * titleLines));
					y += LINEHEIGHT * titleLines;
					// paint the description
					g.DrawString(description, normalFont, brush, new Rectangle(5, y, Width - 10, totalMsgLines * LINEHEIGHT));
					y += (totalMsgLines * LINEHEIGHT);
					// draw the divider
					y += 7;
					// Each divider has 7 pixels above and below it, so one entry takes its text
					// height plus 14.
					g.DrawLine(pen, 5, y, Width - 10 , y);
					y += 7;					
				}
				// set the height
				Height = Math.Max(y, Parent.Height);
			}
			finally
			{
				if ( pen != null )
					pen.Dispose();
				if ( boldFont != null )
					boldFont.Dispose();
				if ( normalFont != null )
					normalFont.Dispose();
				if ( italicFont != null )
					italicFont.Dispose();
				if ( brush != null )
					brush.Dispose();
			}
		}
	}
}
