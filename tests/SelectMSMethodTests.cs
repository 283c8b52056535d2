/*
 * xUnit tests that create the SelectMSMethod dialog, set its controls by name and read the user's
 * choices back through its getters. Only the last test shows the dialog; each test disposes its
 * dialog through using.
 */
using System.IO;
using System.Windows.Forms;
using CompoundDatabaseClassLibrary;
using Xunit;

namespace MSMethodClassLibrary.Tests
{
    public class SelectMSMethodTests
    {
        /// <summary>
        /// Searches the whole control tree for the name and takes the first match; a missing name
        /// or a wrong type throws.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void DefaultsToAnalysisOneInPosMRM()
        {
            using (SelectMSMethod dialog = new SelectMSMethod())
            {
                // A new dialog starts in analysis mode with ID 1, mode PosMRM, and .exp names for
                // both the template and the output file.
                Assert.True(dialog.IsAnalysisMode());
                Assert.Equal(new[] { 1 }, dialog.GetIDs());
                Assert.Equal(CompoundDatabase.TransMode.PosMRM, dialog.GetTransMode());
                Assert.EndsWith(".exp", dialog.GetTemplateMethodFile());
                Assert.EndsWith(".exp", dialog.GetSaveMethodFile());
            }
        }

        [Fact]
        public void CompoundIDsChoiceFillsTheListOfTheMode()
        {
            using (SelectMSMethod dialog = new SelectMSMethod())
            {
                // Choosing compound IDs fills the list for the current mode: 30 to 40 for PosMRM.
                Find<RadioButton>(dialog, "radioButtonUseCompoundIDs").Checked = true;
                Assert.False(dialog.IsAnalysisMode());
                Assert.Equal(new[] { 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40 }, dialog.GetIDs());

                // Returning to analysis restores the text 1; after NegativeMRM is chosen, the
                // compound list begins with 300 instead.
                Find<RadioButton>(dialog, "radioButtonUseAnalysisID").Checked = true;
                Assert.Equal("1", Find<TextBox>(dialog, "listOfIDs").Text);
                Find<ComboBox>(dialog, "comboBoxModes").SelectedItem = CompoundDatabase.TransMode.NegativeMRM;
                Find<RadioButton>(dialog, "radioButtonUseCompoundIDs").Checked = true;
                Assert.Equal(CompoundDatabase.TransMode.NegativeMRM, dialog.GetTransMode());
                Assert.StartsWith("300,301,302,", Find<TextBox>(dialog, "listOfIDs").Text);
            }
        }

        [Fact]
        public void GetIDsLogsBadTextAndKeepsTheIDsReadBeforeIt()
        {
            using (SelectMSMethod dialog = new SelectMSMethod())
            {
                Find<RadioButton>(dialog, "radioButtonUseCompoundIDs").Checked = true;
                Find<TextBox>(dialog, "listOfIDs").Text = "5,6,x,7";
                StringWriter log = new StringWriter();
                TextWriter standardError = System.Console.Error;
                // GetIDs writes its parse error to standard error, so the test captures that
                // stream and restores it in finally, even if the assertion fails, leaving later
                // tests unaffected.
                System.Console.SetError(log);
                try
                {
                    // Parsing stops at the x: IDs before it are returned and the 7 after it is
                    // dropped.
                    Assert.Equal(new[] { 5, 6 }, dialog.GetIDs());
                }
                finally
                {
                    System.Console.SetError(standardError);
                }
                Assert.Contains("FormatException", log.ToString());
            }
        }

        [Fact]
        public void GoClosesWithOK()
        {
            using (SelectMSMethod dialog = new SelectMSMethod())
            {
                // ShowDialog blocks until the dialog closes, so the click is made from the Shown
                // event.
                dialog.Shown += (sender, e) => Find<Button>(dialog, "go").PerformClick();
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }
        }
    }
}
