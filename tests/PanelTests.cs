/*
 * Checks the sizes AnnouncementPanel and TextPanel take after layout, each shown in a 300 by 50
 * panel on a form. Width is expected to be 283 in every case. Height is 5 plus a part for each
 * item or row, and it stays at 216 when there is nothing to draw.
 */
using System.Data;
using System.Windows.Forms;
using Controls;
using Xunit;

namespace Tests
{
	public class PanelTests
	{
		[Fact]
		public void AnnouncementPanelDrawsItemsAtAnyDepth()
		{
			AnnouncementPanel a = new AnnouncementPanel();
			// The second item sits inside a group, so items are found at any depth; its two-line
			// description makes it 14 pixels taller than the first item.
			a.Xml = "<news><item><title>One</title><description>First</description></item>"
				+ "<group><item><title>Two</title><description>Second&#13;&#10;line</description></item></group></news>";
			using(Form f = Show(a, 300, 50))
			{
				Assert.Equal(283, a.Width);
				Assert.Equal(5 + 42 + 56, a.Height);
				// With CustomWidth off, the height follows the parent's new 400, while the width
				// stays 283 though the parent narrows to 200.
				a.Parent.Height = 400;
				a.CustomWidth = false;
				a.Parent.Width = 200;
				a.Refresh();
				Assert.Equal(400, a.Height);
				Assert.Equal(283, a.Width);
			}
		}

		/// <summary>
		/// Both empty text and unclosed XML leave nothing to draw.
		/// </summary>
		[Theory]
		[InlineData("")]
		[InlineData("<news><item>")]
		public void AnnouncementPanelWithoutXmlKeepsItsHeight(string Xml)
		{
			AnnouncementPanel a = new AnnouncementPanel();
			a.Xml = Xml;
			using(Form f = Show(a, 300, 50))
			{
				Assert.Equal(283, a.Width);
				Assert.Equal(216, a.Height);
			}
		}

		[Fact]
		public void TextPanelDrawsEveryRow()
		{
			DataSet ds = new DataSet();
			DataTable t = ds.Tables.Add();
			foreach(string c in new string[] { "UserName", "CreatedOnDate", "Title", "NoteText" })
				t.Columns.Add(c);
			t.Rows.Add("ann", "today", "Hello", "Short text");
			// As with the announcements, the two-line note makes this row 14 pixels taller than
			// the first.
			t.Rows.Add("bob", "today", "Bye", "Two\r\nlines");
			TextPanel p = new TextPanel();
			p.DataSource = ds;
			using(Form f = Show(p, 300, 50))
			{
				Assert.Equal(283, p.Width);
				Assert.Equal(5 + 56 + 70, p.Height);
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TextPanelWithoutRowsKeepsItsHeight(bool WithTable)
		{
			TextPanel p = new TextPanel();
			// One case sets no DataSource at all; the other gives a DataSet whose only table has
			// no rows.
			if(WithTable)
			{
				p.DataSource = new DataSet();
				p.DataSource.Tables.Add();
			}
			using(Form f = Show(p, 300, 50))
			{
				Assert.Equal(283, p.Width);
				Assert.Equal(216, p.Height);
			}
		}

		/// <summary>
		/// Showing the form and calling Refresh lays the control out before its size is read; each
		/// caller disposes the form with using.
		/// </summary>
		private static Form Show(Control c, int Width, int Height)
		{
			Form f = new Form();
			Panel p = new Panel();
			p.SetBounds(0, 0, Width, Height);
			p.Controls.Add(c);
			f.Controls.Add(p);
			f.Show();
			c.Refresh();
			return f;
		}
	}
}
