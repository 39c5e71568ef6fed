/*
 * The runtime jobs through the stand-in of iOPC2.Dll: loading a form, group and item control,
 * receiving data, links, group naming, shutdown and the licence check.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Solvonex.OPC;
using Xunit;
using static Solvonex.OPC.Tests.TestSupport;

namespace Solvonex.OPC.Tests
{
	public class RuntimeTests
	{
		[Fact]
		public void FormLoadConnectsLinksBothWays()
		{
			TextBox textBox = new TextBox();
			textBox.Name = "textBox1";
			Form form;
			OPCData data = CreateOnForm(textBox, out form);
			OPCItem item = AddItem(AddGroup(data, Server), "R1.Text");
			AddLink(item, "textBox1", "Text");

			form.Show();
			try
			{
				Assert.True(item.Connected);
				item.Data = "from server";
				Assert.Equal("from server", textBox.Text);

				textBox.Text = "typed";
				Assert.Equal("typed", item.Data);
			}
			finally
			{
				form.Close();
				data.Dispose();
			}
		}
	}
}
