/*
 * Drives MessageViewPanel through Show and checks what its child controls display. Find looks one
 * level down, inside the panel's first child control. AttachmentMenu reads the attachment button's
 * private context menu by reflection, since the panel exposes neither of them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ixletor.MessageView.Tests
{
    public class PanelTests
    {
        private static Control Find(MessageViewPanel panel, string name)
        {
            return panel.Controls[0].Controls[name];
        }

        private static Menu.MenuItemCollection AttachmentMenu(MessageViewPanel panel)
        {
            Control button = Find(panel, "button1");
            // Reflection ties this test to the private field name _cMenu.
            return ((ContextMenu)button.GetType().GetField("_cMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(button)).MenuItems;
        }

        [Fact]
        public void ShowFillsTheLabelsAndTheAttachmentMenu()
        {
            MessageViewPanel panel = new MessageViewPanel();
            panel.Show(ParsingTests.Load("two-part.eml"));

            // The second message's items replace the first one's.
            panel.Show(ParsingTests.Load("attachments.eml"));

            Assert.Equal("Alice Example", Find(panel, "fromData").Text);
            // Recipients are joined with commas, each shown by its display name where it has one,
            // otherwise by its address.
            Assert.Equal("Bob,carol@example.org", Find(panel, "toData").Text);
            Assert.Equal("The files", Find(panel, "subjectData").Text);
            Assert.True(Find(panel, "button1").Enabled);
            Menu.MenuItemCollection items = AttachmentMenu(panel);
            // The menu holds two attachments, a separator and the save entry; the attachment items
            // are owner-drawn.
            Assert.Equal(4, items.Count);
            Assert.Equal("report.txt", items[0].Text);
            Assert.True(items[0].OwnerDraw);
            Assert.Equal("data.bin", items[1].Text);
            Assert.Equal("-", items[2].Text);
            Assert.Equal("Save attachments...", items[3].Text);

            // A message without attachments disables the button.
            panel.Show(ParsingTests.Load("headers.eml"));

            Assert.Equal("J\u00f6rg Meyer", Find(panel, "fromData").Text);
            Assert.Equal("Hello World and caf\u00e9", Find(panel, "subjectData").Text);
            Assert.False(Find(panel, "button1").Enabled);
        }

        [Fact]
        public void ClickingAnAttachmentWritesItToTheInternetCache()
        {
            MessageViewPanel panel = new MessageViewPanel();
            panel.Show(ParsingTests.Load("attachments.eml"));
            // The path as the menu item builds it; under Mono MONO_IOMAP=all reads the backslash.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + @"\" + "data.bin";
            // A longer file of the same name is replaced whole.
            File.WriteAllText(path, "An older and longer file.");

            // Item 1 is the second attachment, whose decoded content is "Hello World!".
            AttachmentMenu(panel)[1].PerformClick();

            // Comparing the whole text shows that the old file was cut short, not just overwritten
            // from the start.
            Assert.Equal("Hello World!", File.ReadAllText(path));
            File.Delete(path);
        }
    }
}
