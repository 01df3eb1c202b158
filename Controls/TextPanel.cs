using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Controls
{
	/// <summary>
	/// A panel that allows you to set a DataSet as a datasource and will render
	/// the text into nice looking labels.
	/// </summary>
	public class TextPanel : System.Windows.Forms.UserControl
	{
		private const int LINEHEIGHT = 14;

		private System.ComponentModel.Container components = null;
		private System.Data.DataSet m_DS = null;		

		/// <summary>
		/// Constructor
		/// </summary>
		public TextPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the dataset that should be rendered.
		/// </summary>
		public System.Data.DataSet DataSource
		{
			get
			{
				return m_DS;
			}
			set
			{
				m_DS = value;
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
			this.Name = "TextPanel";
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
			SolidBrush brush = new SolidBrush(ForeColor);
			Pen pen = new Pen(brush);
			Font boldFont = new Font(Font.FontFamily.Name, 8F, FontStyle.Bold);
			Font italicFont = new Font(Font.FontFamily.Name, 8F, FontStyle.Italic);
			Font normalFont = new Font(Font.FontFamily.Name, 8F, FontStyle.Regular);
			string name = "";
			string timestamp = "";
			string title = "";
			string body = "";

			Width = Parent.Width - 17;

			// if there are no notes, then show the default message.
			if(DataSource == null || DataSource.Tables[0].Rows.Count == 0)
			{
				// This fixed text shows when there is no data set or its first table has no rows.
				// Height is left unchanged on this path.
				g.DrawString("No Entries", boldFont, brush, 5, y);
				pen.Dispose();
				boldFont.Dispose();
				normalFont.Dispose();
				italicFont.Dispose();
				brush.Dispose();
				return;
			}

			foreach(System.Data.DataRow dr in DataSource.Tables[0].Rows)
			{
				// These four columns must exist in the first table. ToString turns DBNull into an
				// empty string, and an empty title takes no lines.
				name = dr["UserName"].ToString();
				timestamp = dr["CreatedOnDate"].ToString();
				title = dr["Title"].ToString();
				body = dr["NoteText"].ToString();

				// measure the number of lines for the title and body
				titleLines = (int)Math.Ceiling(g.MeasureString(title, boldFont).Width / Width);
				totalMsgLines = (int)Math.Ceiling(g.MeasureString(body, normalFont).Width / Width);
				// A body measured at 450 pixels in a 223 pixel panel with two CRLFs gives
				// ceil(2.02) = 3, plus 2, so 5 lines or 70 pixels.
				totalMsgLines = totalMsgLines + ((body.Split('\r').Length) - 1);
				
				// paint the title
				g.DrawString(title, boldFont, brush, new Rectangle(5, y, Width - 10, LINEHEIGHT * titleLines));
				y += LINEHEIGHT * titleLines;
				// paint the author & timestamp
				g.DrawString(name + " " + timestamp, italicFont, brush, 5, y);
				// The author and time line is never wrapped and always takes exactly one
				// LINEHEIGHT.
				y += LINEHEIGHT;
				// paint the body
				g.DrawString(body, normalFont, brush, new Rectangle(5,y,Width - 10, totalMsgLines * LINEHEIGHT));
				y += (totalMsgLines * LINEHEIGHT);
				// draw the divider
				y += 7;
				g.DrawLine(pen, 5, y, Width - 10 , y);
				// After the loop, Height becomes y, but never less than the parent's height.
				y += 7;
			}

			// set the height
			Height = Math.Max(y, Parent.Height);

			pen.Dispose();
			boldFont.Dispose();
			normalFont.Dispose();
			italicFont.Dispose();
			brush.Dispose();
		}
	}
}
